/*
 * Per-racer state and actions. Start randomizes kSpeed and kEndurance unless the racer is a
 * respawned copy. Each FixedUpdate measures the gap to the nearest network-controlled racer ahead
 * and turns it into kAero. Input handlers drop bombs with a stock and time limit, turn around or
 * jump through the MoveOnPath3 held in mop. onRespawnPlayer replaces the racer with a new prefab
 * instance, copies its state with copyPlayerExtra, rewires the camera and HUD, and destroys the
 * old object.
 */
using UnityEngine;

public class PlayerExtras : Photon.PunBehaviour {

    public int number = 0;
    public float kMasse = 1.0f;
    public float kSpeed = 1.0f;
    public float kRecovery = 1.0f;
    public float kJump = 1.0f;
    public float kEndurance = 1.0f;
    public bool pretACourir = true;
    public bool sensDirect = true;
    public float yTitre = -1;
    public int rang;
    public bool abandon = false;
    public bool arrive = false;
    public float ftempsFinal;
    public float tempsCourse;
    public int classementFinal;
    public string nom;
    public string id;
    public MoveOnPath3 mop;
    public GameObject petard;
    public float jumpFactor = 1.0f;
    public float distanceNextPlayer = 11f;
    public float kAero = 1.0f;
    public int nbImpactPetard = 0;
    public int nbRabbitCatched = 0;
    public float tempsAttente;
    public float timeLastPetard;
    public bool speedAlreadyReduced = false;
    public float maxHeight;
    public int nbContactHaie = 0;
    public float distanceParcourue;

    private void Awake()
    {
        sensDirect = true;
    }
    /// <summary>
    /// Returns the smallest distanceParcourue gap to a racer driven by another client that is ahead
    /// or less than 2 behind. It returns 100 when there is none, and always 100 in solo games.
    /// Example: with this racer at 50 and others at 49 and 56, the result is -1.
    /// </summary>
    private float getDistanceNextPlayer() {
        float distanceN = 100;

        if (RetainedUserPicksScript.Instance.multiplayerGame)
        {
            for (int i = 0; i < mop._niveau.nbJoueurs; i++)
            {
                if (mop._niveau.TableauJoueur[i].distanceParcourue > distanceParcourue-2f && mop._niveau.TableauJoueur[i].mop.isOtherNetworkPlayer)
                {
                    if ((mop._niveau.TableauJoueur[i].distanceParcourue - distanceParcourue) < distanceN)
                        distanceN = mop._niveau.TableauJoueur[i].distanceParcourue - distanceParcourue;
                }
            }
        }

        return distanceN;
    }

    /// <summary>
    /// Maps a gap to a multiplier: 1 above 20 or at -2 and below, 0.88 below 2, and from 0.88 down
    /// toward 0.75 between 2 and 3. From 3 up it is 0.75 plus dst/17 of 0.25, clamped to 0.999,
    /// which is reached near 16.9. Examples: dst 2.5 gives 0.815, dst 10 about 0.897.
    /// </summary>
    float getKaero(float dst)
    {
        float distanceLimite = 20f;
        float val = 1f;
       
        if (dst > distanceLimite)
            return val;
        if (dst <= -2f)
            return val;

        if(dst < 2f)
        {
            return 0.88f;
        }
        if (dst >= 2f && dst < 3f)
        {
            val = 0.75f + (3f - dst) * 0.13f;
        }
        else
            val = Mathf.Clamp(0.75f + ((dst) / (distanceLimite - 3f)) * 0.25f, 0f, 0.999f);
        return val;
    }
    

    // Use this for initialization
    void Start () {
        // A racer put back by onRespawnPlayer (pretACourir false) keeps what copyPlayerExtra gave it.
        if (pretACourir)
        {
            rang = 0;
            arrive = false;
            sensDirect = true;
            if (Preferences.Instance.joueurChoisi != 0)
                kSpeed = Random.Range(0.92f, 1.08f) * kSpeed;
            kEndurance = Random.Range(0.95f, 1.05f) * kEndurance;
            nbImpactPetard = 0;
        }
        // getDistanceNextPlayer and the input handlers reach mop._niveau through this reference.
        mop = gameObject.GetComponent<MoveOnPath3>();

    }

    /// <summary>
    /// Applies a single 0.1 cut to kSpeed. copyPlayerExtra carries the lowered kSpeed to a
    /// respawned racer but not speedAlreadyReduced.
    /// </summary>
    public void reduceSpeed()
    {
        if (!speedAlreadyReduced)
        {
            speedAlreadyReduced = true;
            kSpeed = kSpeed - 0.1f;
            GameObject.Find("Interface").GetComponent<MainMenuControl>().afficherInGameInfo("Speed reduced due to falling", 3f);
        }
    }
    /// <summary>
    /// Spawns a bomb 1.5 above the racer only while the shared bomb count is positive and more than
    /// 10 real-time seconds have passed since the last one. realtimeSinceStartup ignores timeScale,
    /// and because timeLastPetard starts at 0 the first drop also needs more than 10 seconds since
    /// startup. In multiplayer, the PUNManager's instanciePetard RPC, sent to every client
    /// including this one, does the spawning with the local nickname and a new view ID.
    /// </summary>
    public void onPetard()
    {
        cacheAideBoutons();
        if (Preferences.Instance.nbBombes > 0 && (Time.realtimeSinceStartup - timeLastPetard) > 10)
        {
            Preferences.Instance.nbBombes--;
            timeLastPetard = Time.realtimeSinceStartup;
            if (RetainedUserPicksScript.Instance.multiplayerGame)
            {
                int viewId = PhotonNetwork.AllocateViewID();
                GameObject.Find("PUNManager").GetComponent<PhotonView>().RPC("instanciePetard", PhotonTargets.All, new Vector3(transform.position.x, transform.position.y + 1.5f, transform.position.z), PhotonNetwork.player.NickName, viewId, transform.rotation);
      
            }
            else
            {
                Instantiate<GameObject>(petard, new Vector3(transform.position.x, transform.position.y + 1.5f, transform.position.z), transform.rotation);
            }
        }
    }
    public void onDemiTour()
    {
        cacheAideBoutons();
        // Turning around is ignored until the race start flag is set.
        if (mop._niveau.depart_donne)
        {
            mop.demitour();
        }
    }

