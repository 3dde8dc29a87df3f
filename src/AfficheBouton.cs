/*
 * Shows three hint sprites until the first jump is recorded, then hides them for good. Awake
 * caches the Niveau component before Start runs. A touch only counts once niv.depart_donne is
 * true; it then saves firstJumpDone both to PlayerPrefs and to Preferences.
 */
using UnityEngine;


using UnityEngine.UI;

public class AfficheBouton : MonoBehaviour
{

	public Sprite bleu;
	public Sprite gris;
	public Sprite rose;
	public Sprite transparent;
	public Image gauche;
	public Image droite;
	public Image centre;


	private Niveau niv;

	public void onTouchButton()
	{
		if (niv.depart_donne)
		{
			PlayerPrefs.SetInt("firstJumpDone", 1);
			Preferences.Instance.firstJumpDone = true;
			gauche.sprite = transparent;
			centre.sprite = transparent;
			droite.sprite = transparent;
		}
	}
	// Use this for initialization
	void Start()
	{
        if(PlayerPrefs.GetInt("firstJumpDone",0) == 1) {
            gauche.sprite = transparent;
            centre.sprite = transparent;
            droite.sprite = transparent;
        } else {
            gauche.sprite = bleu;
            centre.sprite = gris;
            droite.sprite = rose;
        }
	}
void Awake () 
    {	
		niv = GameObject.Find("Parametres").GetComponent<Niveau>();
	}

}
