/*
 * Keeps a racer in step across a Photon network. The owning client streams its position,
 * direction, waypoint, path parameter, speed, jump flag, distance covered and race time, and other
 * clients use these to steer a remote copy along the path. On start, the local copy is wired to
 * the camera, HUD, level and input objects. A remote copy is instead tagged, registered in the
 * level's player tables by spawn slot, and has its local-only scripts disabled. Each FixedUpdate
 * on a remote copy extrapolates the sender's distance and corrects path speed toward it, snapping
 * position when the gap grows large.
 */
using UnityEngine;
using UnityEngine.UI;
using Photon;

public class NetworkPlayer : PunBehaviour
{
    public float distProj;
    //Remote player smoothing
    private Vector3 correctPlayerPos;

    public Vector3 currentVelocity;
    
    /// <summary>
    /// These three fields hold the last accepted sample: distance covered, the sender's race time,
    /// and the speed derived between the last two samples.
    /// </summary>
    public float lastKnownDst;
    public float timeLastData;
    public float estimatedSpeed;

	public float erreur;
	private float converge_multiplayer = 0.2f;
	/// <summary>
	/// Proportional gain: each unit of distance error adds 0.4 to the path speed.
	/// </summary>
	private float kp_erreur = 0.4f;
    private CharacterController _controller;

	private float updateTime;
	
    public GameObject titre;
    
    public Text text1;

    public Text text2;
    	
	private bool isSensDirect;

	private const float DELTAX_MAX = 70f;
	private const float DELTAY_MAX = 10f;

    private PlayerExtras pe;
    private MoveOnPath3 mop;
    private Animator _anim;
    private PUNMultiplayerManager _punManager;
    private  PlayerExtras _localPe;
    private int currentWaypoint;
    public float ySpeed;
    public Vector3 _velocity;
    private float ti;
    private const float DELTA_MAX_MULTI = 10f;
    private bool newPlayerPos = false;
    
    private Vector3 lastPredictedPos;
    private Vector3 lastPredictedDir;

	private float velocityMagnitude;
	private float ka;
	private float pente;
	private float theta;
	private float oldPente;
	private float sp;
	public bool jumpInMultiplayer;
	public float dist;

