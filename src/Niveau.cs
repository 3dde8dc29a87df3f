/*
 * Runs one race level. Start sizes the per-player arrays and builds cumulative distances along
 * waypoint path 2, then spawns the coin and obstacle prefabs and, in solo games, the local runner
 * plus the AI runners. Each FixedUpdate calls Cmd_majFinNiveau and then Cmd_majClassement, and
 * advances the race clock ftemps_course from ftemps_start, less a 10-second countdown, once
 * footpodConnected is set by onFootpodConnected or restartLocalGame. TableauJoueur, finJoueur,
 * classementFinal and tempsFinaux are indexed by player number minus one and shared by all the
 * ranking methods. When a runner passes distanceTour on x, Cmd_arriveeJoueur stores its time and
 * recomputes the final ranks, and for the local player arriveeJoueurLocal saves progress,
 * leaderboard scores and fitness level.
 */
#pragma warning disable 0618
using System.Diagnostics;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Level controller holding race clock, player table and rankings; other code reaches it through
/// the GameObject named "Parametres".
/// </summary>
public class Niveau : MonoBehaviour {
	
	/// <summary>
	/// Race time in seconds: negative during the countdown, held at -10 (solo) or -20 (multiplayer)
	/// until the device is connected.
	/// </summary>
	public float ftemps_course;
	/// <summary>
	/// Realtime reference for the clock; decalageDepart is subtracted from it so the race can start
	/// already offset.
	/// </summary>
	public float ftemps_start;
	
	/// <summary>
	/// Number of used slots in TableauJoueur; the loops over the parallel arrays run up to this
	/// count.
	/// </summary>
	public int nbJoueurs;
	public GameObject joueurLocal;
	/// <summary>
	/// Finish threshold on the x axis; a runner whose x exceeds it is treated as arrived.
	/// </summary>
	public float distanceTour;
	/// <summary>
	/// Level number passed to Preferences.numNiveauToLeaderboardId when the local score is posted.
	/// </summary>
	public int numero;
	/// <summary>
	/// True only while every slot counts as finished; recomputed each physics step by
	/// Cmd_majFinNiveau.
	/// </summary>
	public bool finNiveau;
	/// <summary>
	/// Slot index is player number minus one; in solo the local runner always sits at index 2
	/// (number 3).
	/// </summary>
	public PlayerExtras[] TableauJoueur;
	/// <summary>
	/// Live rank per slot by distanceParcourue, 1 being the furthest; ties share a rank.
	/// </summary>
	public int[] classement;
	/// <summary>
	/// Index of the last slot that had nobody ahead in the latest ranking pass.
	/// </summary>
	public int leader;
	/// <summary>
	/// Per-slot finished flag; an empty slot counts as finished.
	/// </summary>
	public bool[] finJoueur;
	/// <summary>
	/// Set on the first step where the clock reaches zero, so start-of-race work runs once per
	/// race.
	/// </summary>
	public bool depart_donne;
	public string commentaire;
	public bool afficherCommentaire;
	public float tempsAffichage;
    /// <summary>
    /// Final rank per slot from finishing times; slots with no time yet get the player count.
    /// </summary>
    public int [] classementFinal;
    /// <summary>
    /// Finishing time per slot; 0 means the player has not finished yet and is ranked behind all
    /// finishers.
    /// </summary>
    public float [] tempsFinaux;
    public bool gemCrees;
    /// <summary>
    /// Set when local end processing starts; it stops FixedUpdate from overwriting unset final
    /// times.
    /// </summary>
    public bool sceneresultats;
    /// <summary>
    /// R1 to R6 copy classement for player numbers 1 to 6.
    /// </summary>
    public int R1;
    public int R2;
    public int R3;
    public int R4;
    public int R5;
    public int R6;


    /// <summary>
    /// Array containing all the different joggers that can play. Each index contains the information of
    /// a jogger, including its position and texture.
    /// </summary>
    public GameObject [] playerPrefabs;
	/// <summary>
	/// Indexed as an offset from the chosen character that wraps past nbCharacters; riding mode
	/// shifts the index by nbCharacters.
	/// </summary>
	public GameObject [] AIPrefabs;
    public int nbRabbitMax;
	
    // to force restart leaving footpod
	public bool force_depart;
    /// <summary>
    /// Ensures only one screenshot is taken per level, after 60 seconds of race time.
    /// </summary>
    private bool capture1;
    /// <summary>
    /// Until true, FixedUpdate freezes the clock at its waiting value instead of counting.
    /// </summary>
    public bool footpodConnected;
    /// <summary>
    /// Guards the multiplayer start request so masterStartChrono is asked for only once.
    /// </summary>
    public bool demandeCalageChronoEnvoyee;
    /// <summary>
    /// Seconds subtracted from the start reference; with 2, the clock begins at -8 instead of -10.
    /// </summary>
    public float decalageDepart;
    /// <summary>
    /// Set once the start-offset shift has been applied, so onFootpodConnected does not shift the
    /// objects twice.
    /// </summary>
    private bool objetsDecales;

    // CoP level
    public int       nbHaies; // nb of hurdles catched on Moon map
    // waypoints 
    public Chemin[] waypoints;

    // level's type
    public bool ligneDroite; // is map straight
    public bool routeElevee; // is map slow because of speed req

