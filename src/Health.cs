using UnityEngine;

/// <summary>
/// Health of a racer or an enemy. Damage takes health away, knocks back and gives a short
/// invincibility; at zero the local racer starts again (PlayerExtras.onRespawnPlayer) and anything
/// else dies.
/// </summary>
public class Health : MonoBehaviour
{
    public int healthMax = 3;
    public int currentHealth;
    public float invincibilityTime = 2.0f;

    [HideInInspector]
    public bool invincibility;
    [HideInInspector]
    public Vector3 respawnPoint;
    [HideInInspector]
    public Quaternion respawnRotation = Quaternion.identity;

    public virtual void Start()
    {
        currentHealth = healthMax;
        respawnPoint = transform.position;
    }

    public void Heal(int amount)
    {
        currentHealth = Mathf.Min(currentHealth + amount, healthMax);
    }

    public void Damage(int amount, Vector3? origin = null)
    {
        if (invincibility || currentHealth <= 0)
        {
            return;
        }
        currentHealth = Mathf.Max(currentHealth - amount, 0);
        invincibility = true;
        if (currentHealth == 0)
        {
            if (CompareTag("Player"))
            {
                GetComponent<PlayerExtras>().onRespawnPlayer(respawnPoint);
            }
            else
            {
                Dead();
            }
            return;
        }
        Knockback(origin);
        Invoke("EndInvincibility", invincibilityTime);
    }

    public virtual void Knockback(Vector3? origin)
    {
    }

    public virtual void EndInvincibility()
    {
        invincibility = false;
        PlayerExtras racer = GetComponent<PlayerExtras>();
        if (racer != null)
        {
            racer.pretACourir = true;
        }
    }

    /// <summary>
    /// For a racer, called on the new racer that onRespawnPlayer puts in the race, held there
    /// (pretACourir false): full health and invincible for a moment, then it runs again.
    /// </summary>
    public virtual void Dead()
    {
        currentHealth = healthMax;
        invincibility = true;
        Invoke("EndInvincibility", invincibilityTime);
    }
}
