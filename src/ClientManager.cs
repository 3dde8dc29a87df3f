/*
 * Runs the client account from the main menu: an automatic login at start, a login button that
 * doubles as logout, and account creation, all through web requests to the client service. Start
 * uses the PlayerPrefs that a successful logIn writes (WindowsAutoLogin, WindowsMail,
 * WindowsPass). It also checks Preferences.windowsClientLoggedIn so a session is not logged in
 * twice. The public wantTo methods check reachability and then start the logIn or createClient
 * coroutines. logIn fills the Preferences singleton through majPreferencesWithJson, turns the
 * status led green and hands control to the PRO lock panel or the main navigation. wantToLogout
 * undoes the session state in Preferences and turns the led red.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using SimpleJSON;
using System;



///// Classe ClientManager
///// gère les mise a jour au niveau des données du client (Login/LogOut etc) 
///// 	et des statistiques. Communication avec la DB du site a l'aide de requêtes web
///// 	JSON donc a travers internet
/////
public class ClientManager : MonoBehaviour 
{
	public InputField nameCreationIF;
	public InputField firstNameCreationIF;
	public InputField mailCreationIF;
	public InputField passCreationIF;

	public InputField mailLogInIF;
	public InputField passLogInIF;

	public Toggle newsletterAgreeCreationT;
	public Toggle autoLoginT;

	protected bool wantToCheckClientExist = false; // pas utilisé
	protected bool wantToCheckClientLogin = false; // pas utilisé
	protected bool wantToCreateClient = false;

	/// <summary>
	/// createClient clears clientCreateTraite when its request ends; FixedUpdate then logs once and
	/// sets it back to true.
	/// </summary>
	protected bool clientCreateTraite = true;
	protected bool clientExistTraite = true; // pas utilisé
	protected bool clientLoginTraite = true; // pas utilisé
	protected bool clientAlreadyExist = true; // pas utilisé

	public Text connectionText; // Utilisé pour afficher a l'utilisateur de l'application un message de connection

	/// <summary>
	/// Resets the flags, then starts the automatic login when the saved choice is on and no client
	/// is logged in yet.
	/// </summary>
	void Start () 
	{		
		wantToCreateClient = false;
		wantToCheckClientExist = false;
		wantToCheckClientLogin = false;

		clientLoginTraite = true;
		clientCreateTraite = true;
		clientExistTraite = true;
		clientAlreadyExist = true;

		// connexion automatique du client enregistré (WindowsAutoLogin), une fois par session
		if (PlayerPrefs.GetInt("WindowsAutoLogin", 0) == 1 && !Preferences.Instance.windowsClientLoggedIn)
		{
			// WindowsPass holds the Authorization header returned by the last login, so it is
			// passed where a password is expected and logIn builds its header from it.
			wantToLogIn(PlayerPrefs.GetString("WindowsMail", ""), PlayerPrefs.GetString("WindowsPass", ""));
		}
	}

	void FixedUpdate()
	{
		if (wantToCreateClient &&  !clientCreateTraite)
		{
			Debug.Log("User created");
			clientCreateTraite = true;
		}
	}
	
	/// <summary>
	/// Only session state and form fields are cleared; the saved WindowsAutoLogin, WindowsMail and
	/// WindowsPass remain, so a later Start can log in again automatically.
	/// </summary>
	public void wantToLogout()
	{
		Preferences.Instance.windowsClientLoggedIn = false;
		Preferences.Instance.tordalorClientToken = "";
		Preferences.Instance.tordalorClientName = "";
		mailLogInIF.text = "";
		mailCreationIF.text = "";
		passCreationIF.text = "";
		passLogInIF.text = "";		
		GetComponent<MenuControl>().setClientRedLed();
		Preferences.Instance.tordalorClientCompany = "";
	}
	
	public void wantToLogIn()
	{
		// The same button logs out when a client is already logged in, without sending any
		// request.
		if (Preferences.Instance.windowsClientLoggedIn == true)
		{
			wantToLogout();
			return;
		}
		if (Application.internetReachability == NetworkReachability.NotReachable ) 
		{
			GetComponent<MenuControl>().afficheInfo("No web connexion!");
			return;
		}   
		StartCoroutine(logIn(mailLogInIF.text, passLogInIF.text, autoLoginT.isOn));
	}
	
	public void wantToLogIn(string mailt, string passt)
	// utilisé lorsqu'un user est déjà enregistré et connection initialement desactivé et qui a passé ce stade
	// l'appli lance ClientManager() => méthode chargée de gerer ce ddispositif
	{
		if (Application.internetReachability == NetworkReachability.NotReachable ) 
		{
			GetComponent<MenuControl>().afficheInfo("No web connexion!");
			return;
		}     
		
		// autolog comes from the saved preference, so logIn writes the same value back.
		StartCoroutine(logIn(mailt, passt, PlayerPrefs.GetInt("WindowsAutoLogin", 0) == 1));
	}
	
	
	public void majPreferencesWithJson (JSONNode monNode)
	// met a jour les preferences de l'utilisateur vis(à vis de sa serie de forfaits achetés)
	// les Preferences sont utilisées plusieurs fois dans la suite pour permettre l'utilisation de l'appli
	{
		Preferences.Instance.tordalorClientId = (int)monNode["id"];
		Preferences.Instance.bullUnlocked = (bool)monNode["jason"];
		Preferences.Instance.licencePurchased = (bool)monNode["full_licence"];
		// Replaced by the subscription check below, so the validity value alone decides
		// proVersion.
		Preferences.Instance.proVersion = (bool)monNode["pro_version"];
		
		// On check la durée d'abonnement multiplayer
		long multiValidity = (int)monNode["multiplayer_validity_pass"];
		// Now is converted to seconds (a fixed tick offset, then 10,000,000 ticks per second) and
		// subtracted from the server value; the difference is divided by 86,400 into whole days.
		// For example, 172,800 seconds ahead gives 2 days, while 86,399 seconds ahead truncates to
		// 0 and counts as expired.
		multiValidity = (multiValidity - ((System.DateTime.Now.Ticks-(621355968000000000L))/10000000))/ 86400;
		if (multiValidity > 0)
		{		
			Debug.Log("Multiplayer licence ok "+multiValidity);
			Preferences.Instance.abonnementMultiplayerEnCours = true;
		}
		else
		{
			Debug.Log("Multiplayer licence not ok "+multiValidity);
			Preferences.Instance.abonnementMultiplayerEnCours = false;
		}
		// On check la durée d'abonnement pro version
		long proValidity = (int)monNode["p_r_o_version_subscription_validity"];
		proValidity = (proValidity - ((System.DateTime.Now.Ticks-(621355968000000000L))/10000000))/ 86400;
		if (proValidity > 0)
		{		
			Debug.Log("PRO licence ok "+proValidity);
			Preferences.Instance.proVersion= true;
			// An active PRO subscription also sets bullUnlocked; an expired one leaves it as
			// 'jason' set it.
			Preferences.Instance.bullUnlocked= true;
		}
		else
		{
			Debug.Log("PRO licence not ok "+proValidity);
			Preferences.Instance.proVersion= false;
		}
	}

	
	public IEnumerator logIn(string mailt, string passt, bool autolog)
	// Cette methode gere l'authentification et le dialogue avec la DB de tordalor dans l'optique de recuperer les preferences pour
	//		avoir acces aux différents niveaux (payant ou gratuit) puis les sauvegarder 
	//		et permettre a l'utilisateur de sauvegarder ses séances
	{
		this.wantToCheckClientExist = true;
		this.clientAlreadyExist= true;
		
		UnityWebRequest www =  UnityWebRequest.Get("https://clientservice.example/api/clients?mail=" + UnityWebRequest.EscapeURL(mailt));	
		www.SetRequestHeader("Authorization", Preferences.authentificationBasic(mailt, passt));
		
		// Cleared once the header holds the credentials, so the field is empty whatever the reply.
		passLogInIF.text = "";

		www.SetRequestHeader("Content-Type","application/json");     
	
		yield return www.SendWebRequest();
		// Traitement de la réponse
		
		JSONNode monNode = JSON.Parse(www.downloadHandler.text);// le JSON
		// Only transport failures land here; a refusal from the server comes back as a normal
		// reply carrying a 'message' key.
		if (www.isNetworkError) 
		{	
			this.clientAlreadyExist= false;	
			GetComponent<MenuControl>().afficheInfo("Error during Log In");
			if ((string)monNode["message"] != null)
			{
				GetComponent<MenuControl>().afficheInfo(monNode["message"].Value);
			}
			
		}
		else 
		{
			if ((string)monNode["message"] != null)
			{
				this.clientAlreadyExist= false;	
				GetComponent<MenuControl>().afficheInfo((string)monNode["message"]);
			}
			else
			{
				
				// On récupère le formulaire correspondant le json.
				majPreferencesWithJson(monNode);
				
				PlayerPrefs.SetString("WindowsMail", mailt);
				// le jeton de session, pas le mot de passe : la connexion automatique l'envoie à sa place
				PlayerPrefs.SetString("WindowsPass", www.GetResponseHeader("Authorization"));
				
				Preferences.Instance.windowsClientLoggedIn = true;
				// The led turns green only on a successful login; wantToLogout turns it red.
				GetComponent<MenuControl>().setClientGreenLed();
				Preferences.Instance.tordalorClientToken = www.GetResponseHeader("Authorization");
				
				GetComponent<MenuControl>().hideClientLogInPanel();
				
				// A non-empty company name is shown and stored in place of the person's first name
				// and name.
				if (monNode["company"] != null && !((string)monNode["company"]).Equals(""))
				{
					connectionText.text = "Connected with " + (string)monNode["company"] + " client account";	
					Preferences.Instance.tordalorClientName = (string)monNode["company"];		
					// Read before WindowsAutoLogin is overwritten below, so the popup follows the
					// setting saved at the previous login.
					if (PlayerPrefs.GetInt("WindowsAutoLogin", 0) == 1)
					{
						GetComponent<MenuControl>().afficheInfo("Connected with " + (string)monNode["company"] + " client account", 2.0f);				
					}
					Preferences.Instance.tordalorClientCompany = (string)monNode["company"];
				}
				else
				{
					connectionText.text = "Connected with " + (string)monNode["firstname"]+ " " +(string)monNode["name"] + " client account";	
					Preferences.Instance.tordalorClientName = ((string)monNode["firstname"] + " " +(string)monNode["name"]);		
					if (PlayerPrefs.GetInt("WindowsAutoLogin", 0) == 1)
					{
						GetComponent<MenuControl>().afficheInfo("Connected with " + (string)monNode["firstname"]+ " " +(string)monNode["name"] + " client account",2.0f);				
					}
				}
				
				PlayerPrefs.SetInt("WindowsAutoLogin", (autolog ? 1 : 0));				
				
				// A PRO client whose PROLockAsked is still 0 gets the configuration lock panel and
				// the coroutine ends here. The navigation call below is skipped until PROLockAsked
				// holds another value.
				if (Preferences.Instance.proVersion && PlayerPrefs.GetInt("PROLockAsked", 0) == 0)
				{
					GetComponent<MenuControl>().showPROConfigurationLockPanel();
					yield break;
				}
				
				// Both outcomes of this test call invitationAuLoginUser.
				if (PlayerPrefs.GetInt("askForPlayerSelection", 0) == 1 || PlayerPrefs.GetInt("numberOfPlayers", 0) == 0 || Preferences.Instance.proVersion )
				{
					GetComponent<NavigationMenuPrincipal>().invitationAuLoginUser();
				}
				else
				{
					GetComponent<NavigationMenuPrincipal>().invitationAuLoginUser();
				}
			}
		}	
	}
	
	public void wantToCreateClients()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable ) 
		{
			GetComponent<MenuControl>().afficheInfo("No web connexion!");
			return;
		}
		
		// A name needs at least three characters, so 'Al' is refused and 'Ali' accepted; mail and
		// password are not checked.
		if (firstNameCreationIF.text.Length <= 2)
		{
			GetComponent<MenuControl>().afficheInfo("You need to specify firstname!");
			return;
		}
		if (nameCreationIF.text.Length <= 2)
		{
			GetComponent<MenuControl>().afficheInfo("You need to specify name!");
			return;
		}
		
		StartCoroutine(createClient());
	}
	

	///// 
	///// Procédure createClient()
	///// Action avec appel Site pour créer un nouvel utilisateur
	///// Après une creation de compte phase inactive  !
	///// 
	public IEnumerator createClient()
	{		
		this.wantToCreateClient = true; //on refuse un second envoi	
		this.clientCreateTraite = true; // on traite pour ne pas repasser la boucle dans FixUpdate
		
		// On prépare le JSON		
		JSONClient monNode = new JSONClient();
		monNode.mail = this.mailCreationIF.text;
		monNode.firstname = this.firstNameCreationIF.text;
		monNode.name = this.nameCreationIF.text;
		monNode.pass = this.passCreationIF.text;
		// The newsletter choice is read only when the toggle exists and is active in the
		// hierarchy; otherwise false is sent.
		if (newsletterAgreeCreationT != null && newsletterAgreeCreationT.IsActive())
		{
			monNode.news_letter_agree = newsletterAgreeCreationT.isOn;
		}
		else
		{
			monNode.news_letter_agree = false;
		}
		// A new account starts with one online player, up to four created users and no full
		// licence.
		monNode.country = "";
		monNode.current_online_players = 0;
		monNode.nb_user_created = 0;
		monNode.full_licence = false;
		monNode.max_online_players = 1;
		monNode.nb_max_user_created = 4;
		
		// JsonUtility writes every public field of JSONClient, so fields not set here go out with
		// their default values.
		string postData = JsonUtility.ToJson(monNode);
		byte[] postBytes = System.Text.Encoding.UTF8.GetBytes(postData);

		// On génère notre requète post avec cette json		
		UnityWebRequest www =  UnityWebRequest.Put("https://clientservice.example/api/clients", postBytes);	
		// Put attaches postBytes as the upload body; changing the method keeps that body and sends
		// it as a POST.
		www.method = "POST";		
		www.SetRequestHeader("Content-Type","application/json");     
		
		yield return www.SendWebRequest();
		// Traitement de la réponse
		
		JSONNode monNodeJ = JSON.Parse(www.downloadHandler.text);
		if (www.isNetworkError) 
		{	
			GetComponent<MenuControl>().afficheInfo(www.error);
			passCreationIF.text = "";
		}
		else
		{
			if ((string)monNodeJ["message"] != null)
			{
				GetComponent<MenuControl>().afficheInfo((string)monNodeJ["message"]);
				passCreationIF.text = "";
			}
			else
			{
				GetComponent<MenuControl>().afficheInfo((string)monNodeJ["mail"] +" account successfully created");
				mailLogInIF.text = (string)monNodeJ["mail"];
				// Copied before the creation field is cleared below, so the new client can log in
				// straight away.
				passLogInIF.text = passCreationIF.text;
				
				GetComponent<MenuControl>().hideClientCreatePanel();
				passCreationIF.text = "";
			}
		}
		
		// Reached in every outcome, so FixedUpdate logs once after each finished request.
		clientCreateTraite = false;
	}
	
	public IEnumerator createClientInDatabase()
	{
		yield return new WaitForSeconds(1);
	}
	
}