    /// <summary>
    /// Coin and obstacle prefabs are optional; a null prefab just skips creation.
    /// </summary>
    public GameObject obstaclesPrefab;
    public GameObject coinsPrefab;
    /// <summary>
    /// Live copies of the prefabs, kept so restartLocalGame can destroy and recreate them.
    /// </summary>
    private GameObject coinsInstance;
    private GameObject obstaclesInstance;
    /// <summary>
    /// x and y of the multiplayer AI spawn point; z starts at -5.
    /// </summary>
    public Vector2 _startingPoint = new Vector2(-0.62f, 2f);
    /// <summary>
    /// z spacing between consecutive multiplayer spawn slots.
    /// </summary>
    public float _startingPointYOffset = 2f;
    /// <summary>
    /// Capacity used to size the per-player arrays in Start before any player joins.
    /// </summary>
    private int nbJoueursMax = 6;

    // path position of every Waypoint
    public float[] pathDistance;
    //distance between two waypoints
    public float distanceEntreWaypoints = -1f;
    //distance between players at launch
    public float distanceEntreJoueurs = -1f;

    // to restart local game
	public void restartLocalGame()
    {
        // The clock restarts from decalageDepart - 10, for example -10 when there is no offset.
        ftemps_start = Time.realtimeSinceStartup - decalageDepart;
        ftemps_course = Time.realtimeSinceStartup - ftemps_start - 10.0f;
        // Marks the device as connected so the clock runs at once, with no new connect event
        // needed.
        footpodConnected = true;

        for (int i = 0; i < TableauJoueur.Length; i++)
        {
            // Player i goes back to the first target of waypoint path i, so waypoints needs at
            // least as many paths as TableauJoueur has slots.
            TableauJoueur[i].transform.position = waypoints[i].targets[0].position;
            TableauJoueur[i].arrive = false;
            TableauJoueur[i].rang = 1;
            TableauJoueur[i].sensDirect = true;
            TableauJoueur[i].nbContactHaie = 0;
            TableauJoueur[i].distanceParcourue = 0;
            // Chained assignment zeroes final time, race time and final rank together.
            TableauJoueur[i].ftempsFinal = TableauJoueur[i].tempsCourse = TableauJoueur[i].classementFinal = 0;
            tempsFinaux[i] = classementFinal[i] = 0;
            finJoueur[i] = false;
            // Resets the path follower to waypoint 0, then turns it round if it was running in
            // reverse so every runner starts forward.
            TableauJoueur[i].GetComponent<MoveOnPath3>().ChangementWaypoint(0);
            if(!TableauJoueur[i].GetComponent<MoveOnPath3>().sensDirect)
            {
                TableauJoueur[i].GetComponent<MoveOnPath3>().demitour(); // to turn back
            }
        }
        // Cleared so FixedUpdate runs its start-of-race step again when the clock crosses zero.
        depart_donne = false;
        joueurLocal.GetComponent<sauvegarderFIT>().resetFit();
        joueurLocal.GetComponent<StravaMailService>().resetStrava();
        // ToggleFinJeuPanel flips the panel, so this call hides the end panel that
        // arriveeJoueurLocal toggled on.
        GameObject.Find("Interface").GetComponent<MainMenuControl>().ToggleFinJeuPanel();
        GameObject.Find("Interface").GetComponent<MainMenuControl>().temoinFinJeu.augmenterTemps = false;

        // Old copies are destroyed before new ones are made, which brings back collected coins and
        // removes leftover obstacles.
        if (coinsInstance != null)
        {
            Destroy(coinsInstance);
        }
        if (obstaclesInstance != null)
        {
            Destroy(obstaclesInstance);
        }

        if (coinsPrefab != null)
        {
            coinsInstance = Instantiate(coinsPrefab, new Vector3(0f, 0f, 0f), Quaternion.identity);
            // New coins are shifted for the local player's lane; obstacles are created without a
            // shift.
            decalageObjets(coinsInstance);
        }
        if (obstaclesPrefab != null)
        {
            obstaclesInstance = Instantiate(obstaclesPrefab, new Vector3(0f, 0f, 0f), Quaternion.identity);
        }

        // Cleared so end-of-race time filling in FixedUpdate can happen again.
        sceneresultats = false;
    }

    public void onFootpodConnected()
    {
        Cmd_commentaireNiveau("Device connected !");
        // In multiplayer the first connection asks the PUN manager to start the shared chrono,
        // once per level.
        if (RetainedUserPicksScript.Instance.multiplayerGame)
        {
            if (!demandeCalageChronoEnvoyee)
            {
                demandeCalageChronoEnvoyee = true;
                UnityEngine.Debug.Log("Appel fonction demarrage chrono");
                GameObject.Find("PUNManager").GetComponent<PUNMultiplayerManager>().masterStartChrono();
            }
        }
        // Solo starts the clock at once; multiplayer starts it here only when force_depart is set.
        // Both branches set the same start reference.
        if(!RetainedUserPicksScript.Instance.multiplayerGame || force_depart)
        {
            if (RetainedUserPicksScript.Instance.multiplayerGame)
            {
                ftemps_start = Time.realtimeSinceStartup - decalageDepart;
                // Shifts the "ADecaler" objects for this player's lane unless that was already
                // done.
                if (!objetsDecales)
                    decalageObjets();
            }
            else
            {
                ftemps_start = Time.realtimeSinceStartup - decalageDepart;
                if (!objetsDecales)
                    decalageObjets();
            }
            footpodConnected = true;
        }        
    }

