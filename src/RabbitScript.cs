using UnityEngine;

/// <summary>
/// Rabbit target: runs backwards along x, turns back when the player reaches it, and grants a bonus
/// if caught.
/// </summary>
public class RabbitScript : MonoBehaviour {
    public float x0;
    public float x0ini;

    public float xfin;

    private bool demitoureffectue = false;

    public bool impactPositif;

    private float vv;
    public float xx = 400f;        // déplacement total sur l'axe x
    public float temps = 60f;     // temps du parcours en secondes 

    // Use this for initialization
    private void Start() {
        x0 = transform.position.x;
        x0ini = x0;
        // The speed of the outward run, e.g. 400 over 2*60 s gives about 3.3 units per second.
        vv = xx / (2 * temps);
        // The outward leg covers xx over 2*temps seconds.
        iTween.MoveTo(gameObject, iTween.Hash("x", x0 - xx, "time", (2 * temps), "easeType", "linear"));
    }

    private void OnTriggerEnter(Collider collision) {
        if (collision.gameObject.tag == "Player" && !demitoureffectue) {
            demitoureffectue = true;
            demitour();
        }
    }

    private void demitour() {
        this.gameObject.GetComponent<Animator>().SetBool("demitour", true);
        x0 = transform.position.x;
        // Return time is proportional to the distance already covered, e.g. 200 of 400 units with
        // temps 60 gives 30 s.
        iTween.MoveTo(gameObject, iTween.Hash("x", x0ini + 1, "time", (((x0ini - x0) / xx) * temps), "easeType", "linear"));
        iTween.RotateBy(gameObject, iTween.Hash("y", 0.5f, "time", 0.2f, "easeType", "linear"));
        GameObject.Find("Parametres").GetComponent<Niveau>().Cmd_commentaireNiveau("Follow the rabbit...");
    }

    private void OnTriggerExit(Collider collision) {
    }

    private void OnCollisionStay(Collision C) {
        bool isPlayer = false;
        if (Preferences.Instance.ridingMode) {
            // When riding, the collider sits on a child of the player, so the tag is read on the
            // parent; a root object such as the ground has none.
            isPlayer = C.transform.parent != null && C.transform.parent.gameObject.tag.Equals("Player") && GameObject.Find("Parametres").GetComponent<Niveau>().depart_donne;
        } else {
            isPlayer = (C.gameObject.tag == "Player" && GameObject.Find("Parametres").GetComponent<Niveau>().depart_donne);
        }
        if (isPlayer) {
            if (!impactPositif) {
                int nbRabbitMax = GameObject.Find("Parametres").GetComponent<Niveau>().nbRabbitMax;
                // The bonus is capped at nbRabbitMax, but the rabbit is destroyed even after the
                // cap.
                if (GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerExtras>().nbRabbitCatched < nbRabbitMax) {
                    GameObject.Find("Parametres").GetComponent<Niveau>().Cmd_commentaireNiveau("You catched the rabbit : 2 extra point !");
                    GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerExtras>().nbRabbitCatched++;
                }
            }
            impactPositif = true;
            Destroy(gameObject);
        }
    }

    private void FixedUpdate() {

        // Reaching the far end of the run removes the rabbit.
        if (transform.position.x < x0ini - xx + 1) {
            Destroy(gameObject);
        }

        if (transform.position.x > x0ini) {
            Destroy(gameObject);// empeche de reapparaitre à la ligne de départ quand on est très rapide 
        }
    }
}
