/*
 * Makes an object a breakable obstacle that blows up on any trigger or collision contact with an
 * object tagged Enemy. explode unlocks an achievement, schedules the object's destruction and
 * spawns the collision zone prefab, plus the particle prefab once the race has started.
 */
using UnityEngine;

public class Descructible : MonoBehaviour {

    public GameObject particules;
    public GameObject colliderZone;
    public bool exploser;
    public float dureeExplosion;
    Object explosion;
    Object zoneCollision;
    public AudioClip sonExplosion;
    AudioSource source;


    public void explode()
    {
        // Destroy takes effect later, so a second contact in the meantime must not explode again.
        if (exploser)
            return;
        exploser = true;
        GameObject.Find("Parametres").GetComponent<NiveauGoogle>().UnlockAchievement("ACHIEVEMENT_ID_PLACEHOLDER");
        Destroy(gameObject);
        // Particles appear only after depart_donne is set, while the collision zone is spawned in
        // every case.
        if (GameObject.Find("Parametres").GetComponent<Niveau>().depart_donne)
        {
            explosion = Instantiate(particules, transform.position, Quaternion.identity);
        }
        zoneCollision = Instantiate(colliderZone, transform.position, Quaternion.identity);
    }

    /// <summary>
    /// All four contact callbacks, enter and stay for both triggers and collisions, route to
    /// explode, where the exploser guard makes every repeated call return at once.
    /// </summary>
    void OnTriggerEnter(Collider C)
    {
        if(C.gameObject.tag == "Enemy")
        {
            explode();
        }
    }

    void OnTriggerStay(Collider C)
    {
        if (C.gameObject.tag == "Enemy")
        {
            explode();
        }
    }

    void OnCollisionEnter(Collision C)
    {
        if (C.gameObject.tag == "Enemy")
        {
            explode();
        }
    }

    void OnCollisionStay(Collision C)
    {
        if (C.gameObject.tag == "Enemy")
        {
            explode();
        }
    }
}