    /// <summary>
    /// For AI, reduce their speed by a factor
    /// </summary>
    /// <param name="factor">Slow speed factor.</param>
    public void reduceAISpeed(float factor)
    {
        for (int i = 0; i < TableauJoueur.Length; i++)
        {
            // Only local AI is slowed: tagged OtherPlayers and without a NetworkPlayer component.
            // Networked players are untouched.
            if (TableauJoueur[i] != null && TableauJoueur[i].tag.Equals("OtherPlayers") && TableauJoueur[i].GetComponent<NetworkPlayer>() == null)
            {
                // A factor of 2 halves kSpeed; a factor below 1 speeds the AI up.
                TableauJoueur[i].kSpeed = TableauJoueur[i].kSpeed / factor;
            }
        }
    }

    public void MultiplayerCreateAIPlayers()
    {
        int n = 0;
        // Works on the Niveau of "Parametres", which may not be this instance.
        Niveau parametres = GameObject.Find("Parametres").GetComponent<Niveau>();
        // The slot-0 term is zero, so pos.z is -5; each slot then adds i times the offset.
        Vector3 pos = new Vector3(parametres._startingPoint.x, parametres._startingPoint.y, -5.0f + 0 * parametres._startingPointYOffset);
        GameObject tempJ;
        int person = 0;
        if (Preferences.Instance.ridingMode)
        {
            n = Preferences.Instance.nbCharacters;
        }


        // Fills every empty slot among the six with an AI runner; occupied slots keep their
        // networked player.
        for(int i=0;i<6;i++)
        {
            if(parametres.TableauJoueur[i] == null)
            {
                Vector3 newposition = new Vector3(pos.x, pos.y, pos.z + i * parametres._startingPointYOffset);

                // Picks the character after the chosen one, wrapping once. With nbCharacters 4,
                // joueurChoisi 2 and i 1, 2+1+1=4 wraps to n+0.
                if (Preferences.Instance.joueurChoisi + i + 1 >= Preferences.Instance.nbCharacters)
                {
                    person = n + Preferences.Instance.joueurChoisi + i + 1 - Preferences.Instance.nbCharacters;
                }
                else
                {
                    person = n + Preferences.Instance.joueurChoisi + i + 1;
                }
                tempJ = Instantiate(parametres.AIPrefabs[person], newposition, Quaternion.identity);
                // Number i+1 lets the collection loop below put this AI back in slot i.
                tempJ.GetComponent<PlayerExtras>().number = i+1;

            }
            else
            {
                // Players whose PhotonView is not owned here are moved to layer 10.
                if(!parametres.TableauJoueur[i].GetComponent<PhotonView>().isMine)
                    parametres.TableauJoueur[i].gameObject.layer = 10;

            }
        }

        // Collects every OtherPlayers object and files it by its number, refreshing its finished
        // flag and rank.
        GameObject[] goJoueurs = GameObject.FindGameObjectsWithTag("OtherPlayers");

        for (int i = 0; i < goJoueurs.Length; i++)
        {
            GameObject goJoueur = goJoueurs[i];
            parametres.TableauJoueur[goJoueur.GetComponent<PlayerExtras>().number - 1] = goJoueurs[i].GetComponent<PlayerExtras>();
            parametres.finJoueur[goJoueur.GetComponent<PlayerExtras>().number - 1] = false;
            parametres.TableauJoueur[goJoueur.GetComponent<PlayerExtras>().number - 1].rang = 1;

        }
        // The table now counts all six slots.
        parametres.nbJoueurs = 6;

    }
    /// <summary>
    /// Moves the GameObjects that the user does not see due to the distance from user to camera.
    /// </summary>
    /// <param name="go">The GameOBject to place.</param>
    /// <param name="num">Number of the jogger.</param>
    private void decalageObjets(GameObject go, int num)
    {
        Transform child;
        float decalageEnY = 0f;
        // Lateral shift grows with player number: with num 3 and a spacing of 1.5 it is 3.0.
        if (distanceEntreJoueurs > 0f)
        {
            decalageEnY = (num-1)*distanceEntreJoueurs;
        }
        else
        {
            // Fallback spacing is the distance between the first targets of waypoint paths 0 and
            // 1.
            decalageEnY = (num-1)*(waypoints[1].targets[0].position-waypoints[0].targets[0].position).magnitude;
        }
        for (int i=0; i<go.transform.childCount;i++)
        {
            child = go.transform.GetChild(i);

            // Only direct children move, each along its own negative right axis.
            child.localPosition = child.localPosition - decalageEnY*child.right;
        }
        objetsDecales = true;
        UnityEngine.Debug.Log("Decalage objets départ : "+num.ToString());
    }

    /// <summary>
    /// Moves the GameObject with the user's number.
    /// </summary>
    /// <param name="go">GameObject to move</param>
    private void decalageObjets(GameObject go)
    {
        // Uses the local Player's number; with no Player present, number 3 is used, which is the
        // solo local slot.
        if (GameObject.FindGameObjectWithTag("Player") != null)
        {
            decalageObjets(go, GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerExtras>().number);
        }
        else
        {
            decalageObjets(go, 3);
        }
    }

