/*
 * A heart pickup that, when Effect runs for a player below maximum health, spawns an optional
 * effect, plays an optional sound, heals by value and destroys its parent object.
 */
using UnityEngine;

public class Heart : Collectable
{
    public GameObject fx;
    public AudioClip sfx;
    public int value = 1;

    public override void Effect(GameObject player)
    {
        // At full health nothing happens and the pickup stays in place.
        if(player.GetComponent<Health>().currentHealth < player.GetComponent<Health>().healthMax)
        {
            if (fx)
            {
                GameObject i = Instantiate(fx);
                i.transform.position = transform.position;
            }
                
            if(sfx != null)
            {
                GameObject.Find("Sound Handler").GetComponent<AudioSource>().clip = sfx;
                GameObject.Find("Sound Handler").GetComponent<AudioSource>().Play();
            }
            
            player.GetComponent<Health>().Heal(value);
            Destroy(transform.parent.gameObject);
        }
    }
}
