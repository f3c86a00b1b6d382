using UnityEngine;

/// <summary>
/// The player (tag "Player"); the monster finds the player through its transform.
/// </summary>
public class MovementController: MonoBehaviour
{
}
