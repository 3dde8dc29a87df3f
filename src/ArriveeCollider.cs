/*
 * Finish-line trigger: when a collider carrying PlayerExtras enters, that player's arrival is
 * recorded once in the Niveau component on "Parametres".
 */
using UnityEngine;

public class ArriveeCollider : MonoBehaviour {
    private Niveau niv;

    void Start () {
        niv = GameObject.Find("Parametres").GetComponent<Niveau>();
    }

    void OnTriggerEnter(Collider other)
    {
        Debug.Log("Arrivee joueur");
        PlayerExtras pl = other.GetComponent<PlayerExtras>();
        if (pl != null)
        {
            // number is 1-based; player 2 uses index 1, and 2 is passed back to Cmd_arriveeJoueur.
            int i = pl.number - 1;
            if (niv.finJoueur[i] == false)
            {
                niv.Cmd_arriveeJoueur(i + 1, niv.ftemps_course, false);
                niv.TableauJoueur[i].arrive = true;
                niv.finJoueur[i] = true;
            }
        }
    }
}