    /// <summary>
    /// Generic function for moving GameObjects that the user does not see due to the distance from user to camera.
    /// </summary>
    private void decalageObjets()
    {
        // Shifts the object named "ADecaler", if the scene has one.
        if (GameObject.Find("ADecaler") != null)
        {
            GameObject goADecaler = GameObject.Find("ADecaler");
            decalageObjets(goADecaler);
        }
    }

	void  Start()
    {
        UnityEngine.Debug.Log("Dans Start Niveau...");
		// Stops the screen from dimming during the race.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	    capture1 = false;
		ftemps_course = 0f;
		// The clock stays frozen at its waiting value until footpodConnected, whatever this
		// reference is.
		ftemps_start = Time.realtimeSinceStartup;
		Cmd_commentaireNiveau ("Waiting for your device to be connected, start running...");

        force_depart = false;

        int n = 0;
		nbJoueurs = 0;		
		// Sized to six for multiplayer joining; the solo branch below resizes them to the actual
		// count.
		TableauJoueur = new PlayerExtras[nbJoueursMax];
		classement = new int[nbJoueursMax];
		finJoueur = new bool[nbJoueursMax];
		classementFinal = new int[nbJoueursMax];
		tempsFinaux = new float[nbJoueursMax];
		
		// Cumulative length along waypoint path 2. Targets at (0,0), (3,4) and (3,10) give 0, 5
		// and 11. Needs at least three waypoint paths.
		pathDistance = new float[waypoints[2].targets.Length];
        pathDistance[0] = 0f;
        for (int i=1; i<waypoints[2].targets.Length;i++)
        {
            pathDistance[i] = pathDistance[i-1] + (waypoints[2].targets[i].position-waypoints[2].targets[i-1].position).magnitude;
        }

        if (coinsPrefab != null)
        {
            coinsInstance = Instantiate(coinsPrefab, new Vector3(0f, 0f, 0f), Quaternion.identity);
        }
        if (obstaclesPrefab != null)
        {
            obstaclesInstance = Instantiate(obstaclesPrefab, new Vector3(0f, 0f, 0f), Quaternion.identity);
        }

        // In riding mode, prefab indices are shifted by nbCharacters.
        if (Preferences.Instance.ridingMode)
        {
            n = Preferences.Instance.nbCharacters;
        }

        if (!RetainedUserPicksScript.Instance.multiplayerGame)
        {
            // The local runner starts on waypoint path 2, the third lane.
            joueurLocal = Instantiate(playerPrefabs[n + Preferences.Instance.joueurChoisi], waypoints[2].targets[0].position, Quaternion.identity);
            int person = 0;
            // Five AI runners fill lanes 0, 1, 3, 4 and 5 with the characters after the chosen
            // one, wrapping past nbCharacters.
            for (int i = 0; i < 6; i++)
            {
                if (i != 2)
                {
                    if (Preferences.Instance.joueurChoisi + i + 1 >= Preferences.Instance.nbCharacters)
                    {
                        person = n + Preferences.Instance.joueurChoisi + i + 1 - Preferences.Instance.nbCharacters;
                    }
                    else
                    {
                        person = n + Preferences.Instance.joueurChoisi + i + 1;
                    }
                    Instantiate(AIPrefabs[person], waypoints[i].targets[0].position, Quaternion.identity);
                }
            }

            // Camera, bottom HUD, level settings and mobile input all follow the new local runner.
            GameObject.Find("Player Camera").GetComponent<SmoothFollow2D>().target = joueurLocal.transform;
            GameObject.Find("BandeauBas").GetComponent<InfoJoueursRace>().joueurLocal = joueurLocal.transform;
            GameObject.Find("Parametres").GetComponent<Niveau>().joueurLocal = joueurLocal;
            GameObject.Find("Mobile Canvas").GetComponent<MobileInput>().input = joueurLocal;

            joueurLocal.GetComponent<PlayerExtras>().nom = Preferences.Instance.playerName;
            // Number 3 matches the fixed table index 2.
            joueurLocal.GetComponent<PlayerExtras>().number = 3;

            if (coinsInstance != null)
            {
                // Coins are shifted by (3-1) lane spacings to line up with the local lane.
                decalageObjets(coinsInstance, 3);
            }
            // init local infos array storing all players infos
            GameObject[] goJoueurs = GameObject.FindGameObjectsWithTag("OtherPlayers");
            // With five AIs the table has six slots; index 2 is the local player and the others
            // fill around it.
            TableauJoueur = new PlayerExtras[goJoueurs.Length + 1];
            nbJoueurs = goJoueurs.Length + 1;
            TableauJoueur[2] = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerExtras>();
            classement = new int[nbJoueurs];
            finJoueur = new bool[nbJoueurs];
            classementFinal = new int[nbJoueurs];
            tempsFinaux = new float[nbJoueurs];

            // Slots 0 and 1 take the first two AIs found and slots above 2 take the rest one index
            // back; each gets number i+1.
            for (int i = 0; i < nbJoueurs; i++)
            {
                if (i < 2)
                {
                    TableauJoueur[i] = goJoueurs[i].GetComponent<PlayerExtras>();
                }
                else if (i > 2)
                {
                    TableauJoueur[i] = goJoueurs[i - 1].GetComponent<PlayerExtras>();
                }
                finJoueur[i] = false;
                TableauJoueur[i].rang = 1;
                TableauJoueur[i].number = i + 1;
                }
            // Then shifts "ADecaler" for the local lane.
            decalageObjets();
        }
	}
    
