/*
 * Sets the Animator bool enemyProche while the local player or another racer is inside this
 * object's trigger. The flag follows the latest enter or exit event rather than a count of racers
 * inside.
 */
using UnityEngine;

public class EnemyAttack : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	void OnTriggerEnter(Collider collision)
    {
        if (collision.gameObject.tag == "Player" || collision.gameObject.tag == "OtherPlayers")
        {
            GetComponent<Animator>().SetBool("enemyProche",true);
        }
    }

    void OnTriggerExit(Collider collision)
    {
        if (collision.gameObject.tag == "Player" || collision.gameObject.tag == "OtherPlayers")
        {
            GetComponent<Animator>().SetBool("enemyProche", false);
        }
    }

    void FixedUpdate () {
		
	}

    void Update () {

    }
}
