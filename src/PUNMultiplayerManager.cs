/*
 * Keeps multiplayer races on Photon in step by spawning the local player, counting load
 * confirmations and measuring a per-player start offset before the race begins. The master calls
 * masterStartChrono, which sets t0 and asks every client to run calculDecalageDepart. The master
 * then stores its own offset and each reply from reponseDecalageDepart in decalageDeparts.
 * FixedUpdate fires once all players have answered or 25 seconds have passed. forceStartChrono
 * then hands every client the six offsets, and each client picks its own by player number and
 * raises Niveau's start flag.
 */
using ExitGames.Client.Photon;
using Photon;
using UnityEngine;
using UnityEngine.UI;


public class PUNMultiplayerManager : PunBehaviour {

    /// <summary>
    /// Set in Start, so it refers to the most recently started manager.
    /// </summary>
    public static PUNMultiplayerManager instance;
    public int loadedPlayers;
    public Transform[] spawnPos;
    public int playerNumber;
    /// <summary>
    /// Only the master increments it, once for its own offset and once for each client reply;
    /// FixedUpdate compares it with the room's player count.
    /// </summary>
    private int nbReponseJoueursStart = 0;
    /// <summary>
    /// Set before the start order is sent, so forceStartChrono goes out only once per measurement
    /// round.
    /// </summary>
    private bool ordreDepartDonne = false;
    /// <summary>
    /// Slot n-1 holds the start offset in seconds for player number n, which supports player
    /// numbers 1 to 6.
    /// </summary>
    public float[] decalageDeparts;
    /// <summary>
    /// Real time at which the master began measuring; the value -1 keeps the start check in
    /// FixedUpdate idle, and non-master clients never move it off -1.
    /// </summary>
    private float t0;
    private float t1;

    private MainMenuControl _menu;

    // Use this for initialization
    private void Start() {
        instance = this;

        decalageDeparts = new float[6];
        for (int i = 0; i < decalageDeparts.Length; i++) {
            decalageDeparts[i] = 0;
        }
        // Lets Photon dispatch incoming RPCs and events to this scene's views.
        PhotonNetwork.isMessageQueueRunning = true;

        if (RetainedUserPicksScript.Instance.multiplayerGame) {

            // Instantiate the player
            CreatePlayer();

            // Confirm that he is loaded
            photonView.RPC("ConfirmLoad", PhotonTargets.All);
            nbReponseJoueursStart = 0;
            t0 = -1;
            ordreDepartDonne = false;
        }

        _menu = GameObject.Find("Interface").GetComponent<MainMenuControl>();
    }

    private void FixedUpdate() {
        if(_menu == null) {
            _menu = GameObject.Find("Interface").GetComponent<MainMenuControl>();
        }
        if (RetainedUserPicksScript.Instance.multiplayerGame) {
            if (t0 > 0 && !ordreDepartDonne) {
                // Fallback start: any slot with no reply keeps its earlier value, which is 0 at
                // first.
                if (Time.realtimeSinceStartup - t0 > 25) { // on a attendu plus de 25 sec
                    ordreDepartDonne = true;
                    masterStartChronoApresCalculDecalage();
                } else if (nbReponseJoueursStart == PhotonNetwork.playerList.Length) { // on a reçu tous les coups de pings
                    ordreDepartDonne = true;
                    masterStartChronoApresCalculDecalage();
                }
            }
        }
    }

    [PunRPC] public void ConfirmLoad() {
        loadedPlayers++;
    }

    private void CheckCountdown() {
        var mapLoaded = loadedPlayers == PhotonNetwork.playerList.Length;
    }

    public void masterStartChronoApresCalculDecalage() {
        if (PhotonNetwork.isMasterClient) {
            Debug.Log("masterstartchrono apres calcul decalage");
            // AllViaServer routes the call through the server, so the master receives it the same
            // way as the other clients.
            photonView.RPC("forceStartChrono", PhotonTargets.AllViaServer, decalageDeparts[0], decalageDeparts[1], decalageDeparts[2], decalageDeparts[3], decalageDeparts[4], decalageDeparts[5]);
        }
    }

    [PunRPC] public void impactPositifPetard(string createur, string touche) {
        if (PhotonNetwork.player.NickName.Equals(createur)) {
            GameObject.Find("Parametres").GetComponent<Niveau>().Cmd_commentaireNiveau(touche + " has been touched, you got 1 extra point !");
            GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerExtras>().nbImpactPetard++;
        }
    }
    [PunRPC] public void instanciePetard(Vector3 vec, string creat, int id, Quaternion rot) {
        GameObject pref = Resources.Load<GameObject>("Petard");
        GameObject go = Instantiate(pref, vec, rot);
        go.GetComponent<Petard>().createur = creat;
        go.GetComponent<PhotonView>().viewID = id;
    }

