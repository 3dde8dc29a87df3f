/*
 * Handles the hits that the CharacterController on this player reports while moving through a
 * level. On straight-line levels it derives a slope for MoveOnPath3 from the touched object's z
 * rotation. It counts the first contact with a hurdle and catches rabbits up to the level maximum.
 * For objects tagged Enemy it sets respawn points on Health and MoveOnPath3, scores or reports
 * petard impacts through Photon, and applies one point of damage. All of this depends on the
 * Niveau found on the Parametres object, and most of it only after depart_donne.
 */
using UnityEngine;


/// <summary>
/// Cette ensemble de méthodes gère les collisions avec les divers éléments de l'environement
/// </summary>
public class ColliderManager : MonoBehaviour 
{
	/// <summary>
	/// Cached in Start; niv comes from the object named Parametres and is looked up again when it
	/// has become null.
	/// </summary>
	private Niveau niv;
	private MoveOnPath3 mop;
	private PlayerExtras pe;	
	
	void Start () 
	{
		niv = GameObject.Find("Parametres").GetComponent<Niveau>();
		mop = this.GetComponent<MoveOnPath3>();
		pe = this.GetComponent<PlayerExtras>();
	}
	
	/// appelée lors de la collision avec des objets
	void OnControllerColliderHit(ControllerColliderHit hit )
	{
		// While niv is null the whole hit is ignored and niv is fetched again, so handling resumes
		// with the next hit.
		if ( niv != null  )
		{
		
			if (niv.ligneDroite) // s'il s'agit d'une collision avec un circuit
			{
				
				// Only z rotations below 70, above 290 or between 110 and 250 degrees are used,
				// which skips the near-vertical bands. For z = 10, sin is about 0.174, so pente
				// becomes 17.4 in sensDirect and -17.4 otherwise.
				if ((hit.transform.localEulerAngles.z < 70 || hit.transform.localEulerAngles.z > 290) || (hit.transform.localEulerAngles.z > 110 && hit.transform.localEulerAngles.z < 250) )
				{
					if (mop.sensDirect)
					{
						mop.pente = 100*Mathf.Sin(hit.transform.localEulerAngles.z/180f*Mathf.PI); // calcul de la prise en compte d'une pente (mais peu performant)
					}
					else
					{
						mop.pente = -100*Mathf.Sin(hit.transform.localEulerAngles.z/180f*Mathf.PI);
					}
				}
			}
			
			// interaction avec les haies : arrêt momentannné
			if (hit.collider.GetComponent<ContactHaie>() != null && ! hit.collider.GetComponent<ContactHaie>().contactComptabilise )
			{
				// Same steps as ContactHaie's own handlers: contactComptabilise lets only the
				// first hit count, and the hurdle's collider is disabled after its dureeBlocage.
				hit.collider.GetComponentInParent<Animator>().SetBool("contact",true);
				hit.collider.GetComponent<ContactHaie>().contactComptabilise = true;
				StartCoroutine(hit.collider.GetComponent<ContactHaie>().makeDisapearAfter());
				this.GetComponent<PlayerExtras>().nbContactHaie++;
			}
			
			// prise d'un lapin : indication @ l'utilisateur
			if (hit.collider.GetComponent<RabbitScript>() != null && niv.depart_donne && mop.joueurLocal)
			{
				// A rabbit scores only on its first hit and only while the player is under
				// niv.nbRabbitMax; it is destroyed either way.
				if (! hit.collider.GetComponent<RabbitScript>().impactPositif)
				{
					int nbRabbits = niv.nbRabbitMax;
					if (pe.nbRabbitCatched < nbRabbits)
					{
						niv.Cmd_commentaireNiveau("You catched the rabbit : 2 extra point !");
						pe.nbRabbitCatched++;
					}
				}
				hit.collider.GetComponent<RabbitScript>().impactPositif = true;
				
				Destroy(hit.collider.gameObject);
				
			}
			
			// prise d'un malus (ennemi)  : perte d'un point de vie
			if (hit.collider.gameObject.tag == "Enemy")
			{
				Debug.Log("Enemy Collide");
				if (hit.collider.GetComponent<RespawnPoint>() && GameObject.Find("Parametres").GetComponent<Niveau>().depart_donne)
				{
					// compensation des -x/16 qui arrivent toujours sur le point de replacement suivant au lieu du point précédent
					
						if (hit.collider.GetComponent<RespawnPoint>().ennemyMobile) // enleve 5 metres dans un de ennemi car il se déplace de cette valeur
						{
							// A mobile enemy moves, so the Health respawn point is taken 5 units
							// behind its x, and only when the player is not invincible. A fixed
							// enemy gives its RespawnPoint.point; the player's own z is kept in
							// both cases.
							if (!this.GetComponent<Health>().invincibility)
							{						
								this.GetComponent<Health>().respawnPoint = new Vector3(hit.collider.transform.position.x-5.0f,hit.collider.transform.position.y , this.transform.position.z);
							}
						}
						else
						{
							this.GetComponent<Health>().respawnPoint = new Vector3(hit.collider.GetComponent<RespawnPoint>().point.x,hit.collider.GetComponent<RespawnPoint>().point.y,this.transform.position.z);
						}
					
					// On straight-line levels MoveOnPath3 gets the same compensated point; on
					// other levels it gets the current position for a mobile enemy or
					// RespawnPoint.point otherwise.
					if (niv.ligneDroite) // idem car le compteur passe le resp vitural (mais on le respawn en mode curviligne)
					{
						if (hit.collider.GetComponent<RespawnPoint>().ennemyMobile)
						{
							// pareil
							this.GetComponent<MoveOnPath3>().respawnPoint = new Vector3(hit.collider.transform.position.x-5.0f,hit.collider.transform.position.y , this.transform.position.z);
						}
						else
						{
							this.GetComponent<MoveOnPath3>().respawnPoint = new Vector3(hit.collider.GetComponent<RespawnPoint>().point.x,hit.collider.GetComponent<RespawnPoint>().point.y,this.transform.position.z);
						}
					}
					else
					{
						// pas compensation
						if (hit.collider.GetComponent<RespawnPoint>().ennemyMobile)
						{
							this.GetComponent<MoveOnPath3>().respawnPoint = this.transform.position;
						}
						else
						{
							this.GetComponent<MoveOnPath3>().respawnPoint = hit.collider.GetComponent<RespawnPoint>().point;
						}
					}

					// The respawn is triggered with a wait of PlayerExtras.kRecovery.
					this.GetComponent<MoveOnPath3>().respawn = true;
					this.GetComponent<MoveOnPath3>().waitingTime = this.GetComponent<PlayerExtras>().kRecovery;
					if(hit.collider.GetComponent<RespawnPoint>().ennemyMobile){
						Destroy(hit.gameObject);
					}

				}
				// bonus Pétard long
				impactPetard impP = hit.collider.GetComponent<impactPetard>();
				if (impP != null)
				{
					if (niv.depart_donne)
					{
						// In solo, or when the local player created this petard, the first hit
						// adds one point to the object tagged Player.
						if (! RetainedUserPicksScript.Instance.multiplayerGame || PhotonNetwork.player.NickName.Equals(impP.createur))
						{
							if (! impP.impactPositif)
							{
								GameObject.Find("Parametres").GetComponent<Niveau>().Cmd_commentaireNiveau("You got 1 extra point !");
								GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerExtras>().nbImpactPetard++;
							}
							impP.impactPositif = true;
						}
					}
					// bonus Pétard pour le viseur
					if (RetainedUserPicksScript.Instance.multiplayerGame
						&& this.gameObject.tag == "Player" 
						&& GameObject.Find("Parametres").GetComponent<Niveau>().depart_donne 
						&& !impP.createur.Equals(PhotonNetwork.player.NickName)){
						// Informe le tireur
						if (! impP.impactPositif2)
						{
							// When the local Player is hit by someone else's petard, the other
							// clients are told once, with the creator's and the local player's
							// names.
							GameObject.Find("PUNManager").GetComponent<PhotonView>().RPC("impactPositifPetard", PhotonTargets.Others, impP.createur, PhotonNetwork.player.NickName);
						}
						impP.impactPositif2 = true;

					}
				}
				// One point of damage applies to every Enemy hit after the start while not
				// invincible; the respawn point set here replaces the Health one set above.
				if (GameObject.Find("Parametres").GetComponent<Niveau>().depart_donne && ! this.GetComponent<Health>().invincibility)
				{
					RespawnPoint rp = hit.collider.GetComponent<RespawnPoint>();
					if (rp != null && rp.ennemyMobile)
					{
						// Recule manuellement le sanglier
						this.GetComponent<Health>().respawnPoint = this.transform.position - 5 * this.transform.forward;
						Destroy(hit.collider.gameObject);
					}
					else if (rp != null)
					{
						this.GetComponent<Health>().respawnPoint = rp.point;
					}
					this.GetComponent<Health>().respawnRotation = this.gameObject.transform.rotation;
					this.GetComponent<Health>().Damage(1,this.transform.position);
				}
				
			}
		}
		else{
			// Cas où le gameObject cible a été déchargé par le Unload des scenes.
			niv = GameObject.Find("Parametres").GetComponent<Niveau>();
		}
	}
	
}