    public void onJump()
    {
        // If Start has not yet found mop, the press is dropped.
        if (mop != null)
        {
            mop.jump = true;
        }
    }
    public void cacheAideBoutons()
    {
        // The help buttons are dismissed only while the firstJumpDone preference is still 0, which
        // is also its value when absent.
        if(PlayerPrefs.GetInt("firstJumpDone",0) == 0)
        {
            GameObject.Find("Interface").GetComponentInChildren<AfficheBouton>().onTouchButton();
        }
    }

    /// <summary>
    /// Copies identity, stats, race status and counters. Fields not listed, such as mop, kMasse,
    /// jumpFactor, timeLastPetard, speedAlreadyReduced, nbContactHaie and distanceParcourue, keep
    /// dest's own values.
    /// </summary>
    public static void copyPlayerExtra(PlayerExtras source, PlayerExtras dest)
    {
        dest.number = source.number;
        dest.kSpeed = source.kSpeed;
        dest.kRecovery = source.kRecovery;
        dest.kJump = source.kJump;
        dest.kEndurance = source.kEndurance;
        dest.yTitre = source.yTitre;
        dest.rang = source.rang;
        dest.abandon = source.abandon;
        dest.pretACourir = source.pretACourir;
        dest.arrive = source.arrive;
        dest.ftempsFinal = source.ftempsFinal;
        dest.tempsCourse = source.tempsCourse;
        dest.classementFinal = source.classementFinal;
        dest.nom = source.nom;
        dest.id = source.id;
        dest.petard = source.petard;
        dest.sensDirect = source.sensDirect;
        dest.nbImpactPetard = source.nbImpactPetard;
        dest.nbRabbitCatched = source.nbRabbitCatched;
    }

    public void onRespawnPlayer(Vector3 respawnPoint)
    {
        Niveau niveau = GameObject.Find("Parametres").GetComponent<Niveau>();
        // In riding mode the chosen character is offset by nbCharacters. Example: with 4
        // characters and choice 2, the index is 6 in riding mode and 2 otherwise.
        niveau.joueurLocal = GameObject.Instantiate<GameObject>(niveau.playerPrefabs[(Preferences.Instance.ridingMode ? Preferences.Instance.nbCharacters : 0) + Preferences.Instance.joueurChoisi], respawnPoint, Quaternion.identity);
        // The new component takes this racer's slot in TableauJoueur. If this racer is missing
        // from the array, IndexOf returns -1 and the assignment throws.
        niveau.TableauJoueur[System.Array.IndexOf(niveau.TableauJoueur, this)] = niveau.joueurLocal.GetComponent<PlayerExtras>();
        PlayerExtras player = niveau.joueurLocal.GetComponent<PlayerExtras>();
     
        // The new object's Awake already ran during Instantiate, so its reset of sensDirect is
        // overwritten by the copied value.
        copyPlayerExtra(this, player);
        GameObject.FindGameObjectWithTag("MainCamera").GetComponent<SmoothFollow2D>().target = niveau.joueurLocal.transform;
        GameObject.Find("BandeauBas").GetComponent<InfoJoueursRace>().joueurLocal = niveau.joueurLocal.transform;
        // The race has started: the new racer's sensor must not start it again.
        ANT_Mobile_Stride_HR capteur = niveau.joueurLocal.GetComponent<ANT_Mobile_Stride_HR>();
        capteur.razDepartEffectue = capteur.ordreSynchroDepartEnvoye = true;
        // MoveOnPath3.Start puts the racer on its lane's start; its first step moves it back here.
        niveau.joueurLocal.GetComponent<MoveOnPath3>().respawnPoint = respawnPoint;
        niveau.joueurLocal.GetComponent<MoveOnPath3>().respawn = true;
        // The new object's Start runs later, so this overrides the copied pretACourir in time and
        // Start skips re-randomizing stats.
        player.pretACourir = false;
        niveau.joueurLocal.GetComponent<Health>().Dead();
        Destroy(gameObject);
      
    }


    void FixedUpdate () {
        // Refreshed every physics step; in solo games the gap is 100, so kAero stays 1.
        distanceNextPlayer = getDistanceNextPlayer();
        kAero = getKaero(distanceNextPlayer);
    }
}
