/*
 * Spawns an enemy and a companion jumper at this object's position on a fixed interval, but only
 * while the player is approaching. The jumper is pointed at its enemy through FollowEnemy, and the
 * enemy's moveToStart temps and xx can be overridden from this spawner.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EnemyGenerator : MonoBehaviour {
    public Object enemy;
    public Object jumper;
    public float intervaleCreation;
    float tempsCourant;
    public Vector3 rotation;
    public float temps;
    public float xx;
    public bool overrideTempsXxValues;
    bool enAttente;
    /// <summary>
    /// Upper bound on how far ahead of the player the spawner may be for a spawn to happen.
    /// </summary>
    float deltaXJoueur = 250;
    // Use this for initialization
    void Start () {
        enAttente = false;
    }
	
	void FixedUpdate () {
        tempsCourant += Time.deltaTime;
        if (tempsCourant > intervaleCreation)
        {
            // The timer resets each time the interval elapses, even when no spawn happens, so the
            // next check is a full interval later.
            tempsCourant = 0f;
            GameObject jumperN;
            GameObject enemyN;
            GameObject gJoueur = GameObject.FindGameObjectWithTag("Player");
            if (gJoueur != null)
            {
                // The spawner must be more than 20 units and less than deltaXJoueur ahead of the
                // player. With the player at x = 100 and the spawner at x = 200, 180 > 100 and 200
                // < 350, so it spawns.
                if(transform.position.x-20f > gJoueur.transform.position.x && transform.position.x <(gJoueur.transform.position.x + deltaXJoueur) && !enAttente) { 
                    enemyN = (GameObject)Instantiate(enemy, transform.position, Quaternion.Euler(rotation));
                    jumperN = (GameObject)Instantiate(jumper, transform.position, Quaternion.Euler(rotation));
                    jumperN.GetComponent<FollowEnemy>().aSuivre = enemyN;
                    if (overrideTempsXxValues)
                    {
                        enemyN.GetComponent<moveToStart>().temps = temps;
                        enemyN.GetComponent<moveToStart>().xx = xx;
                    }
                }
            }
        }
    }

    IEnumerator Attente()
    {
        yield return new WaitForSeconds(5.0f);
        enAttente = false;
    }

    void Update () {

    }

}
