/*
 * Timed explosive object whose FixedUpdate adds up elapsed time and sets exploser once the total
 * passes seuilTime. explode destroys the object and, only after Niveau.depart_donne is set, spawns
 * particles and an impactPetard zone carrying the creator's name. In multiplayer, only the client
 * whose Photon nickname equals createur explodes it. That client gives the zone a freshly
 * allocated view ID and sends explodeMulti to the others, which build their zone with the same ID.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class Petard : MonoBehaviour
{
    public GameObject particules;
    public GameObject colliderZone;
    public bool exploser = false;
    private float totalTime;
    public float seuilTime;
    public float dureeExplosion;
    private Object explosion;
    private GameObject zoneCollision;
    public AudioClip sonExplosion;
    private AudioSource source;
    public string createur = null;

	// Use this for initialization
	void Start () {
        totalTime = 0;
        exploser = false;
    }
    private void Awake()
    {
        source = GetComponent<AudioSource>();
    }
    private void FixedUpdate()
    {
        // Inside FixedUpdate, Time.deltaTime returns the fixed step, so totalTime tracks physics
        // time since Start.
        totalTime += Time.deltaTime;
        if (totalTime > seuilTime)
        {
            exploser = true;
        }

        if (exploser)
        {
            if (!RetainedUserPicksScript.Instance.multiplayerGame)
            {
                explode();
            }
            else
            {
                // Copies on other clients never explode on their own; they react only to the
                // explodeMulti RPC.
                if(PhotonNetwork.player.NickName.Equals(createur))
                    explode();
            }
        }
    }

    [PunRPC]
    public void explodeMulti(int id)
    {
        // Destroy is deferred to the end of the frame, so the lines below can still read
        // transform.position.
        Destroy(gameObject);
        if (GameObject.Find("Parametres").GetComponent<Niveau>().depart_donne)
        {
            explosion = Instantiate(particules, transform.position, Quaternion.identity);
            zoneCollision = Instantiate(colliderZone, transform.position, transform.rotation);
            zoneCollision.GetComponent<impactPetard>().createur = createur;
            zoneCollision.GetComponent<PhotonView>().viewID = id;
        }
    }

    public void explode()
    {
        Destroy(gameObject);
        if (GameObject.Find("Parametres").GetComponent<Niveau>().depart_donne)
        {
            explosion = Instantiate(particules, transform.position, Quaternion.identity);
            zoneCollision = Instantiate(colliderZone, transform.position, transform.rotation);
            zoneCollision.GetComponent<impactPetard>().createur = createur;

            if (RetainedUserPicksScript.Instance.multiplayerGame)
            {
                // Sending the allocated ID with the RPC gives every client's zone one shared
                // PhotonView identity.
                int id = PhotonNetwork.AllocateViewID();
                zoneCollision.GetComponent<PhotonView>().viewID = id;
                GetComponent<PhotonView>().RPC("explodeMulti", PhotonTargets.Others, id);
            }
        }
    }
    void Update () {
    }
}
