/*
 * At Start, downloads a text from the client service and shows it in the Text component on this
 * object.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
/// <summary>
/// Cette classe charge un commentaire depuis un site web et l'affiche
/// </summary>
public class commentaireTordalor : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		//On démarre la coroutine qui telecharge le commentaire
		StartCoroutine(Check());
	}
	
	//coroutine qui télécharge et charge le commentaire chargé sur le site
	private IEnumerator Check()
	{
		WWW w = new WWW("http://clientservice.example/commentaire-Arcade-Fitness");
		// The coroutine resumes here once the download has finished.
		yield return w;
		this.GetComponent<UnityEngine.UI.Text>().text = w.text;
	}
}