    public void instancieJoueurMultiplayer(bool joueurl, int num, string nom, GameObject joueur)
    {
        // Local joiner: hooks up camera, HUD and input and files it at slot num.
        if (joueurl)
        {
            GameObject.Find("Player Camera").GetComponent<SmoothFollow2D>().target = joueur.transform;
            GameObject.Find("BandeauBas").GetComponent<InfoJoueursRace>().joueurLocal = joueur.transform;
            GameObject.Find("Parametres").GetComponent<Niveau>().joueurLocal = joueur;
            GameObject.Find("Mobile Canvas").GetComponent<MobileInput>().input = joueur;

            // Name and number are set on the joueurLocal field, which the line above set on the
            // "Parametres" instance.
            joueurLocal.GetComponent<PlayerExtras>().nom = Preferences.Instance.playerName;
            joueurLocal.GetComponent<PlayerExtras>().number = num + 1;

            TableauJoueur[num] = joueur.GetComponent<PlayerExtras>();
            nbJoueurs++;
        }
        else
        {
            // Remote joiner: retagged, filed at slot num, named, and stripped of sensor, file
            // saving, upload, motor, movement, jump and animation components so it is not driven
            // locally.
            joueur.tag = "OtherPlayers";
            TableauJoueur[num] = joueur.GetComponent<PlayerExtras>();
            TableauJoueur[num].number = num + 1;
            finJoueur[num] = false;
            TableauJoueur[num].rang = 1;
            nbJoueurs++;
            joueur.GetComponent<PlayerExtras>().nom = nom;
            if (joueur.GetComponent<ANT_Mobile_Stride_HR>() != null)
                Destroy(joueur.GetComponent<ANT_Mobile_Stride_HR>());
            if (joueur.GetComponent<FlicButtonClic>() != null)
                Destroy(joueur.GetComponent<FlicButtonClic>());
            if (joueur.GetComponent<sauvegarderFIT>() != null)
                Destroy(joueur.GetComponent<sauvegarderFIT>());
            if (joueur.GetComponent<StravaMailService>() != null)
                Destroy(joueur.GetComponent<StravaMailService>());
            if (joueur.GetComponent<CharacterMotor>() != null)
                Destroy(joueur.GetComponent<CharacterMotor>());
            if (joueur.GetComponent<AdvancedMovement>() != null)
                Destroy(joueur.GetComponent<AdvancedMovement>());
            if (joueur.GetComponent<AdvancedJump>() != null)
                Destroy(joueur.GetComponent<AdvancedJump>());
            if (joueur.GetComponent<JumperScript>() != null)
                Destroy(joueur.GetComponent<JumperScript>());
            if (joueur.GetComponent<AdditionalAnimationSupport>() != null)
                Destroy(joueur.GetComponent<AdditionalAnimationSupport>());
        }
    }
    public void augmenterNbJoueurs()
    {
        // Rebuilds all per-player arrays one larger, with the local player at index 0 and the
        // OtherPlayers in the order found after it.
        GameObject[] goJoueurs = GameObject.FindGameObjectsWithTag("OtherPlayers");
        nbJoueurs++;
        TableauJoueur = new PlayerExtras[nbJoueurs];
        TableauJoueur[0] = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerExtras>();
        classement = new int[nbJoueurs];
        finJoueur = new bool[nbJoueurs];
        classementFinal = new int[nbJoueurs];
        tempsFinaux = new float[nbJoueurs];

        for (int i = 0; i < nbJoueurs - 1; i++)
        {
            TableauJoueur[i + 1] = goJoueurs[i].GetComponent<PlayerExtras>();
            finJoueur[i] = false;
            TableauJoueur[i + 1].rang = 1;

        }

    }

    public void Cmd_commentaireNiveau(string s)
    {
        // Does nothing when the scene has no "Interface" object.
        if (GameObject.Find("Interface") != null)
        {
            GameObject.Find("Interface").GetComponent<MainMenuControl>().afficherInGameInfo(s);
        }
    }
	private void remplitResultats()
	{
		Text resultatsListe = GameObject.FindGameObjectWithTag("Results").GetComponentInChildren<Text>();
		string result = string.Empty;
		// For each rank from 1 to nbJoueurs, lists the players holding that final rank. Tied
		// players are all listed; ranks nobody holds are skipped.
		for (int i = 1; i <= nbJoueurs; i++)
		{
			for (int j = 0; j < nbJoueurs; j++)
			{
				if (classementFinal[j] == i)
				{
					result += (i).ToString() + " " + TableauJoueur[j].nom + " in " + (tempsFinaux[j]).ToString() + "s\n" ;
				}
			}
			
		}
		
		resultatsListe.text = result;
	}
	
