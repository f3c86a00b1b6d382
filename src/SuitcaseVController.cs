using UnityEngine;

/// <summary>
/// The suitcase (tag "Putable"); it records when the round is lost.
/// </summary>
public class SuitcaseVController: MonoBehaviour
{
    public bool failed;

    /// <summary>
    /// The monster has reached the player: the round is lost and the monster attacks.
    /// </summary>
    public void _Failed()
    {
		failed = true;

		GameObject.Find("ENEMY").GetComponent<MonsterController>()._Attack();
    }
}
