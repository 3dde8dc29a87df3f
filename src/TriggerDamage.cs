/*
 * Damages a Player-tagged collider entering this trigger by damage, or with instaKill by its whole
 * current health.
 */
using UnityEngine;

public class TriggerDamage : MonoBehaviour
{
    public bool instaKill = false;
    public int damage = 5;

    private void OnTriggerEnter(Collider C)
    {
        if(C.transform.tag == "Player")
        {
            int d = damage;
            if (instaKill)
            {
                d = C.GetComponent<Health>().currentHealth;
            }

            C.GetComponent<Health>().Damage(d);
        }
    }
}
