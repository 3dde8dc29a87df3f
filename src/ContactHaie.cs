/*
 * Marks a hurdle as touched on the first contact from an object tagged Player or OtherPlayers,
 * through either a physics collision or a controller hit. That contact sets the animator's contact
 * flag and adds one to that player's nbContactHaie. It also disables the box collider dureeBlocage
 * seconds later, 3 by default.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Détection des contacts d'un joueur avec la haie
/// </summary>
public class ContactHaie : MonoBehaviour
{

	/// <summary>
	/// Also set by ColliderManager, so whichever side sees the hit first counts it once.
	/// </summary>
	public bool contactComptabilise = false;
	public float dureeBlocage = 3.0f;

	public IEnumerator makeDisapearAfter(){
		yield return new WaitForSeconds(dureeBlocage);
		GetComponent<BoxCollider>().enabled = false;
	}

	void OnCollisionEnter(Collision C)
	{
		
		bool estJoueur = C.gameObject.tag.Equals("Player");
		if (estJoueur || C.gameObject.tag.Equals("OtherPlayers"))
		{	
			if (! contactComptabilise)
			{
				GetComponentInParent<Animator>().SetBool("contact",true);
				contactComptabilise = true;
				StartCoroutine(makeDisapearAfter());
				C.transform.GetComponent<PlayerExtras>().nbContactHaie++;
			}
		}
	}
    void OnControllerColliderHit(ControllerColliderHit hit )
    {
		Debug.Log("collider hit");
		bool estJoueur = hit.controller.gameObject.tag.Equals("Player");
		if (estJoueur || hit.controller.gameObject.tag.Equals("OtherPlayers"))
		{
			if (! contactComptabilise)
			{
				GetComponentInParent<Animator>().SetBool("contact",true);
				contactComptabilise = true;
				StartCoroutine(makeDisapearAfter());
				hit.controller.transform.GetComponent<PlayerExtras>().nbContactHaie++;
			}
		}
    }
}