	void FixedUpdate()
    {
        // Solo branch. Finish detection runs before ranking and both use the clock from the
        // previous step, since the clock is updated afterward.
        if (!RetainedUserPicksScript.Instance.multiplayerGame)
        {
            Cmd_majFinNiveau();
            Cmd_majClassement();
            // Ends the comment display once its countdown has gone below zero.
            if (afficherCommentaire && tempsAffichage < 0)
            {
                afficherCommentaire = false;
                tempsAffichage = 0;
            }
            if (tempsAffichage > 0)
            {
                tempsAffichage -= Time.deltaTime;
            }
            // "Start !" is shown during the first second of the clock.
            if (ftemps_course > 0 && ftemps_course < 1)
                Cmd_commentaireNiveau("Start !");
            // With the start reference at 100 s and now at 105 s, the clock reads -5, still in the
            // countdown.
            if(footpodConnected)
            {
                if(RetainedUserPicksScript.Instance.multiplayerGame)
                {
                    ftemps_course = Time.realtimeSinceStartup - ftemps_start - 10.0f;  
                }
                else
                {
                    ftemps_course = Time.realtimeSinceStartup - ftemps_start - 10.0f;
                }
            }
            else
            {
                if (RetainedUserPicksScript.Instance.multiplayerGame)
                {
                    ftemps_course = -20.0f; // tant que l'on n'a pas reçu le départ master
                }
                else
                {
                    ftemps_course = -10.0f;

                }
            }
            
            // Once everyone is finished and before local results begin, any runner with no final
            // time gets the current clock.
            if (finNiveau && !sceneresultats)
            {
                for(int i =0;i<nbJoueurs;i++)
                {
                    if(TableauJoueur[i]!=null)
                    {
                        if (TableauJoueur[i].ftempsFinal == 0)
                            TableauJoueur[i].ftempsFinal = ftemps_course;
                    }
                }
                Cmd_commentaireNiveau("Game is Over !");
            }
        }
        else // multiplayer game
        {
            // Multiplayer branch: same steps, but the clock waits at -20 and there is no "Game is
            // Over" message.
            Cmd_majFinNiveau();
            Cmd_majClassement();
            if (afficherCommentaire && tempsAffichage < 0)
            {
                afficherCommentaire = false;
                tempsAffichage = 0;
            }
            if (tempsAffichage > 0)
            {
                tempsAffichage -= Time.deltaTime;
            }
            if (ftemps_course > 0 && ftemps_course < 1)
                Cmd_commentaireNiveau("Start !");
            if (footpodConnected)
            {
                if (RetainedUserPicksScript.Instance.multiplayerGame)
                {
                    ftemps_course = Time.realtimeSinceStartup - ftemps_start - 10.0f;  
                }
                else
                {
                    ftemps_course = Time.realtimeSinceStartup - ftemps_start - 10.0f;
                }
            }
            else
            {
                ftemps_course = -20.0f; // tant que l'on n'a pas reçu le départ master
            }
            if (finNiveau && !sceneresultats)
            {
                for (int i = 0; i < nbJoueurs; i++)
                {
                    if (TableauJoueur[i] != null)
                    {
                        if (TableauJoueur[i].ftempsFinal == 0)
                            TableauJoueur[i].ftempsFinal = ftemps_course; // psoit départ master soit temps course
                    }
                }
            }
        }
        // The first step with a non-negative clock marks the start; in multiplayer the coins are
        // then shifted for the local player's number.
        if (ftemps_course >= 0.0f && !depart_donne)
        {
            depart_donne = true;
            if(RetainedUserPicksScript.Instance.multiplayerGame)
            {
                if(coinsInstance != null)
                    decalageObjets(coinsInstance,joueurLocal.GetComponent<PlayerExtras>().number);
            }
        }
		
        // Saves one screenshot once the clock passes 60 seconds.
        if (ftemps_course > 60 && capture1 == false)
        {
            ScreenCapture.CaptureScreenshot("arcaderunning1.png");
            capture1 = true;
        }
 
    }

    // update rank of each player
    void Cmd_majClassement()
    {

        // Distances per slot; an empty slot counts as 0.
        float[] positions = new float[nbJoueurs];
        int i;
        for (i = 0; i < nbJoueurs; i++)
        {
            if (TableauJoueur[i] != null)
            {
                positions[i] = TableauJoueur[i].distanceParcourue;
            }
            else
            {
                positions[i] = 0;
            }
        }
        for (i = 0; i < nbJoueurs; i++)
        {
            int nbPlusRapides = 0;
            float posi = positions[i];
            int n;

            // Rank is one plus the number strictly ahead, so distances 10, 20 and 20 give ranks 3,
            // 1 and 1.
            for (n = 0; n < nbJoueurs; n++)
            {
                if (positions[n] > posi)
                    nbPlusRapides++;
            }

            // With ties at the front, leader ends as the last tied index.
            if (nbPlusRapides == 0)
            {
                leader = i;
            }
            classement[i] = nbPlusRapides + 1;
            switch (i + 1)
            {
                case 1:
                    R1 = nbPlusRapides + 1;
                    break;
                case 2:
                    R2 = nbPlusRapides + 1;
                    break;
                case 3:
                    R3 = nbPlusRapides + 1;
                    break;
                case 4:
                    R4 = nbPlusRapides + 1;
                    break;
                case 5:
                    R5 = nbPlusRapides + 1;
                    break;
                case 6:
                    R6 = nbPlusRapides + 1;
                    break;
                default:
                    break;
            }
            // MAJ rangs joueurs
            if (TableauJoueur[i] != null)
            {
                // Copies the rank onto the runner so HUD code can read it.
                TableauJoueur[i].rang = nbPlusRapides + 1;
            }

        }
    }

