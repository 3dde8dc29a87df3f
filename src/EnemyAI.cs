using UnityEngine;

/// <summary>
/// The state of an enemy, which EnemyHealth moves between Chase, Damaged and Dead.
/// </summary>
public class EnemyAI : MonoBehaviour
{
    public enum State { Idle, Chase, Damaged, Dead }

    public State state = State.Chase;
}