    void Start()
	{
		ySpeed = 0;
		oldPente = 0;
		pente = 0;
		ka = 1;
		theta = 0;
		dist=0; distProj=0;
		if (RetainedUserPicksScript.Instance.multiplayerGame)
		{
			pe = GetComponent<PlayerExtras>();
			mop = GetComponent<MoveOnPath3>();
			_controller = GetComponent<CharacterController>();
			_anim = GetComponent<Animator>();
			_punManager = GameObject.Find("PUNManager").GetComponent<PUNMultiplayerManager>();
			isSensDirect = true;
			if (photonView.isMine)
			{
				gameObject.layer = 2;
				// The spawn slot comes from the owner's custom properties and is zero-based, so
				// slot 0 becomes player number 1.
				int spawn = (int)photonView.owner.CustomProperties["spawn"];
				GameObject.Find("Player Camera").GetComponent<SmoothFollow2D>().target = transform;
				GameObject.Find("BandeauBas").GetComponent<InfoJoueursRace>().joueurLocal = transform;
				GameObject.Find("Parametres").GetComponent<Niveau>().joueurLocal = gameObject;
				GameObject.Find("Mobile Canvas").GetComponent<MobileInput>().input = gameObject;
				pe.nom = PhotonNetwork.playerName;
				pe.number = spawn+1;
				// The table is written only for an in-range slot, but nbJoueurs is incremented
				// either way.
				if (IsIndexInRange(GameObject.Find("Parametres").GetComponent<Niveau>().TableauJoueur, spawn))
				{
					GameObject.Find("Parametres").GetComponent<Niveau>().TableauJoueur[spawn] = GetComponent<PlayerExtras>();
				}
                GameObject.Find("Parametres").GetComponent<Niveau>().nbJoueurs += 1;
				if(titre != null) titre.SetActive(false);
				if (text1 != null)
				{
					text1.text = PhotonNetwork.playerName;
				}
				if (text2 != null)
				{
					text2.text = PhotonNetwork.playerName;
				}
			}
			else
			//Remote player : he moves differently
			{
				gameObject.tag = "OtherPlayers";
				int spawn = (int)photonView.owner.CustomProperties["spawn"];
				int charac = (int)photonView.owner.CustomProperties["character"];
				int fitlev = (int) photonView.owner.CustomProperties["fitlev"];
				// Both level arrays must hold the slot before the remote player is registered,
				// marked unfinished and given rank 1.
				if (IsIndexInRange(GameObject.Find("Parametres").GetComponent<Niveau>().TableauJoueur, spawn) &&
				    IsIndexInRange(GameObject.Find("Parametres").GetComponent<Niveau>().finJoueur, spawn))
				{
	                GameObject.Find("Parametres").GetComponent<Niveau>().TableauJoueur[spawn] = GetComponent<PlayerExtras>();
					GameObject.Find("Parametres").GetComponent<Niveau>().TableauJoueur[spawn].number = spawn + 1;
					GameObject.Find("Parametres").GetComponent<Niveau>().finJoueur[spawn] = false;
					GameObject.Find("Parametres").GetComponent<Niveau>().TableauJoueur[spawn].rang = 1;
				}
                GameObject.Find("Parametres").GetComponent<Niveau>().nbJoueurs += 1;
				GetComponent<PlayerExtras>().nom = photonView.owner.NickName;
				GetComponent<PlayerExtras>().number = spawn+1;
				//Ces scripts seront activés que pour le joueur local
                GetComponent<ANT_Mobile_Stride_HR>().enabled = false;
                GetComponent<FlicButtonClic>().enabled = false;
                GetComponent<StravaMailService>().enabled = false;
                GetComponent<sauvegarderFIT>().enabled = false;
                if (text1 != null)
                {
                    text1.text = fitlev + " " + photonView.owner.NickName;
                }
                if (text2 != null)
                {
	                text2.text = fitlev + " " + photonView.owner.NickName;
                }
			}
		}
	}

	/// <summary>
	/// Returns false for a null collection or an index outside 0 to Count minus 1; with Count 4,
	/// only 0 to 3 pass.
	/// </summary>
	private static bool IsIndexInRange(System.Collections.ICollection collection, int index)
	{
		return collection != null && index >= 0 && index < collection.Count;
	}

