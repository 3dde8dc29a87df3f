/*
 * Handles the player account flow against a remote users API: login with Basic credentials,
 * account creation, logout, and upload or download of the saved player state. Each network call is
 * a coroutine that reads the UI input fields and the shared Preferences singleton and PlayerPrefs
 * keys, then reports to MenuControl. A successful logIn stores the session token from the response
 * header and applies the returned JSON through majPlayerWithJSON. On the first login or creation,
 * updatePlayerAndroid copies the old local progress into the live values and pushes them with
 * savePlayerAndroid. Error handling relies on the request's network error flag and on a "message"
 * field in the server's JSON reply.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using SimpleJSON;

public class PlayerManager : MonoBehaviour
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
	public Toggle sendFITPerMailT;
	public Toggle autoLoginT;



	/// <summary>
	/// Request flags: each coroutine sets its own to true when it starts, and Start resets them all
	/// to false.
	/// </summary>
	protected bool wantToCheckUserExist = false;
	protected bool wantToCheckUserLogin = false;
	protected bool wantToCreateUser = false;

	/// <summary>
	/// These result flags stay true while no result is pending; a coroutine sets its flag to false
	/// once its reply has been handled.
	/// </summary>
	protected bool userCreateTraite = true;
	protected bool userExistTraite = true;
	protected bool userLoginTraite = true;
	protected bool userAlreadyExist = true;

	public Text userText;
	public Text shareMailText;


	/// <summary>
	/// Puts every flag back to its idle state, so a leftover result from an earlier scene is not
	/// logged.
	/// </summary>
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

	/// <summary>
	/// Logs once per finished createPlayer and then re-arms the flag. createPlayer clears
	/// userCreateTraite on its failure paths too, so the log also appears when creation was
	/// refused.
	/// </summary>
	void FixedUpdate()
	{
		if (wantToCreateUser)
		{
			if (!userCreateTraite)
			{
				Debug.Log("User created");
				userCreateTraite = true;
			}
		}
	}

	/// <summary>
	/// Shows the raw reply text in the info panel; userAlreadyExist is cleared only on a transport
	/// failure, so any reply the server sends leaves it true.
	/// </summary>
	public IEnumerator checkUserExist(string pseudo)
	{
		wantToCheckUserExist = true;
		userAlreadyExist = true;
		var www = UnityWebRequest.Get("http://players.example/api/users?pseudo=" + pseudo);
		www.SetRequestHeader("Content-Type", "application/json");
		yield return www.SendWebRequest();

		this.GetComponent<MenuControl>().afficheInfo(www.downloadHandler.text);
		if (www.isNetworkError)
		{
			userAlreadyExist = false;
		}
		userExistTraite = false;
	}

	/// <summary>
	/// Clears the stored auto-login pseudo and pass, so the next launch asks for a player selection
	/// instead of logging in again.
	/// </summary>
	public void wantToLogOut()
	{
		PlayerPrefs.SetInt("PlayerAutoLogin", 0);
		PlayerPrefs.SetString("PlayerDefaultPseudo", string.Empty);
		PlayerPrefs.SetString("PlayerDefaultPass", string.Empty);

		this.GetComponent<NavigationMenuPrincipal>().resetUserAccount();
		PlayerPrefs.SetInt("askForPlayerSelection", 1);

		StartCoroutine(majPlayerText("User : "));
		this.GetComponent<MenuControl>().setUserRedLed();
		this.GetComponent<NiveauGoogle>().majAffichage(GameObject.Find("Interface").GetComponent<MenuControl>().googleLoadingOn);
		this.GetComponent<NavigationMenuPrincipal>().invitationAuLoginUser();
	}

	public void wantToLogIn()
	{
		// Stops before any request when the device reports no connectivity at all.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			this.GetComponent<MenuControl>().afficheInfo("No web connexion!");
		}
		else
		{
			// logIn has already received the password string, so clearing the field right after
			// does not affect the request.
			StartCoroutine(logIn(pseudoLogInIF.text,passLogInIF.text));
			passLogInIF.text = string.Empty;
		}
	}

	public void savePlayerSettings()
	{
		StartCoroutine(savePlayerSettingsCoroutine());
	}

	/// <summary>
	/// Waits one second before building the body, then sends the settings as plaintext JSON
	/// encrypted and Base64-encoded inside a wrapper object.
	/// </summary>
	public IEnumerator savePlayerSettingsCoroutine()
	{
		yield return new WaitForSeconds(1.0f);

        JSONPlayerSettings monNode = new JSONPlayerSettings();

        monNode.id = Preferences.Instance.tordalorUserId;

        monNode.frog_unlocked = Preferences.Instance.frogUnlocked;
        monNode.pig_unlocked = Preferences.Instance.pigUnlocked;
        monNode.horse_unlocked = Preferences.Instance.horseUnlocked;
        monNode.bombs_number = Preferences.Instance.nbBombes;
        monNode.coins_number = Preferences.Instance.nbPieces;
        // The Strava token is stored per player slot, for example selectedPlayer 1 reads the key
        // "stravaToken1".
        monNode.strava_token = PlayerPrefs.GetString("stravaToken" + PlayerPrefs.GetInt("selectedPlayer", 0).ToString(), string.Empty);
        monNode.ai_speed = PlayerPrefs.GetInt("AILevel", 3);
        monNode.hr_strap_type = 0;
        // Boolean settings are stored as the ints 1 or 0; any other value counts as false here.
        monNode.hr_strap_active = (PlayerPrefs.GetInt("HRActive", 0) == 1);
        monNode.strava_upload_active = (PlayerPrefs.GetInt("stravaAuto", 0) == 1);
        monNode.send_f_i_t_per_mail = (PlayerPrefs.GetInt("mailAuto", 0) == 1);
        // FTP is stored as a float and truncated, so 212.7 is sent as 212; the default is 180 when
        // the key is missing.
        monNode.ftp = (int)PlayerPrefs.GetFloat("FTPValue", 180.0f);

        string postData = JsonUtility.ToJson(monNode);

        byte[] encodedPostData = easy.Crypto.encrypt(postData, Preferences.ENCRYPTION_KEY);
        JSONEncrypted monNodeEncrypted = new JSONEncrypted();
        monNodeEncrypted.encrypted_data = System.Convert.ToBase64String(encodedPostData);
        // length is the character count of the plaintext JSON before encryption, not the size of
        // the encrypted bytes.
        monNodeEncrypted.length = postData.Length;

        string post_data_encrypted = JsonUtility.ToJson(monNodeEncrypted);
        byte[] bytes_encrypted = System.Text.Encoding.UTF8.GetBytes(post_data_encrypted);

        var www = UnityWebRequest.Put("https://players.example/api/users", bytes_encrypted);
        www.method = "PUT";
        www.SetRequestHeader("Content-Type", "application/json");
        // The session token comes from the Authorization response header captured in logIn; before
        // a login it holds whatever Preferences last had.
        www.SetRequestHeader("Authorization", Preferences.Instance.tordalorUserToken);
        yield return www.SendWebRequest();

        // The reply is parsed before the error check; a JSON "message" field is treated as the
        // server's error or notice text.
        JSONNode monNodeJ = JSON.Parse(www.downloadHandler.text);

        if (www.isNetworkError)
        {
            this.GetComponent<MenuControl>().afficheInfo(www.error);
        }
        else
        {
            if (monNodeJ["message"] != null)
            {
                this.GetComponent<MenuControl>().afficheInfo((string)monNodeJ["message"]);
            }
            else
            {
                Debug.Log("Player data saved");
            }
        }
    }

	public void savePlayerAndroid()
	{
		StartCoroutine(savePlayerAndroidCoroutine());
	}

	/// <summary>
	/// Same upload as savePlayerSettingsCoroutine, with play time, total distance and fitness level
	/// added through the fuller JSONPlayerComplet body.
	/// </summary>
	public IEnumerator savePlayerAndroidCoroutine()
	{
		yield return new WaitForSeconds(1.0f);

		JSONPlayerComplet monNode = new JSONPlayerComplet();

		monNode.id = Preferences.Instance.tordalorUserId;

		monNode.frog_unlocked = Preferences.Instance.frogUnlocked;
		monNode.pig_unlocked = Preferences.Instance.pigUnlocked;
		monNode.horse_unlocked = Preferences.Instance.horseUnlocked;
		monNode.bombs_number = Preferences.Instance.nbBombes;
		monNode.coins_number = Preferences.Instance.nbPieces;
		monNode.strava_token = PlayerPrefs.GetString("stravaToken"+ PlayerPrefs.GetInt("selectedPlayer", 0).ToString(),string.Empty);
		monNode.ai_speed = PlayerPrefs.GetInt("AILevel", 3);
		monNode.hr_strap_type = 0;
		monNode.hr_strap_active = (PlayerPrefs.GetInt("HRActive",0) == 1);
		monNode.strava_upload_active = (PlayerPrefs.GetInt("stravaAuto",0) == 1);
		monNode.send_f_i_t_per_mail = (PlayerPrefs.GetInt("mailAuto",0) == 1);
		monNode.ftp = (int)PlayerPrefs.GetFloat("FTPValue",180);
		// Play time and distance are truncated to whole numbers here, while majPlayerWithJSON
		// reads distance back as a double.
		monNode.time_played = (int)Preferences.Instance.timePlayed;
		monNode.total_distance = (int)Preferences.Instance.dstParcourue;
		monNode.fitness_level = PlayerPrefs.GetInt("FitnessLevel", 3);

		string postData = JsonUtility.ToJson(monNode);

		byte[] encodedPostData = easy.Crypto.encrypt(postData, Preferences.ENCRYPTION_KEY);
		JSONEncrypted monNodeEncrypted = new JSONEncrypted();
		monNodeEncrypted.encrypted_data = System.Convert.ToBase64String(encodedPostData);
		monNodeEncrypted.length = postData.Length;

		string post_data_encrypted = JsonUtility.ToJson(monNodeEncrypted);
		byte[] bytes_encrypted = System.Text.Encoding.UTF8.GetBytes(post_data_encrypted);

		var www = UnityWebRequest.Put("https://players.example/api/users", bytes_encrypted);
		www.method = "PUT";
		www.SetRequestHeader("Content-Type", "application/json");
		www.SetRequestHeader("Authorization",Preferences.Instance.tordalorUserToken);
		yield return www.SendWebRequest();

		JSONNode monNodeJ = JSON.Parse(www.downloadHandler.text);

		if (www.isNetworkError)
		{
			this.GetComponent<MenuControl>().afficheInfo(www.error);
		}
		else
		{
			if (monNodeJ["message"] != null)
			{
				this.GetComponent<MenuControl>().afficheInfo((string)monNodeJ["message"]);
			}
			else
			{
				Debug.Log("Player data saved");
			}
		}
	}

	/// <summary>
	/// Applies only the fields present in the reply, so a partial reply leaves the other local
	/// values unchanged. Booleans go back into PlayerPrefs as 1 or 0 to match what the save
	/// coroutines read.
	/// </summary>
	public void majPlayerWithJSON(JSONNode monNode)
	{
        if(monNode["time_played"] != null)
        {
            Preferences.Instance.timePlayed = (int)monNode["time_played"];
        }
        if (monNode["total_distance"] != null)
        {
            Preferences.Instance.dstParcourue = (double)monNode["total_distance"];
        }
        if(monNode["horse_unlocked"] != null)
        {
            Preferences.Instance.horseUnlocked = (bool)monNode["horse_unlocked"];
        }
        if (monNode["pig_unlocked"] != null)
        {
            Preferences.Instance.pigUnlocked = (bool)monNode["pig_unlocked"];
        }
        if (monNode["frog_unlocked"] != null)
        {
            Preferences.Instance.frogUnlocked = (bool)monNode["frog_unlocked"];
        }
        if(monNode["bombs_number"] != null)
        {
            Preferences.Instance.nbBombes = (int)monNode["bombs_number"];
        }
        if (monNode["coins_number"] != null)
        {
            Preferences.Instance.nbPieces = (int)monNode["coins_number"];
        }
		// A fitness level of 0 or less is ignored, keeping the local value (default 3) instead of
		// storing an invalid one; ai_speed and ftp below follow the same rule.
		if(monNode["fitness_level"] != null && (int)monNode["fitness_level"] > 0)
		{
            PlayerPrefs.SetInt("FitnessLevel", (int)monNode["fitness_level"]);
        }
		if(monNode["strava_token"] != null)
		{
			// Written under the currently selected slot, which logIn has just set to 1.
			PlayerPrefs.SetString("stravaToken" + PlayerPrefs.GetInt("selectedPlayer", 0).ToString(), (string)monNode["strava_token"]);
		}
		if(monNode["ai_speed"] != null && (int)monNode["ai_speed"] > 0)
		{
			PlayerPrefs.SetInt("AILevel", (int)monNode["ai_speed"]);
		}
		if(monNode["hr_strap_type"] != null)
		{

		}
		if(monNode["hr_strap_active"] != null)
		{
			if((bool)monNode["hr_strap_active"])
			{
				PlayerPrefs.SetInt("HRActive",1);
			}
			else
			{
				PlayerPrefs.SetInt("HRActive",0);
			}
		}
		if(monNode["strava_upload_active"] != null)
		{
			if((bool)monNode["strava_upload_active"])
			{
				PlayerPrefs.SetInt("stravaAuto",1);
			}
			else
			{
				PlayerPrefs.SetInt("stravaAuto",0);
			}
		}
		if(monNode["send_f_i_t_per_mail"] != null)
		{
			if((bool)monNode["send_f_i_t_per_mail"])
			{
				PlayerPrefs.SetInt("mailAuto",1);
			}
			else
			{
				PlayerPrefs.SetInt("mailAuto",0);
			}
		}
		if(monNode["nb_gems"] != null)
		{

		}
		if(monNode["mail"] != null)
		{
			PlayerPrefs.SetString("mailAdress",(string)monNode["mail"]);
		}
		if(monNode["ftp"] != null && (int)monNode["ftp"] > 0)
		{
			PlayerPrefs.SetFloat("FTPValue",(float)monNode["ftp"]);
		}

		// Refreshes the level display, the rate-app prompt and the AI level selectors so they show
		// the values just applied.
		this.GetComponent<NiveauGoogle>().majAffichage(GameObject.Find("Interface").GetComponent<MenuControl>().googleLoadingOn);
		this.GetComponent<NiveauGoogle>().checkAffichageRateApp();
		this.GetComponent<MenuControl>().settingsPanel.GetComponent<SettingsScript>().majAILevelSelectors();
	}

	/// <summary>
	/// Records the auto-login choice and then always starts a login, even when PRO refuses
	/// auto-login.
	/// </summary>
	public void saveAutoLogin()
	{
		if (autoLoginT.isOn)
		{
			if (Preferences.Instance.proVersion)
			{
				this.GetComponent<MenuControl>().afficheInfo("User " + pseudoLogInIF.text + " connected\nUser auto Log In not allowed with PRO Version.", 2.0f);
			}
			else
			{
				PlayerPrefs.SetInt("PlayerAutoLogin", 1);
				Debug.Log("Set autologin player on");
				// Only the pseudo is kept here; logIn later stores the token in PlayerDefaultPass
				// when this pseudo matches the one that logged in.
				PlayerPrefs.SetString("PlayerDefaultPseudo", pseudoLogInIF.text);
				// le jeton de session remplace le mot de passe une fois connecté (logIn)
				PlayerPrefs.SetString("PlayerDefaultPass", string.Empty);
			}
		}
		else
		{
			PlayerPrefs.SetInt("PlayerAutoLogin", 0);
		}
		wantToLogIn();
	}

	/// <summary>
	/// Authenticates with Basic credentials on a GET for the pseudo. A reply without "message" is
	/// taken as success and must carry id and pseudo.
	/// </summary>
	public IEnumerator logIn(string pseudoPlayer, string passwordPlayer)
	{
		wantToCheckUserExist = true;
		userAlreadyExist = true;
		var www = UnityWebRequest.Get("https://players.example/api/users?pseudo=" + UnityWebRequest.EscapeURL(pseudoPlayer));
		www.SetRequestHeader("Authorization", Preferences.authentificationBasic(pseudoPlayer, passwordPlayer));
		www.SetRequestHeader("Content-Type", "application/json");
		yield return www.SendWebRequest();

		JSONNode monNode = JSON.Parse(www.downloadHandler.text);

		if (www.isNetworkError)
		{
			userAlreadyExist = false;
			this.GetComponent<MenuControl>().afficheInfo("Error during Log In");
			this.GetComponent<MenuControl>().afficheInfo(monNode["message"].Value);
		}
		else
		{
			if (monNode["message"] != null)
			{
				userAlreadyExist = false;
				this.GetComponent<MenuControl>().afficheInfo((string)monNode["message"]);
			}
			else
			{
				// The user id is needed later as the id field of both save bodies.
				Preferences.Instance.tordalorUserId = (int)monNode["id"];

                if (Preferences.Instance.proVersion)
                {
					this.GetComponent<MenuControl>().hideProLogInPanel();
					// Both branches use player slot 1, so the per-slot keys (for example the
					// Strava token) point to slot 1 after any login.
					PlayerPrefs.SetInt("selectedPlayer", 1);
					PlayerPrefs.SetString("Player1Name", (string)monNode["pseudo"]);
                }
                else
				{
					this.GetComponent<MenuControl>().hideProLogInPanel();
					PlayerPrefs.SetInt("selectedPlayer", 1);
					if (Preferences.Instance.windowsClientLoggedIn)
					{
						PlayerPrefs.SetString("Player1Name", (string)monNode["pseudo"]);
						// A Windows client also keeps a copy keyed by client id, for example
						// client id 7 writes "Player1Name7".
						PlayerPrefs.SetString("Player1Name" + Preferences.Instance.tordalorClientId.ToString(), (string)monNode["pseudo"]);
					}
					else
					{
						PlayerPrefs.SetString("Player1Name", (string)monNode["pseudo"]);
					}
				}
				this.GetComponent<MenuControl>().showUserInfoPanel();
				StartCoroutine(majPlayerText("User : " + (string)monNode["pseudo"]));
				Preferences.Instance.tordalorUserName = (string)monNode["pseudo"];
				Preferences.Instance.playerName = (string)monNode["pseudo"];
				Preferences.Instance.userLoggedIn = true;
				this.GetComponent<MenuControl>().setUserGreenLed();
				// The token must be captured before majPlayerWithJSON, because updatePlayerAndroid
				// may trigger a save that sends it.
				Preferences.Instance.tordalorUserToken = www.GetResponseHeader("Authorization");
				if (PlayerPrefs.GetInt("PlayerAutoLogin", 0) == 1 && PlayerPrefs.GetString("PlayerDefaultPseudo") == pseudoPlayer)
				{
					PlayerPrefs.SetString("PlayerDefaultPass", Preferences.Instance.tordalorUserToken);
				}
				this.GetComponent<MenuControl>().afficheInfo("User " + (string)monNode["pseudo"] + " connected",2.0f);
				majPlayerWithJSON(monNode);
                // First login for a player whose old local progress was not migrated yet: migrate
                // it and upload it.
                if (Preferences.Instance.playerUpdatedAndroid == false)
                {
                    Debug.Log("Login done Android not updated");
                    updatePlayerAndroid();
                }
            }
		}
	}

	/// <summary>
	/// Waits half a second before writing, so the label is set after the menu changes that start
	/// with it.
	/// </summary>
	public IEnumerator majPlayerText(string txt)
	{
		yield return new WaitForSeconds(0.5f);
		userText.text = txt;
	}

	/// <summary>
	/// Sends the same authenticated request as logIn but only shows the raw reply text; no state is
	/// updated.
	/// </summary>
	public IEnumerator checkUserAccount(string pseudo, string pass)
	{
		wantToCheckUserLogin = true;
		var www = UnityWebRequest.Get("https://players.example/api/users?pseudo=" + UnityWebRequest.EscapeURL(pseudo));
		www.SetRequestHeader("Authorization", Preferences.authentificationBasic(pseudo, pass));
		www.SetRequestHeader("Content-Type", "application/json");
		yield return www.SendWebRequest();

		this.GetComponent<MenuControl>().afficheInfo(www.downloadHandler.text);
	}

	public void wantToCreatePlayer()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			this.GetComponent<MenuControl>().afficheInfo("No web connexion!");
		}
		else
		{
			// The share-consent panel appears only for PRO with a non-empty client company and a
			// non-empty mail; its answers lead to the two methods below.
			if (Preferences.Instance.tordalorClientCompany != null && Preferences.Instance.tordalorClientCompany != string.Empty && Preferences.Instance.proVersion && this.mailCreationIF.text != string.Empty)
			{
				shareMailText.text = "Do you agree to share your Fistname, Name and Mail Address with "+ Preferences.Instance.tordalorClientCompany + " ?";
				this.GetComponent<MenuControl>().showShareMailPanel();
			}
			else
			{
				StartCoroutine(createPlayer(false));
			}
		}
	}

	public void wantToCreatePlayerAfterProAnswerShare()
	{
		StartCoroutine(createPlayer(true));
		this.GetComponent<MenuControl>().hideShareMailPanel();
	}

	public void wantToCreatePlayerAfterProAnswerNoShare()
	{
		StartCoroutine(createPlayer(false));
		this.GetComponent<MenuControl>().hideShareMailPanel();
	}

	/// <summary>
	/// Refuses to create without a Google login, and refuses a fifth or later creation on the
	/// non-PRO version. The counter is raised by updatePlayerAndroid.
	/// </summary>
	public IEnumerator createPlayer(bool agreeToShare)
    {
		if (!Preferences.Instance.googleConnected && !Social.localUser.authenticated)
		{
			this.GetComponent<MenuControl>().afficheInfo("You need to be connected with your Google account to create a new player");
			yield break;
		}
		// The limit compares with 4, so a count of 4 blocks the request and a count of 3 still
		// passes.
		if(Preferences.Instance.nbUserCreatedAndroid >= 4 && !Preferences.Instance.proVersion)
        {
			this.GetComponent<MenuControl>().afficheInfo("Max player creation number reached, please subscribe PRO version to create more players");
			yield break;
        }

		wantToCreateUser = true;
		userCreateTraite = true;

		JSONPlayerComplet monNode = new JSONPlayerComplet();

		monNode.pseudo = pseudoCreationIF.text;
		monNode.mail = mailCreationIF.text;
		monNode.firstname = firstNameCreationIF.text;
		monNode.name = nameCreationIF.text;

		monNode.pass = passCreationIF.text;
		monNode.name_agree = nameAgreeCreationT.isOn;
		monNode.news_letter_agree = newsletterAgreeCreationT.isOn;

		monNode.sellerid = 53;

		monNode.send_f_i_t_per_mail = sendFITPerMailT.isOn;
		monNode.agree_to_share_mail_with_client = agreeToShare;

		// Unlike the save coroutines, this body is sent as plain JSON without the encryption
		// wrapper.
		string postData = JsonUtility.ToJson(monNode);
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(postData);

		var www = UnityWebRequest.Put("https://players.example/api/users", bytes);
		// UnityWebRequest.Put builds the upload handler for the bytes; the method is then switched
		// so the server receives a POST.
		www.method = "POST";
		www.SetRequestHeader ("Content-Type", "application/json");
		yield return www.SendWebRequest();

		JSONNode monNodeJ = JSON.Parse(www.downloadHandler.text);

		if (www.isNetworkError)
		{
			this.GetComponent<MenuControl>().afficheInfo(www.error);
			passCreationIF.text = string.Empty;
		}
		else
		{

			if (monNodeJ["message"] != null)
			{
				this.GetComponent<MenuControl>().afficheInfo((string)monNodeJ["message"]);
				passCreationIF.text = string.Empty;
			}
			else
			{
				this.GetComponent<MenuControl>().afficheInfo("User " + (string)monNodeJ["pseudo"] + " successfully created");
				pseudoLogInIF.text = (string)monNodeJ["pseudo"];
				// The login field is filled before the creation field is cleared below, so the
				// following logIn gets the password just chosen.
				passLogInIF.text = passCreationIF.text;
				this.GetComponent<MenuControl>().hidePlayerCreatePanel();
				// A player not yet migrated logs in, and logIn runs the migration; otherwise the
				// counter and cloud save run directly.
				if(!Preferences.Instance.playerUpdatedAndroid)
                {
					StartCoroutine(logIn(pseudoLogInIF.text, passLogInIF.text));
					Debug.Log("Want to Login player Android not updated");
				}
                else
                {
					updatePlayerAndroid();
				}
				passCreationIF.text = string.Empty;
			}
		}
		// Set on every path after the request, which lets FixedUpdate log one line.
		userCreateTraite = false;
	}

	/// <summary>
	/// One-time migration: the flag is set first, so later calls skip the copy. Every call still
	/// raises the creation counter and saves to the cloud.
	/// </summary>
	public void updatePlayerAndroid()
    {
		if (!Preferences.Instance.playerUpdatedAndroid)
		{
			Preferences.Instance.playerUpdatedAndroid = true;
			Preferences.Instance.nbPieces = Preferences.Instance.nbPiecesOld;
			Preferences.Instance.nbBombes = Preferences.Instance.nbBombesOld;
			Preferences.Instance.dstParcourue = Preferences.Instance.dstParcourueOld;
			Debug.Log("Dst parcourue : " + Preferences.Instance.dstParcourue.ToString());
			// timePlayedOld is raised before the copy and again after it, so 10 becomes 11 in
			// timePlayed and 12 in timePlayedOld.
			Preferences.Instance.timePlayedOld += 1;
			Preferences.Instance.timePlayed = Preferences.Instance.timePlayedOld;
			Debug.Log("Time played : " + Preferences.Instance.timePlayed.ToString());
			Preferences.Instance.horseUnlocked = Preferences.Instance.horseUnlockedOld;
			Preferences.Instance.frogUnlocked = Preferences.Instance.frogUnlockedOld;
			Preferences.Instance.pigUnlocked = Preferences.Instance.pigUnlockedOld;
			savePlayerAndroid();
			this.GetComponent<NiveauGoogle>().majAffichage(false);
		}
		Preferences.Instance.nbUserCreatedAndroid++;
		Preferences.Instance.timePlayedOld += 1;
		this.GetComponent<NiveauGoogle>().SaveToCloud();
	}

	public IEnumerator createUserInDatabase()
	{
		yield return new WaitForSeconds(1.0f);

	}

}
