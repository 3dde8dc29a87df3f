/*
 * Shows a panel for a set time, then hides it. affiche toggles the panel's Animator through
 * MenuControl and starts a countdown. FixedUpdate subtracts the fixed step on each tick and
 * toggles the panel again once the countdown drops below zero, so with a 0.02 s step affiche(1)
 * hides it after about 50 ticks.
 */
using UnityEngine;
using UnityEngine.UI;

public class AfficheurPanel : MonoBehaviour {

    public float tempsAffichage;
    public bool affichageEnCours;
	// Use this for initialization
	void Start () {
        tempsAffichage = -1;
        affichageEnCours = false;
    }
	
	public void affiche(float f) {
        affichageEnCours = true;
        tempsAffichage = f;
        if(GameObject.Find("Interface").GetComponent<MenuControl>()!= null)
            GameObject.Find("Interface").GetComponent<MenuControl>().TogglePanel(this.GetComponent<Animator>());
    }

    void FixedUpdate() {
        if (affichageEnCours) {
            tempsAffichage = tempsAffichage - Time.deltaTime;
            if (tempsAffichage < 0) {
                affichageEnCours = false;
                if (GameObject.Find("Interface").GetComponent<MenuControl>() != null)
                    GameObject.Find("Interface").GetComponent<MenuControl>().TogglePanel(this.GetComponent<Animator>());
            }
        }
    }

}