    public void Cmd_arriveeJoueur(int num, float tc, bool forceMAJ)
	{
        float tempsi; // current time
        int i;


        PlayerExtras pe = TableauJoueur[num-1]; 
        // In multiplayer a networked remote player is processed only with forceMAJ; the local
        // player and local AI always are.
        if (!RetainedUserPicksScript.Instance.multiplayerGame || pe.gameObject.GetComponent<NetworkPlayer>() == null || forceMAJ || pe.gameObject.tag == "Player")
        {
              tempsi = tc;

              // Writes tempsFinaux through this object's own Niveau component.
              base.GetComponent<Niveau>().tempsFinaux[num - 1] = tempsi;
              TableauJoueur[num - 1].ftempsFinal = tempsi;
              TableauJoueur[num - 1].tempsCourse = tc;


              // Rank starts at nbJoueurs and drops by one for each player unfinished or slower.
              // With four players at times 30, 25, 0 and 0, the ranks are 2, 1, 4 and 4.
              for (i = 0; i < nbJoueurs; i++)
              {
                  int rang = nbJoueurs;
                  float t2i = tempsFinaux[i];
                  if (t2i != 0)
                  {
                      for (int j = 0; j < nbJoueurs; j++)
                      {
                          // A player is not counted against itself, because t2i < t2i is false.
                          if ((tempsFinaux[j] == 0) || (t2i < tempsFinaux[j]))
                              rang = rang - 1;
                      }
                  }
                  classementFinal[i] = rang;
                  TableauJoueur[i].classementFinal = rang;
              }

              Cmd_commentaireNiveau(pe.nom + " ranked " + classementFinal[num - 1]);

              // The label object is named from the rank, e.g. "2arrive" for second place.
              string r1 = classementFinal[num - 1] + "arrive";
              if (TableauJoueur[num - 1].nom != null)
              {
                  // Names longer than 15 characters are cut to 15 before display.
                  if (TableauJoueur[num - 1].nom.Length > 15)
                  {
                      GameObject y = GameObject.Find(r1);
                      y.GetComponent<Text>().text = InfoJoueursRace.retourneTempsComplet(TableauJoueur[num - 1].ftempsFinal) + "  " + TableauJoueur[num - 1].nom.Substring(0, 15); 

                  }
                  else
                  {
                      GameObject y = GameObject.Find(r1);
                      y.GetComponent<Text>().text = InfoJoueursRace.retourneTempsComplet(TableauJoueur[num - 1].ftempsFinal) + "  " + TableauJoueur[num - 1].nom;
                  }
              }
              else
              {
                  GameObject y = GameObject.Find(r1);
                  y.GetComponent<Text>().text = InfoJoueursRace.retourneTempsComplet(TableauJoueur[num - 1].ftempsFinal) + "  " + TableauJoueur[num - 1].nom;
              }

              // For the local player, the arrival goes to the other clients by RPC when a
              // PhotonView exists, then local end processing runs.
              if (TableauJoueur[num - 1].gameObject.tag == "Player")
              {
                  if (RetainedUserPicksScript.Instance.multiplayerGame && pe.gameObject.GetComponent<PhotonView>() != null)
                    pe.gameObject.GetComponent<PhotonView>().RPC("arriveeJoueur", PhotonTargets.Others, new object[] { num, tempsi });
                  this.arriveeJoueurLocal(tempsi);
              }
        }
    }
	
	
	public string commentaireFinJeu()
	{
		
		// Ranks come from the live distance ranking of "Parametres", not from final times.
		Niveau parametres = GameObject.Find("Parametres").GetComponent<Niveau>();
		string result = string.Empty;
		PlayerExtras joueur = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerExtras>();
		result = "Get more info on https://arcade-game.example\nArcade Fitness is a bike trainer, treadmill and MoonRun video game for Android and Windows\nYou ("+Preferences.Instance.playerName+") ranked "+(joueur.rang).ToString()+" out of "+(nbJoueurs).ToString()+"\n";
		for (int i = 1; i <= nbJoueurs; i++)
		{
			for (int j = 0; j < nbJoueurs; j++)
			{
				if (parametres.classement[j] == i)
				{
					result += (i).ToString() + " " + TableauJoueur[j].nom;
					// A time is appended only for runners marked arrived.
					if(TableauJoueur[j].arrive)
					{
						result += " in "+InfoJoueursRace.retourneTemps(TableauJoueur[j].ftempsFinal);
					}
					result += "\n";
				}
			}

		}
		return result;
	}
	