    public void masterStartChrono() {
        if (PhotonNetwork.isMasterClient) {
            t0 = Time.realtimeSinceStartup;
            t1 = Time.realtimeSinceStartup;
            photonView.RPC("calculDecalageDepart", PhotonTargets.AllViaServer);
        }
    }

    [PunRPC] public void calculDecalageDepart() {

        if (PhotonNetwork.isMasterClient) {
            t1 = Time.realtimeSinceStartup;
            // The ping is a round trip in milliseconds, so dividing by 2000 gives half of it in
            // seconds; for example 120 ms gives 0.06 s.
            decalageDeparts[GameObject.FindWithTag("Player").GetComponent<PlayerExtras>().number - 1] = PhotonNetwork.GetPing() / 2000f;
            nbReponseJoueursStart++;
            Debug.Log("decalage depart master client : " + decalageDeparts[GameObject.FindWithTag("Player").GetComponent<PlayerExtras>().number - 1]);
        } else {
            Debug.Log("envoi reponse decalage depart : ");
            float dec = PhotonNetwork.GetPing() / 2000f;
            // Each non-master client reports its own player number and offset; only the master
            // stores them in reponseDecalageDepart.
            photonView.RPC("reponseDecalageDepart", PhotonTargets.AllViaServer, GameObject.FindWithTag("Player").GetComponent<PlayerExtras>().number, dec);
        }
    }

    [PunRPC]
    public void reponseDecalageDepart(int numero, float decalage) {
        if (PhotonNetwork.isMasterClient) {
            decalageDeparts[numero - 1] = decalage;
            nbReponseJoueursStart++;
            Debug.Log("response decalage depart : " + decalageDeparts[numero - 1]);
        }
    }

    [PunRPC]
    public void forceStartChrono(float dec0, float dec1, float dec2, float dec3, float dec4, float dec5) {
        decalageDeparts[0] = dec0;
        decalageDeparts[1] = dec1;
        decalageDeparts[2] = dec2;
        decalageDeparts[3] = dec3;
        decalageDeparts[4] = dec4;
        decalageDeparts[5] = dec5;
        // AI players are created on every client before that client's own offset and start flag
        // are set.
        GameObject.Find("Parametres").GetComponent<Niveau>().MultiplayerCreateAIPlayers();
        // A player number outside 1 to 6 matches no case and leaves decalageDepart unchanged.
        switch (GameObject.FindWithTag("Player").GetComponent<PlayerExtras>().number) {
            case 1:
                GameObject.Find("Parametres").GetComponent<Niveau>().decalageDepart = dec0;
                break;
            case 2:
                GameObject.Find("Parametres").GetComponent<Niveau>().decalageDepart = dec1;
                break;
            case 3:
                GameObject.Find("Parametres").GetComponent<Niveau>().decalageDepart = dec2;
                break;
            case 4:
                GameObject.Find("Parametres").GetComponent<Niveau>().decalageDepart = dec3;
                break;
            case 5:
                GameObject.Find("Parametres").GetComponent<Niveau>().decalageDepart = dec4;
                break;
            case 6:
                GameObject.Find("Parametres").GetComponent<Niveau>().decalageDepart = dec5;
                break;
        }
        // Set last, after the offset has been assigned.
        GameObject.Find("Parametres").GetComponent<Niveau>().force_depart = true;

    }

    private void CreatePlayer() {
        // The player's custom properties must hold int values under "spawn" and "character"; the
        // casts throw otherwise.
        var spawnIndex = (int)PhotonNetwork.player.CustomProperties["spawn"];
        playerNumber = (int)PhotonNetwork.player.CustomProperties["character"];
        Transform spawn = GameObject.Find("Parametres").GetComponent<Niveau>().waypoints[spawnIndex].targets[0];
        int indexPrefab = 0;
        if (Preferences.Instance.ridingMode) {
            // In riding mode the prefab index is shifted past the running characters; for example,
            // with nbCharacters 4, character 2 loads "Player6", while running mode loads
            // "Player2".
            indexPrefab = Preferences.Instance.nbCharacters;
        }
        PhotonNetwork.Instantiate("Player" + (indexPrefab + playerNumber), spawn.position, spawn.rotation, 0);
    }

    [PunRPC]
    public void StartCountdown(double startTimestamp) {
        Debug.Log("Countdown");
    }

    public override void OnPhotonPlayerDisconnected(PhotonPlayer disconnetedPlayer) {
        Debug.Log(disconnetedPlayer.NickName + " disconnected...");
        // Relies on _menu having been found in Start or FixedUpdate.
        _menu.afficherInGameInfo(disconnetedPlayer.NickName + " disconnected...");
    }
}
