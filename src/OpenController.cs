using UnityEngine;

/// <summary>
/// A door or drawer that opens with an animation and a sound.
/// </summary>
public class OpenController : MonoBehaviour
{
    public bool door;

    public bool opened;

    public bool AnimationIsPlaying()
    {
		return GetComponent<Animation>().isPlaying;
    }

    /// <summary>
    /// Opens it even when locked; the sound plays only when asked, as on the player's floor.
    /// </summary>
    public void OpenLocked(bool sound)
    {
		opened = true;

		GetComponent<Animation>().Play();

		if (sound)
			GetComponent<AudioSource>().Play();
    }
}
