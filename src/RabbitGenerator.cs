/*
 * Spawns one rabbit at Start, then spawns more from FixedUpdate. A new rabbit appears only after
 * intervaleCreation seconds and only while this generator stands ahead of the player on x by less
 * than deltaXJoueur. The player is looked up each step until a reference is held.
 */
using UnityEngine;

public class RabbitGenerator : MonoBehaviour {
    public Object enemy;
    public float intervaleCreation = 0f;
    private float tempsCourant = 0f;
    public Vector3 rotation;
    public float temps;
    public float xx;
    public bool overrideTempsXxValues = false;

    private bool creationEnCours = false;

    private GameObject joueur = null;
    /// <summary>
    /// Example: with the generator at x 1200 and the player at 1000, 1200 lies between 1000 and
    /// 1500, so a rabbit spawns; with the player at 600, 1200 exceeds 1100, so none does.
    /// </summary>
    private float deltaXJoueur = 500f;

    // Use this for initialization
    private void Start() {
        creeRabbit();
    }

    private void creeRabbit() {
        if (!creationEnCours) {
            creationEnCours = true;
            GameObject newEnemy;
            newEnemy = (GameObject)Instantiate(enemy, transform.position, Quaternion.Euler(rotation));

            if (overrideTempsXxValues) {
                newEnemy.GetComponent<RabbitScript>().temps = temps;
                newEnemy.GetComponent<RabbitScript>().xx = xx;
            }
            creationEnCours = false;
        }
    }

    private void FixedUpdate() {
        tempsCourant += Time.deltaTime;
        if (object.ReferenceEquals(joueur, null)) {
            joueur = GameObject.FindGameObjectWithTag("Player");
        } else {
            // With the default interval of 0, any positive time passes the check, so a rabbit
            // spawns on every physics step spent in range.
            if (tempsCourant > intervaleCreation) {
                if (transform.position.x > joueur.transform.position.x) { //GeneratorEnnemy doit se situer à l'arrière du joueur
                    if (transform.position.x < joueur.transform.position.x + deltaXJoueur) { //GeneratorEnnemy doit se situer à moins de 500 en arrière du joueur
                        tempsCourant = 0;
                        creeRabbit();
                    }
                }
            }
        }
    }
}