	/// <summary>
	/// Called by RPC to pass a finishing player's number and time on to the level, with true as the
	/// third argument.
	/// </summary>
	[PunRPC]
	public void arriveeJoueur(int num, float temps)
	{
		GameObject.Find("Parametres").GetComponent<Niveau>().Cmd_arriveeJoueur(num,temps,true);
	}

    
    private void FixedUpdate()
    {
	    
	    // These references are looked up again whenever they are missing; the local player's
	    // PlayerExtras is found by the "Player" tag.
	    if (_punManager == null)
	    {
		    _punManager = GameObject.Find("PUNManager").GetComponent<PUNMultiplayerManager>();
	    }

        if (_localPe == null && GameObject.FindGameObjectWithTag("Player") != null)
        {
            _localPe = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerExtras>();
        }

	    if (photonView.isMine)
	    {
	    }
	    else
	    {
		    //REMOTE PLAYER

		    mop.isOtherNetworkPlayer = true;
		    // Calls pe.onDemiTour whenever the received direction flag disagrees with the path's
		    // current direction.
		    if ((isSensDirect && mop.sensDirect == false) || (isSensDirect == false && mop.sensDirect))
		    {
			    pe.onDemiTour();
		    }
		    if (newPlayerPos)
		    {
			    // Extrapolates the sender's distance; for example, lastKnownDst 100, race time 12,
			    // timeLastData 10 and estimatedSpeed 5 give 110.
			    float playersEstimatedDst = lastKnownDst + (mop._niveau.ftemps_course-timeLastData) * estimatedSpeed;
			    

			    // The sign depends on direction, so that being behind the estimate yields a
			    // positive error in both cases.
			    if (!mop.sensDirect)
			    {
				    erreur = pe.distanceParcourue - playersEstimatedDst;
			    }
			    else
			    {
				    erreur = playersEstimatedDst - pe.distanceParcourue;
			    }
			    
			    // Adds a proportional correction to the sender's speed; for example, sp 6 and
			    // erreur 5 give 6 + 0.4 × 5 = 8, kept within 0 to 20.
			    mop.speed =
				    Mathf.Clamp(sp + kp_erreur * erreur, 0,
					    20f);
			    if (jumpInMultiplayer)
			    {
				    jumpInMultiplayer = false;
				    pe.onJump();
			    }

			    // Compares the squared horizontal distance with 100, so the snap happens only when
			    // the copies are more than 10 units apart in x and z; height is ignored.
			    if ((correctPlayerPos.x - transform.position.x) * (correctPlayerPos.x - transform.position.x) +
			        (correctPlayerPos.z - transform.position.z) * (correctPlayerPos.z - transform.position.z) > 100f)
			    {
				    transform.position = correctPlayerPos;
				    mop.ti = ti;
				    mop.ChangementWaypoint(currentWaypoint);
				    transform.rotation = Quaternion.LookRotation(mop.GetDirection(ti));
				    if (!mop.sensDirect)
				    {
					    // After snapping, the error is only the distance extrapolated since the
					    // last sample; for example, 2 seconds at speed 5 gives 10, which adds 4 to
					    // sp.
					    erreur = -(mop._niveau.ftemps_course-timeLastData) * estimatedSpeed;
				    }
				    else
				    {
					    erreur = (mop._niveau.ftemps_course-timeLastData) * estimatedSpeed;
				    }

				    mop.speed = Mathf.Clamp(sp + kp_erreur * erreur, 0,
					    20f); //additional converge for timing
			    }
		    }
	    }
    }
    
    //sending info to other people in a multiplayer game
    private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
	    // Values are written and read in the same order and with the same types; changing one side
	    // without the other breaks the unboxing casts.
	    if (stream.isWriting)
	    {
			isSensDirect = mop.sensDirect;
		    stream.SendNext(transform.position);
		    stream.SendNext(isSensDirect);
		    stream.SendNext(mop.currentWaypoint);
		    stream.SendNext(mop.ti);
		    stream.SendNext(mop.speed);
		    stream.SendNext(mop.jumpInMultiplayer);
		    stream.SendNext(pe.distanceParcourue);
		    stream.SendNext(mop._niveau.ftemps_course);
		    // The jump flag is cleared after sending, so each jump goes out in one packet only.
		    mop.jumpInMultiplayer = false;
	    }
	    else
	    {
		    correctPlayerPos = (Vector3) stream.ReceiveNext();
		    
		    isSensDirect = (bool) stream.ReceiveNext();
		    currentWaypoint = (int) stream.ReceiveNext();
		    ti = (float) stream.ReceiveNext();
		    sp = (float) stream.ReceiveNext();
		    jumpInMultiplayer = (bool) stream.ReceiveNext();
		    dist = (float) stream.ReceiveNext();
		    float newTimeData =  (float) stream.ReceiveNext();

		    // Only a later race time updates the estimate; for example, dist 130, lastKnownDst 110
		    // and times 14 against 10 give speed 5. An older sample still overwrites position,
		    // waypoint and speed.
		    if (newTimeData > timeLastData)
		    {
			    estimatedSpeed = (dist - lastKnownDst) / (newTimeData - timeLastData);
			    timeLastData = newTimeData;
			    lastKnownDst = dist;
		    }
		    else
		    {
			    Debug.Log("Donnees pas dans bon ordre");
		    }

		    updateTime = Time.realtimeSinceStartup;
		    // This flag is never reset, so once the first sample arrives, FixedUpdate corrects on
		    // every step.
		    newPlayerPos = true;
	    }
    }
}
