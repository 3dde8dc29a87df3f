using UnityEngine;

/// <summary>
/// The state of an enemy, which EnemyHealth moves between Chase, Damaged and Dead, and its attack
/// settings (inspector data that no script reads).
/// </summary>
public class EnemyAI : MonoBehaviour
{
    public enum State { Idle, Chase, Damaged, Dead }

    public State state = State.Chase;
    public Attack attack = new Attack();
}