    // launch processing of local player ranking end
	private void arriveeJoueurLocal(float f)
	{
        // Records that at least one level has been finished.
        PlayerPrefs.SetInt("oneLevelFinished", 1);
        GameObject.Find("Interface").GetComponent<MainMenuControl>().ToggleFinJeuPanel();
        GameObject.Find("Interface").GetComponent<MainMenuControl>().temoinFinJeu.topDepartAffichage();
        // Set early so FixedUpdate stops filling final times once results start.
        sceneresultats = true;
		// Milliseconds for the leaderboard: 83.25 s becomes 83250.
		long tout = (long)(f*1000);

		// level completion score
		Preferences.Instance.dstParcourue += this.distanceTour/3;
        Preferences.Instance.timePlayed += Mathf.FloorToInt(GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerExtras>().ftempsFinal);
		
        // leaderboards : new score
		base.GetComponent<NiveauGoogle>().OnAddScoreToLeaderBoard(tout, Preferences.numNiveauToLeaderboardId(this.numero));

		bool primo = false;
        // primo marks a first-place finish for the multiplayer points update.
        if (GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerExtras>().classementFinal == 1)
        {
            primo = true;
        }

		// Level intensity for local played race
		int ls =Preferences.niveauJoueurEquivalent(GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerExtras>().ftempsFinal);
		// The fitness level only ever rises, from a default of 3; the same value becomes the AI
		// level.
		if (ls > PlayerPrefs.GetInt("FitnessLevel", 3))
		{
            PlayerPrefs.SetInt("FitnessLevel", ls);
            PlayerPrefs.SetInt("AILevel", ls);
            // Also stores it per character slot for selectedPlayer 1 to 4; other values store
            // nothing per slot.
            switch (PlayerPrefs.GetInt("selectedPlayer",1))
            {
                case 1:
                    PlayerPrefs.SetInt("FitnessLevel1", ls);
                    break;
                case 2:
                    PlayerPrefs.SetInt("FitnessLevel2", ls);
                    break;
                case 3:
                    PlayerPrefs.SetInt("FitnessLevel3", ls);
                    break;
                case 4:
                    PlayerPrefs.SetInt("FitnessLevel4", ls);
                    break;
                default:
                    break;
            }
		}

        StartCoroutine(this.affichageNiveauIntensite());
		
		// Google new leaderboard and quest
		NiveauGoogle tmpGoogle = base.GetComponent<NiveauGoogle>();
        // With no network, the Google, Strava and mail flags are set as if already done.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            GameObject.Find("Interface").GetComponent<MainMenuControl>().temoinFinJeu.googleSaved = true;
            GameObject.Find("Interface").GetComponent<MainMenuControl>().temoinFinJeu.stravaUpload = true;
            GameObject.Find("Interface").GetComponent<MainMenuControl>().temoinFinJeu.mailSend = true;
        }
        else
        {
            tmpGoogle.OnAddScoreToLeaderBoard(ls, "LEADERBOARD_ID_PLACEHOLDER");
            if (RetainedUserPicksScript.Instance.multiplayerGame)
            {
                // Multiplayer points use the player's x divided by 2000, so x 4000 gives 2.
                tmpGoogle.majPointsJoueur(GameObject.FindGameObjectWithTag("Player").transform.position.x / 2000.0f, primo, GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerExtras>().nbImpactPetard);
            }
            tmpGoogle.majQuetes();
            tmpGoogle.SaveToCloud();
        }
		
		// DB info
		GameObject.Find("Interface").GetComponent<DataBaseManager>().startMAJPlayerInfo();

	}
    

    IEnumerator affichageNiveauIntensite()
    {
        // Waits four seconds before showing the intensity message.
        yield return new WaitForSeconds(4.0f);
        int ls =Preferences.niveauJoueurEquivalent(GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerExtras>().ftempsFinal);
        string smoon = string.Empty;
        if (GameObject.FindGameObjectWithTag("Player").GetComponent<ANT_Mobile_Stride_HR>().moonRunTrouve && nbHaies > 0)
        {
            // Jump score is the share of hurdles not touched: 10 hurdles with 3 contacts gives
            // 70%. The nbHaies > 0 check avoids dividing by zero.
            int score = Mathf.RoundToInt(100.0f * (nbHaies - GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerExtras>().nbContactHaie) / nbHaies);
            smoon = "\nMoonRun jumping score : " + score.ToString() + "%";
        }

        Cmd_commentaireNiveau("Great, level intensity was " + ls.ToString() + "\nYour fitness level is " + PlayerPrefs.GetInt("FitnessLevel", 3).ToString() + smoon); 

    }

    // Determine if global game is finished
    void Cmd_majFinNiveau()
    {
        // With no players, finNiveau keeps its last value.
        if (nbJoueurs > 0)
        {
            // Starts true and is ANDed with each slot's finished flag.
            finNiveau = true;
            for (int i = 0; i < nbJoueurs; i++)
            {
                // An empty slot counts as finished so it cannot block the end of the level.
                if (TableauJoueur[i] == null)
                {
                    finJoueur[i] = true;
                }
                else if (TableauJoueur[i].transform.position.x > distanceTour || TableauJoueur[i].abandon)
                {
                    // Arrival is handled only once per slot; a runner who gave up is marked
                    // arrived without a ranked time.
                    if (!finJoueur[i])
                    {
                        if(!TableauJoueur[i].abandon)
                            Cmd_arriveeJoueur(i+1, ftemps_course, false);
                        TableauJoueur[i].arrive = true;
                        finJoueur[i] = true;
                    }
                }
                finNiveau = finJoueur[i] && finNiveau;
            }
        }
    }
	
	/// <summary>
	/// Returns the smallest element: {4, 2, 7} gives 2. A null or empty array gives 0.
	/// </summary>
	public int mini(int[] tabInt)
	{
		int res ;
		if (tabInt != null && tabInt.Length > 0)
		{
			res = tabInt[0];
		}
		else
		{
			res = 0;
		}
		for(int i = 0; tabInt != null && i < tabInt.Length; i++)
		{
			if (res > tabInt[i])
			{
				res = tabInt[i];
			}
		}
		return res;
	}

}
