using UnityEngine;

/// <summary>
/// A pickup: the player touching it gets its Effect.
/// </summary>
public class Collectable : MonoBehaviour
{
    public virtual void Effect(GameObject player)
    {
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            Effect(other.gameObject);
        }
    }
}
