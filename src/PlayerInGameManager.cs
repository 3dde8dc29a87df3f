/*
 * Main-menu account handling, run as coroutines over UnityWebRequest against a users REST
 * endpoint. logIn sends basic-auth credentials and keeps the returned id, pseudo and Authorization
 * header token in Preferences. It then copies the returned profile into Preferences and
 * PlayerPrefs through majPlayerWithJSON. createPlayer posts a JSONPlayerComplet and, on success,
 * fills the log-in fields and chains into wantToLogIn. savePlayerSettingsCoroutine encrypts a
 * JSONPlayerSettings and PUTs it with the stored token, while messages go to MainMenuControl on
 * the same GameObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using SimpleJSON;
using System.Text;

public class PlayerInGameManager : MonoBehaviour
{
    public InputField pseudoCreationIF;
    public InputField nameCreationIF;
    public InputField firstNameCreationIF;
    public InputField mailCreationIF;
    public InputField passCreationIF;
    public InputField pseudoLogInIF;
    public InputField passLogInIF;
    public Toggle newsletterAgreeCreationT;
    public Toggle nameAgreeCreationT;
  
    protected bool wantToCheckUserExist;
    protected bool wantToCheckUserLogin;
    protected bool wantToCreateUser;



    /// <summary>
    /// createPlayer lowers userCreateTraite when it finishes; FixedUpdate then logs once and raises
    /// it again.
    /// </summary>
    protected bool userCreateTraite;
    protected bool userExistTraite;
    protected bool userLoginTraite;

    protected bool userAlreadyExist = true;

    // Use this for initialization
    void Start()
    {
        wantToCreateUser = false;
        wantToCheckUserExist = false;
        wantToCheckUserLogin = false;
        userLoginTraite = true;
        userCreateTraite = true;
        userExistTraite = true;
        userAlreadyExist = true;
    }

    void FixedUpdate()
    {
        if (wantToCreateUser && !userCreateTraite)
        {
            Debug.Log("User created");
            userCreateTraite = true;
        }
    }

    /// <summary>
    /// Looks up a pseudo without credentials and shows the raw reply body. userAlreadyExist is
    /// reset to true first, and only a network error makes it false.
    /// </summary>
    public IEnumerator checkUserExist(string pseudo)
    {
        wantToCheckUserExist = true;
        userAlreadyExist = true;

        UnityWebRequest www = UnityWebRequest.Get("http://tordalor.fr/api/users?pseudo=" + pseudo);
        www.SetRequestHeader("Content-Type", "application/json");
        yield return www.SendWebRequest();
        GetComponent<MainMenuControl>().afficherInGameInfo(www.downloadHandler.text);
        if (www.isNetworkError)
        {
            userAlreadyExist = false;
        }
        userExistTraite = false;


    }


    public void wantToLogOut() {
        // Only sets the askForPlayerSelection preference; the session fields in Preferences are
        // not touched here.
        PlayerPrefs.SetInt("askForPlayerSelection", 1);
    }
    public void wantToLogIn()
    {
       
        // When the device reports no network, a message is shown and no request is sent.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            GetComponent<MainMenuControl>().afficherInGameInfo("No web connexion!");
           
        }
        else
        {
            StartCoroutine(logIn());
        }
    }

    public void savePlayerSettings() {
        StartCoroutine(savePlayerSettingsCoroutine());
    }

    public IEnumerator savePlayerSettingsCoroutine() {
        // Waits one second, then reads the current values from Preferences and PlayerPrefs.
        yield return new WaitForSeconds(1);

        JSONPlayerSettings monNode = new JSONPlayerSettings();

        monNode.id = Preferences.Instance.tordalorUserId;
        monNode.frog_unlocked = Preferences.Instance.frogUnlocked;
        monNode.pig_unlocked = Preferences.Instance.pigUnlocked;
        monNode.horse_unlocked = Preferences.Instance.horseUnlocked;
        monNode.bombs_number = Preferences.Instance.nbBombes;
        monNode.coins_number = Preferences.Instance.nbPieces;
        // The key is suffixed with selectedPlayer, default 0; after logIn sets it to 1 the key is
        // stravaToken1.
        monNode.strava_token = PlayerPrefs.GetString("stravaToken" + PlayerPrefs.GetInt("selectedPlayer", 0), string.Empty);
        monNode.ai_speed = PlayerPrefs.GetInt("AILevel", 3);
        monNode.hr_strap_type = 0;
        monNode.hr_strap_active = PlayerPrefs.GetInt("HRActive", 0) == 1;
        monNode.strava_upload_active = PlayerPrefs.GetInt("stravaAuto", 0) == 1;
        monNode.send_f_i_t_per_mail = PlayerPrefs.GetInt("mailAuto", 0) == 1;
        // FTPValue is a float preference, default 180, that is truncated when sent, so 212.7
        // becomes 212.
        monNode.ftp = (int)PlayerPrefs.GetFloat("FTPValue", 180f);

        string postData = JsonUtility.ToJson(monNode);
        // The plain JSON goes through easy.Crypto.encrypt and is base64 encoded. It is wrapped in
        // JSONEncrypted together with the plain text's character length, and that wrapper's JSON
        // becomes the body.
        byte[] encodedPostData = easy.Crypto.encrypt(postData, Preferences.ENCRYPTION_KEY);
        JSONEncrypted monNodeEncrypted = new JSONEncrypted();
        monNodeEncrypted.encrypted_data = System.Convert.ToBase64String(encodedPostData);
        monNodeEncrypted.length = postData.Length;
        string post_data_encrypted = JsonUtility.ToJson(monNodeEncrypted);

        byte[] bytes_encrypted = Encoding.UTF8.GetBytes(post_data_encrypted);


        UnityWebRequest www = UnityWebRequest.Put("https://tordalor.fr/api/users", bytes_encrypted);
        www.method = "PUT";
        www.SetRequestHeader("Content-Type", "application/json");
        // The token is the Authorization response header that logIn stored.
        www.SetRequestHeader("Authorization", Preferences.Instance.tordalorUserToken);
        yield return www.SendWebRequest();



        // HTTP error replies are not network errors, so server rejections are recognized only by a
        // message key in the body. Any reply carrying that key is shown to the user.
        JSONNode monNodeJ = JSON.Parse(www.downloadHandler.text);
        if (www.isNetworkError)
        {
            GetComponent<MainMenuControl>().afficherInGameInfo(www.error);
        }
        else if (monNodeJ["message"] != null)
        {
            GetComponent<MainMenuControl>().afficherInGameInfo(monNodeJ["message"]);
        }
        else
        {
            Debug.Log("Player data saved");
        }

    

    }

    /// <summary>
    /// Copies a server profile into local state, with keys handled in three ways. Missing keys
    /// reset to 0, empty or off for time_played, total_distance, coins_number, strava_token,
    /// strava_upload_active and send_f_i_t_per_mail. The unlock flags, bombs_number,
    /// hr_strap_active and mail stay as they were when missing. fitness_level, ai_speed and ftp
    /// apply only when positive.
    /// </summary>
    public void majPlayerWithJSON(JSONNode monNode) {

        if (monNode["time_played"] != null)
        {
            Preferences.Instance.timePlayed = monNode["time_played"].AsInt;
        }
        else
        {
            Preferences.Instance.timePlayed = 0;
        }

        if (monNode["total_distance"] != null)
        {
            Preferences.Instance.dstParcourue = monNode["total_distance"].AsDouble;
        }
        else
        {
            Preferences.Instance.dstParcourue = 0;
        }

        if (monNode["horse_unlocked"] != null)
        {
            Preferences.Instance.horseUnlocked = monNode["horse_unlocked"].AsBool;
        }
        if (monNode["pig_unlocked"] != null)
        {
            Preferences.Instance.pigUnlocked = monNode["pig_unlocked"].AsBool;
        }
        if (monNode["frog_unlocked"] != null)
        {
            Preferences.Instance.frogUnlocked = monNode["frog_unlocked"].AsBool;
        }

        if (monNode["bombs_number"] != null)
        {
            Preferences.Instance.nbBombes = monNode["bombs_number"].AsInt;
        }
        if (monNode["coins_number"] != null)
        {
            Preferences.Instance.nbPieces = monNode["coins_number"].AsInt;
        }
        else
        {
            Preferences.Instance.nbPieces = 0;
        }

        if (monNode["fitness_level"] != null && monNode["fitness_level"].AsInt > 0)
        {
            PlayerPrefs.SetInt("FitnessLevel", monNode["fitness_level"].AsInt);
        }
       
        if (monNode["strava_token"] != null)
        {
            // Written under the same selectedPlayer-suffixed key that savePlayerSettingsCoroutine
            // reads back.
            PlayerPrefs.SetString("stravaToken" + PlayerPrefs.GetInt("selectedPlayer", 0), monNode["strava_token"]);
        }
        else
        {
            PlayerPrefs.SetString("stravaToken" + PlayerPrefs.GetInt("selectedPlayer", 0), string.Empty);
        }


        if (monNode["ai_speed"] != null && monNode["ai_speed"].AsInt > 0)
        {
            PlayerPrefs.SetInt("AILevel", monNode["ai_speed"].AsInt);
        }
        if (monNode["hr_strap_type"] != null)
        {
        }
        if (monNode["hr_strap_active"] != null)
        {
            if (monNode["hr_strap_active"].AsBool)
            {
                PlayerPrefs.SetInt("HRActive", 1);
            }
            else
            {
                PlayerPrefs.SetInt("HRActive", 0);
            }
        }
        if (monNode["strava_upload_active"] != null)
        {
            if (monNode["strava_upload_active"].AsBool)
            {
                PlayerPrefs.SetInt("stravaAuto", 1);
                // Each flag is also pushed to the StravaMailService on the object tagged Player,
                // when one exists, so that component matches the preference.
                if (GameObject.FindGameObjectWithTag("Player") != null)
                    GameObject.FindGameObjectWithTag("Player").GetComponent<StravaMailService>().strava = true;
            }
            else
            {
                PlayerPrefs.SetInt("stravaAuto", 0);
                if (GameObject.FindGameObjectWithTag("Player") != null)
                    GameObject.FindGameObjectWithTag("Player").GetComponent<StravaMailService>().strava = false;

            }
        }
        else {
            PlayerPrefs.SetInt("stravaAuto", 0);
            if(GameObject.FindGameObjectWithTag("Player")!= null)
                GameObject.FindGameObjectWithTag("Player").GetComponent<StravaMailService>().strava = false;
        }
        if (monNode["send_f_i_t_per_mail"] != null)
        {
            if (monNode["send_f_i_t_per_mail"].AsBool)
            {
                PlayerPrefs.SetInt("mailAuto", 1);
                if (GameObject.FindGameObjectWithTag("Player") != null)
                    GameObject.FindGameObjectWithTag("Player").GetComponent<StravaMailService>().mail = true;
            }
            else
            {
                PlayerPrefs.SetInt("mailAuto", 0);
                if (GameObject.FindGameObjectWithTag("Player") != null)
                    GameObject.FindGameObjectWithTag("Player").GetComponent<StravaMailService>().mail = false;

            }
        }
        else {
            PlayerPrefs.SetInt("mailAuto", 0);
            if (GameObject.FindGameObjectWithTag("Player") != null)
                GameObject.FindGameObjectWithTag("Player").GetComponent<StravaMailService>().mail = false;
        }

        if (monNode["nb_gems"] != null)
        {
        }
        if (monNode["mail"] != null)
        {
            PlayerPrefs.SetString("mailAdress", monNode["mail"]);
        }
        if (monNode["ftp"] != null && monNode["ftp"].AsInt > 0)
        {
            // The node is stored through its implicit float conversion, matching the GetFloat read
            // of FTPValue.
            PlayerPrefs.SetFloat("FTPValue", monNode["ftp"]);
        }
    }
    /// <summary>
    /// Sends the URL-escaped pseudo with basic-auth credentials and clears the password field as
    /// soon as the header is built, before any reply. A network error or a message key counts as
    /// failure.
    /// </summary>
    public IEnumerator logIn()
    {

        wantToCheckUserExist = true;
        userAlreadyExist = true;

        UnityWebRequest www = UnityWebRequest.Get("https://tordalor.fr/api/users?pseudo=" + UnityWebRequest.EscapeURL(pseudoLogInIF.text));
        www.SetRequestHeader("Authorization", Preferences.authentificationBasic(pseudoLogInIF.text, passLogInIF.text));
        passLogInIF.text = string.Empty;
        www.SetRequestHeader("Content-Type", "application/json");
        yield return www.SendWebRequest();

        JSONNode monNode = JSON.Parse(www.downloadHandler.text);
        if (www.isNetworkError)
        {
            userAlreadyExist = false;
            GetComponent<MainMenuControl>().afficherInGameInfo("Error during Log In");
            GetComponent<MainMenuControl>().afficherInGameInfo(monNode["message"].Value);
        }
        else if (monNode["message"] != null)
        {
            userAlreadyExist = false;
            GetComponent<MainMenuControl>().afficherInGameInfo(monNode["message"]);
        }
        else {

            // On success the account becomes local player slot 1, and the reply's Authorization
            // header becomes the token for later PUTs.
            Preferences.Instance.tordalorUserId = monNode["id"].AsInt;
            PlayerPrefs.SetInt("selectedPlayer", 1);
            PlayerPrefs.SetString("Player1Name", monNode["pseudo"]);
            Preferences.Instance.tordalorUserName = monNode["pseudo"];
            Preferences.Instance.playerName = monNode["pseudo"];
            Preferences.Instance.userLoggedIn = true;
            Preferences.Instance.tordalorUserToken = www.GetResponseHeader("Authorization");
            GetComponent<MainMenuControl>().afficherInGameInfo("User " + monNode["pseudo"] + " connected", 2f);
            // Runs after selectedPlayer is set to 1, so the token key written by majPlayerWithJSON
            // ends in 1.
            majPlayerWithJSON(monNode);

            GetComponent<MainMenuControl>().hideChangeUserPanel();
            GetComponent<MainMenuControl>().hideCreateUserPanel();
            GetComponent<MainMenuControl>().hideLogInUserPanel();

            GetComponent<MainMenuControl>().forceReplayLocalGame();

            passCreationIF.text = string.Empty;
            passLogInIF.text = string.Empty;

            // Renames the in-scene racer, when there is one, to the logged-in pseudo.
            if(GameObject.FindGameObjectWithTag("Player") != null)
                GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerExtras>().nom = monNode["pseudo"];

        }

    }

    /// <summary>
    /// Sends the given credentials and shows the raw reply body; besides raising
    /// wantToCheckUserLogin, it records no result.
    /// </summary>
    public IEnumerator checkUserAccount(string pseudo, string pass)
    {
        wantToCheckUserLogin = true;

        UnityWebRequest www = UnityWebRequest.Get("https://tordalor.fr/api/users?pseudo=" + UnityWebRequest.EscapeURL(pseudo));
        www.SetRequestHeader("Authorization", Preferences.authentificationBasic(pseudo, pass));
        www.SetRequestHeader("Content-Type", "application/json");
        yield return www.SendWebRequest();
        GetComponent<MainMenuControl>().afficherInGameInfo(www.downloadHandler.text);
  

    }

    public void wantToCreatePlayer()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            GetComponent<MainMenuControl>().afficherInGameInfo("No web connexion!");
            
        }
        else
        {
            // Always passes false, so accounts created from this button have
            // agree_to_share_mail_with_client false.
            StartCoroutine(createPlayer(false));
        }

    }

    public IEnumerator createPlayer(bool agreeToShare)
    {
        wantToCreateUser = true;
        // userCreateTraite is true during the request and set false at the end whatever the
        // outcome, so FixedUpdate logs once per attempt.
        userCreateTraite = true;

        var monNode = new JSONPlayerComplet();
        monNode.pseudo = pseudoCreationIF.text;
        monNode.mail = mailCreationIF.text;
        monNode.firstname = firstNameCreationIF.text;
        monNode.name = nameCreationIF.text;
        monNode.pass = passCreationIF.text;
        monNode.name_agree = nameAgreeCreationT.isOn;
        monNode.news_letter_agree = newsletterAgreeCreationT.isOn;
        monNode.sellerid = Preferences.Instance.tordalorClientId;
        monNode.send_f_i_t_per_mail = false;

        monNode.agree_to_share_mail_with_client = agreeToShare;
        


        string post_data = JsonUtility.ToJson(monNode);
        byte[] bytes = Encoding.UTF8.GetBytes(post_data);


        // Built with Put to carry a raw byte body, then switched to POST; no Authorization header
        // is sent.
        UnityWebRequest www = UnityWebRequest.Put("https://tordalor.fr/api/users", bytes);
        www.method = "POST";
        www.SetRequestHeader("Content-Type", "application/json");
        yield return www.SendWebRequest();

        

        JSONNode monNodeJ = JSON.Parse(www.downloadHandler.text);
        if (www.isNetworkError)
        {
            GetComponent<MainMenuControl>().afficherInGameInfo(www.error);
            passCreationIF.text = string.Empty;
        }
        else if (monNodeJ["message"] != null)
        {
            GetComponent<MainMenuControl>().afficherInGameInfo(monNodeJ["message"]);
            passCreationIF.text = string.Empty;
        }
        else
        {
            GetComponent<MainMenuControl>().afficherInGameInfo("User " + monNodeJ["pseudo"] + " successfully created");
            pseudoLogInIF.text = monNodeJ["pseudo"];
            // The typed password moves to the log-in field before the creation field is cleared,
            // so wantToLogIn can sign in at once. logIn clears it again when building its request.
            passLogInIF.text = passCreationIF.text;
            passCreationIF.text = string.Empty;
            GetComponent<MainMenuControl>().hideCreateUserPanel();
            wantToLogIn();
            
        }

     
        userCreateTraite = false;

    }

    public IEnumerator createUserInDatabase()
    {
           
        // Only waits one second; no request is made.
        yield return new WaitForSeconds(1);
    }


}
