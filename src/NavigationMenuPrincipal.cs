/*
 * Main-menu controller that sets up platform services, checks for a newer build and sends the
 * player into a chosen level scene. Start initializes Google Play Games when no connection is
 * recorded and detects TV mode. It stores a 0/1 PlayerPrefs flag for three companion packages,
 * repaints the selection widgets and starts the version check. Update drives Google sign-in and
 * then the cloud-save load. A successful sign-in registers the store products and connects
 * billing, which turns owned purchases into Preferences flags or credits. Selection handlers write
 * character, level type and distance into the shared Preferences.Instance singleton, then call the
 * maj* painters to redraw. FixedUpdate loads the scene after a short delay and times out a stuck
 * login.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Collections.Generic;
using SA.Android;
using SA.Android.App;
using SA.Android.Content.Pm;
using SA.Android.SupportV4.App;
using SA.Android.Manifest;
using SA.Android.Utilities;
using SA.Android.Vending.Billing;
using SA.Foundation.Patterns;
using SA.Foundation.Templates;

/// <summary>
/// Also acts as an MPLobbyListener. Its lobby dialog is drawn by OnGUI only while _showLobbyDialog
/// is true, and Update calls HideLobby every frame. It leans on sibling components (MenuControl,
/// NiveauGoogle, PlayerManager, ClientManager, PUNMenu), reached through GetComponent or through
/// the GameObject named "Interface".
/// </summary>
public class NavigationMenuPrincipal : MonoBehaviour, MPLobbyListener
{
	/// <summary>
	/// Scene to load, built as levelType + levelDistance, for example "Steeple" + "400" gives
	/// "Steeple400". While it is empty, FixedUpdate never loads anything, even when demarrerJeu is
	/// set.
	/// </summary>
	public String niveauACharger = String.Empty;
	public GUISkin guiSkin;

	// Lobby stuffs
	private bool _showLobbyDialog;
	/// <summary>
	/// Text that OnGUI shows inside the lobby box. SetLobbyStatusMessage fills it and HideLobby
	/// empties it.
	/// </summary>
	private string _lobbyMessage;
	bool affichageScore = false;
	/// <summary>
	/// Set to true by Update right after it calls Authenticate1, and set back to false in the
	/// sign-in callback.
	/// </summary>
	bool authetificationEnCours = false;
	/// <summary>
	/// True from the moment Authenticate1 starts a sign-in until its callback runs or the 40 s
	/// timeout in FixedUpdate fires. While it is true, Update will not start another sign-in and
	/// FixedUpdate keeps adding to timeLogin.
	/// </summary>
	private bool mAuthenticating;
	private string m_PublicKey_Base64 = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

	/// <summary>
	/// Seconds accumulated in FixedUpdate. One counter serves both the 0.2 s delay before a scene
	/// load and the 0.5 s delay before an automatic restart through onPlayGame.
	/// </summary>
	float compteur = 0f;
	/// <summary>
	/// Set by launchGame to ask for a scene load. FixedUpdate clears it once LoadScene has been
	/// called, so the load is requested only once.
	/// </summary>
	bool demarrerJeu = false;
	/// <summary>
	/// Character lock icons. Each character has a plain image and an M-suffixed image, and
	/// majCadenasJoueurs always gives both the same locked or unlocked sprite.
	/// </summary>
	public Image juny;
	public Image jason;
	public Image ingy;
	public Image dan;
	public Image junyM;
	public Image jasonM;
	public Image danM;
	public Image ingyM;
	/// <summary>
	/// Eight level lock icons, indexed 0..7 in distance order 100, 400, 1000, 2000, 5000, 10000,
	/// 21097, 42195. This is the same order as texteNiveau and the d* buttons.
	/// </summary>
	public Image[] imageCadenasNiveau;
	/// <summary>
	/// Grey masks over the character buttons. Only indices 3-6 and their mirrors 10-13 (index + 7)
	/// are touched, by majMasquesGris.
	/// </summary>
	public Image[] masquesGrisPlayer;
	/// <summary>
	/// Grey masks over the eight distance buttons, in the same index order as imageCadenasNiveau.
	/// Their colour or alpha shows whether a distance is available.
	/// </summary>
	public Image[] masquesGrisDistances;
	/// <summary>
	/// Fourteen character buttons. Index i in 0..6 is mirrored by index i + 7. The character number
	/// joueurChoisi does not map to its own index; majCouleurPlayer holds the mapping table.
	/// </summary>
	public GameObject[] playerButtons;
	/// <summary>
	/// Computed once in Start. FixedUpdate uses it to keep a menu button focused when no pointer is
	/// in use.
	/// </summary>
	public bool estSurTV = false;
	/// <summary>
	/// Eight distance labels. majDistancesNiveau rewrites them as running metres or cycling
	/// distances.
	/// </summary>
	public Text[] texteNiveau;
	public Sprite spriteLocked;
	public Sprite spriteUnlocked;

	/// <summary>
	/// When true, Update stops the automatic Google sign-in. It is set by a failed sign-in, by the
	/// login timeout and by resetAccount. The offline branch of onSignOut clears it, which lets
	/// Update try again on the next frame.
	/// </summary>
	public bool wantToStayOffline = false;
	/// <summary>
	/// Set before any path that will end in the multiplayer rooms or login flow.
	/// </summary>
	public bool wantToPlayMultiplayer = false;
	public bool wantToCreateMultiplayerRoom = false;

	/// <summary>
	/// Seconds spent waiting for the current sign-in. It is compared with loginTimeout and reset to
	/// 0 when the timeout fires.
	/// </summary>
	float timeLogin = 0f;
	float loginTimeout = 40f;

	public int indiceAffichageMultiplayerRooms = 0;

	/// <summary>
	/// Distance buttons that majCouleursDistance paints grey, with the one matching levelDistance
	/// painted blue.
	/// </summary>
	public GameObject d100;
	public GameObject d400;
	public GameObject d1000;
	public GameObject d2000;
	public GameObject d5000;
	public GameObject d10000;
	public GameObject d21097;
	public GameObject d42195;
	public GameObject txtSelection;


	bool actionDemarrageRealisee = false;

	void Awake(){
	}

	/// <summary>
	/// Runs once when the menu scene starts. The painters are called last because they read state
	/// set earlier in this method.
	/// </summary>
	void Start () {
		authetificationEnCours = false;

		// Keeps the display from sleeping while this menu is open.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		timeLogin = 0f;
		GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = false;


		// The platform is configured and activated only while Preferences records no Google
		// connection. EnableSavedGames is required for the cloud-save load that Update later
		// starts through NiveauGoogle.LoadFromCloud.
		if ( ! Preferences.Instance.googleConnected) {
			GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder()
				// enables saving game progress.
				.EnableSavedGames()
				.Build();

			GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);

			// Activate the Google Play Games platform
			GooglePlayGames.PlayGamesPlatform.Activate();
		}

		// Queried through JNI once here. The link handlers query it again on each click.
		estSurTV = estSurAndroidTV ();

		// If no save is loaded or loading, the Google loading panel is shown until Update starts
		// the load after sign-in. Otherwise the NiveauGoogle display is refreshed straight away.
		if (!Preferences.Instance.savedGameLoaded && !Preferences.Instance.savedGameLoading) {
			if (this.GetComponent<MenuControl> () != null) {
				this.GetComponent<MenuControl> ().showGoogleLoadingPanel ();
			}
		} else {
			if (this.GetComponent<NiveauGoogle> () != null) {
				this.GetComponent<NiveauGoogle> ().majAffichage (false);
			}
		}
		majTxtNiveau ();


		// The package manager is queried for three packages named by Preferences constants. Per
		// the checks below, GetPackageInfo yields null when a package is absent, and each answer
		// is stored in PlayerPrefs as 1 for present or 0 for absent.
		AN_MainActivity mainActivity = AN_MainActivity.Instance;

		// Попробуйте получить доступ к данным о пакете
		// PackageManager для других пакетов
		AN_PackageManager manager = mainActivity.GetPackageManager();

		AN_PackageInfo info = manager.GetPackageInfo(
			Preferences.PACKAGE_ANTRADIO, AN_PackageManager.GET_ACTIVITIES);

		if (info !=  null) {
			UnityEngine.Debug.Log("ANT Radio installed");
			PlayerPrefs.SetInt( "ArcadeANTRadioInstalled", 1);
			
		} else {
			PlayerPrefs.SetInt( "ArcadeANTRadioInstalled", 0);
		}

		AN_PackageInfo info2 = manager.GetPackageInfo(Preferences.PACKAGE_ANTUSB, AN_PackageManager.GET_ACTIVITIES);

		if (info2 !=  null) {
			UnityEngine.Debug.Log("ANT USB installed");
			PlayerPrefs.SetInt ("ArcadeANTUSBInstalled", 1);
		} else {
			PlayerPrefs.SetInt ("ArcadeANTUSBInstalled", 0);
		}

		AN_PackageInfo info3 = manager.GetPackageInfo(Preferences.PACKAGE_ANTPLUGIN_SERVICE, AN_PackageManager.GET_ACTIVITIES);

		if (info3 !=  null) {
			UnityEngine.Debug.Log("ANT Plugin installed");
			PlayerPrefs.SetInt ("ArcadeANTPluginInstalled", 1);
		}else {
			PlayerPrefs.SetInt ("ArcadeANTPluginInstalled", 0);
		}

		// Repaints the character highlight, distance highlight, level highlight and distance
		// labels from the current Preferences. majCouleursDistance needs levelDistance to be a
		// numeric string.
		majCouleurPlayer ();
		majCouleursDistance();
		majCouleursLevel();
		majDistancesNiveau ();
		// The version check runs as a coroutine, so Start finishes without waiting for the
		// network.
		StartCoroutine (CheckVersion ());
	
		actionDemarrageRealisee = false;
	}

	/// <summary>
	/// Opens the download page in the browser and closes the download panel that CheckVersion may
	/// have shown.
	/// </summary>
	public void downloadNewVersion(){
		Application.OpenURL ("https://tordalor.example/download-arcade-fitness-windows");
		this.GetComponent<MenuControl> ().hideDownloadPanel ();
	}

	private IEnumerator downloadNewVersionCoroutine(){
		yield return new WaitForSeconds (0.2f);
		UnityEngine.Debug.Log ("Download new version");
	}

	/// <summary>
	/// Downloads a text file that holds one number and compares it with Preferences.VERSION. The
	/// text is parsed with the invariant culture, so "2.1" reads as 2.1 even where the device
	/// locale uses a decimal comma. With an online value of 2.1 and a local version of 2.0, the
	/// download panel appears and versionUpToDate becomes false. An equal or lower value changes
	/// nothing.
	/// </summary>
	IEnumerator CheckVersion() {
		WWW w = new WWW("https://tordalor.example/Arcade_Fitness_Version.txt");
		yield return w;
		
		float versionOnline = float.Parse(w.text, System.Globalization.CultureInfo.InvariantCulture);

		if (versionOnline > Preferences.VERSION) {
			this.GetComponent<MenuControl>().showDownloadPanel();
			Preferences.Instance.versionUpToDate = false;	
		}
	}

	/// <summary>
	/// Returns true when the string contains six colon-separated pairs of hex digits followed by a
	/// word boundary, for example "00:1A:2B:3C:4D:5E". The pattern is not anchored at the start, so
	/// a MAC-shaped part inside a longer string also matches.
	/// </summary>
	bool IsMAC(string MAC)     
	{
		string pattern = @"(([a-f]|[0-9]|[A-F]){2}\:){5}([a-f]|[0-9]|[A-F]){2}\b";     
		return System.Text.RegularExpressions.Regex.IsMatch(MAC, pattern);     
	} 
	public void Authenticate1 () {
		// no need to silently sign in again if we are already signed in.
		if (Preferences.Instance.googleConnected || Social.localUser.authenticated) {
			UnityEngine.Debug.LogWarning("Ignoring repeated call to Authenticate().");
			return;
		}

		UnityEngine.Debug.Log("Signing in Google...");
		// Set before Authenticate so Update does not start a second sign-in while the first is
		// still pending.
		mAuthenticating = true;

		// The callback may run several frames later. Both flags are cleared first so the Update
		// and FixedUpdate logic see the attempt as finished whatever the outcome.
		Social.localUser.Authenticate((bool success) => {
			
			mAuthenticating = false;
			authetificationEnCours = false;
			
			if (success) {
				UnityEngine.Debug.Log("Silently signed in! Welcome " + GooglePlayGames.PlayGamesPlatform.Instance.localUser.userName);
				// The Play Games user name becomes the player name shown elsewhere.
				// googleConnected = true makes Update start the cloud-save load on its next frame.
				Preferences.Instance.playerName = GooglePlayGames.PlayGamesPlatform.Instance.localUser.userName;
				Preferences.Instance.googleConnected = true;

				this.GetComponent<MenuControl>().setClientGreenLed();

				GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;

				// registers the store products, then restores what was bought
				AN_Settings settings = SA_ScriptableSingleton<AN_Settings>.Instance;
				// The shared settings asset is switched to billing and licensing mode before
				// Connect is called.
				settings.Vending = true;
				settings.Licensing = true;
				settings.RSAPublicKey = m_PublicKey_Base64;
				// The product list is emptied first, so a second successful sign-in rebuilds it
				// instead of adding the same twelve products again.
				settings.InAppProducts.Clear();

				// inapp products are one-time purchases, and the PRO passes and the bomb pack are
				// consumed below. subs products are subscriptions, which are only checked for
				// ownership.
				AN_Product bombPack = new AN_Product("bomb_pack_50", AN_ProductType.inapp);
				bombPack.Title = "50 Bombs pack";
				settings.InAppProducts.Add(bombPack);

				AN_Product bullJason = new AN_Product("bull_jason", AN_ProductType.inapp);
				bullJason.Title = "Jason";
				settings.InAppProducts.Add(bullJason);

				AN_Product fullVersion = new AN_Product("full_version", AN_ProductType.inapp);
				fullVersion.Title = "Full Version";
				settings.InAppProducts.Add(fullVersion);

				AN_Product multiYear = new AN_Product("multiplayer_year_pass", AN_ProductType.inapp);
				multiYear.Title = "1 Year Multiplayer";
				settings.InAppProducts.Add(multiYear);

				AN_Product multi6Months = new AN_Product("multiplayer_6months_pass", AN_ProductType.inapp);
				multi6Months.Title = "6 Months Multiplayer";
				settings.InAppProducts.Add(multi6Months);

				AN_Product multiMonthAbo = new AN_Product("multiplayer_month_abo", AN_ProductType.subs);
				multiMonthAbo.Title = "Multiplayer subscription";
				settings.InAppProducts.Add(multiMonthAbo);

				AN_Product pro2Subscription = new AN_Product("pro_2_subscription", AN_ProductType.subs);
				pro2Subscription.Title = "PRO Subscription 2 devices";
				settings.InAppProducts.Add(pro2Subscription);

				AN_Product pro5Subscription = new AN_Product("pro_5_subscription", AN_ProductType.subs);
				pro5Subscription.Title = "PRO Subscription 5 devices";
				settings.InAppProducts.Add(pro5Subscription);

				AN_Product pro10Subscription = new AN_Product("pro_10_subscription", AN_ProductType.subs);
				pro10Subscription.Title = "PRO Subscription 10 devices";
				settings.InAppProducts.Add(pro10Subscription);

				AN_Product pro3MonthsPass2 = new AN_Product("pro_3months_pass_2", AN_ProductType.inapp);
				pro3MonthsPass2.Title = "PRO 3 Months Pass 2 devices";
				settings.InAppProducts.Add(pro3MonthsPass2);

				AN_Product pro3MonthsPass5 = new AN_Product("pro_3months_pass_5", AN_ProductType.inapp);
				pro3MonthsPass5.Title = "PRO 3 Months Pass 5 devices";
				settings.InAppProducts.Add(pro3MonthsPass5);

				AN_Product pro3MonthsPass10 = new AN_Product("pro_3months_pass_10", AN_ProductType.inapp);
				pro3MonthsPass10.Title = "PRO 3 Months Pass 10 devices";
				settings.InAppProducts.Add(pro3MonthsPass10);

				// Connect is asynchronous. Everything that reads AN_Billing.Inventory stays inside
				// this callback because the inventory is only filled after a successful
				// connection.
				AN_Billing.Connect((AN_BillingConnectionResult result) => {
					AN_Logger.Log("Connect result.IsSucceeded: " + result.IsSucceeded);

					if (result.IsSucceeded) {
						// Records that billing finished connecting, for code outside this class to
						// read.
						Preferences.Instance.billingInitCompleted = true;
						AN_Logger.Log("AN_Billing.Inventory.Purchases.Count: " + AN_Billing.Inventory.Purchases.Count);
						AN_Logger.Log("AN_Billing.Inventory.Products.Count: " + AN_Billing.Inventory.Products.Count);

						foreach (AN_Purchase purchase in AN_Billing.Inventory.Purchases) {
							AN_Logger.Log("purchase.OrderId" + purchase.OrderId);
							AN_Logger.Log("purchase.ProductId" + purchase.ProductId);
							AN_Logger.Log("purchase.PackageName" + purchase.PackageName);
							AN_Logger.Log("purchase.PurchaseState" + purchase.PurchaseState);
							AN_Logger.Log("purchase.PurchaseTime" + purchase.PurchaseTime);
							AN_Logger.Log("purchase.Type" + purchase.Type);
							AN_Logger.Log("purchase.DeveloperPayload" + purchase.DeveloperPayload);
							AN_Logger.Log("purchase.AutoRenewing" + purchase.AutoRenewing);
							AN_Logger.Log("----------------------------------------------------");
						}

						foreach (AN_Product product in AN_Billing.Inventory.Products) {
							AN_Logger.Log("product.ProductId" + product.ProductId);
							AN_Logger.Log("product.Type" + product.Type);
							AN_Logger.Log("product.Price" + product.Price);
							AN_Logger.Log("product.Title" + product.Title);
							AN_Logger.Log("product.Description" + product.Description);
							AN_Logger.Log("product.PriceAmountMicros" + product.PriceAmountMicros);
							AN_Logger.Log("product.PriceCurrencyCode" + product.PriceCurrencyCode);
							AN_Logger.Log("product.SubscriptionPeriod" + product.SubscriptionPeriod);
							AN_Logger.Log("product.FreeTrialPeriod" + product.FreeTrialPeriod);
							AN_Logger.Log("product.SubscriptionPeriod" + product.SubscriptionPeriod);
							AN_Logger.Log("product.FreeTrialPeriod" + product.FreeTrialPeriod);
							AN_Logger.Log("product.IntroductoryPrice" + product.IntroductoryPrice);
							AN_Logger.Log("product.IntroductoryPriceAmountMicros" + product.IntroductoryPriceAmountMicros);
							AN_Logger.Log("product.IntroductoryPricePeriod" + product.IntroductoryPricePeriod);
							AN_Logger.Log("product.IntroductoryPriceCycles" + product.IntroductoryPriceCycles);
							AN_Logger.Log("product.OriginalJson" + product.OriginalJson);
							AN_Logger.Log("----------------------------------------------------");
						}

						// These flags are set from ownership on every successful connect and are
						// never consumed. A purchase that no longer appears leaves the flag as it
						// already was.
						if (AN_Billing.Inventory.IsProdcutPurchased("bull_jason")) {
							Preferences.Instance.bullUnlocked = true;
							UnityEngine.Debug.Log("Jason unlocked");
						}
						if (AN_Billing.Inventory.IsProdcutPurchased("full_version")) {
							Preferences.Instance.licencePurchased = true;
							UnityEngine.Debug.Log("Full Version");
						}
						// An active monthly multiplayer subscription also counts as a full-version
						// licence.
						if (AN_Billing.Inventory.IsProdcutPurchased("multiplayer_month_abo")) {
							Preferences.Instance.abonnementMultiplayerEnCours = true;
							Preferences.Instance.licencePurchased = true;
							UnityEngine.Debug.Log("Multiplayer subscription active");
						}
						// Any one of the three PRO subscription tiers (2, 5 or 10 devices) sets
						// the same proVersion flag.
						if (AN_Billing.Inventory.IsProdcutPurchased("pro_2_subscription") ||
							AN_Billing.Inventory.IsProdcutPurchased("pro_5_subscription") ||
							AN_Billing.Inventory.IsProdcutPurchased("pro_10_subscription")) {
							Preferences.Instance.proVersion = true;
							UnityEngine.Debug.Log("PRO subscription active");
						}

						// Owned consumables are credited through NiveauGoogle on "Interface", and
						// only after the store confirms the consume. A consumed purchase leaves
						// the inventory, so the next connect does not credit it twice. The three
						// PRO pass tiers all credit the same addPROPass.
						if (AN_Billing.Inventory.IsProdcutPurchased("pro_3months_pass_2")) {
							consumePurchase("pro_3months_pass_2", () => GameObject.Find("Interface").GetComponent<NiveauGoogle>().addPROPass());
						}
						if (AN_Billing.Inventory.IsProdcutPurchased("pro_3months_pass_5")) {
							consumePurchase("pro_3months_pass_5", () => GameObject.Find("Interface").GetComponent<NiveauGoogle>().addPROPass());
						}
						if (AN_Billing.Inventory.IsProdcutPurchased("pro_3months_pass_10")) {
							consumePurchase("pro_3months_pass_10", () => GameObject.Find("Interface").GetComponent<NiveauGoogle>().addPROPass());
						}
						if (AN_Billing.Inventory.IsProdcutPurchased("bomb_pack_50")) {
							consumePurchase("bomb_pack_50", () => GameObject.Find("Interface").GetComponent<NiveauGoogle>().addBombPack());
						}
						if (AN_Billing.Inventory.IsProdcutPurchased("multiplayer_year_pass")) {
							consumePurchase("multiplayer_year_pass", () => GameObject.Find("Interface").GetComponent<NiveauGoogle>().add1YearMultiPass());
						}
						if (AN_Billing.Inventory.IsProdcutPurchased("multiplayer_6months_pass")) {
							consumePurchase("multiplayer_6months_pass", () => GameObject.Find("Interface").GetComponent<NiveauGoogle>().add6MonthsMultiPass());
						}
					} else {
						// On a failed connection the result is only logged, and every purchase
						// flag keeps its current value.
						AN_Logger.Log("Billing service connection failed: " + result.Error.FullMessage);
					}
				});

			} else {
				// failed to sign in silently
				UnityEngine.Debug.Log("Oh... we're not signed in.");
				// After a failed sign-in the menu stays offline, so Update stops retrying. The
				// user must press Sign In, which goes through onSignOut's offline branch, before
				// another attempt starts.
				wantToStayOffline = true;
				GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("Connection to your Google account has failed. Check your device web connection and click on Sign In or your game and scores will not be saved.");
				if (GameObject.Find("Interface").GetComponent<MenuControl>().googleLoadingOn) {
					GameObject.Find("Interface").GetComponent<MenuControl>().hideGoogleLoadingPanel ();
				}
			}
			
		});
	}

	// Consumes a bought pass and credits it once the store confirms
	private void consumePurchase(string productId, Action onConsumed) {
		// The wait-and-consume work runs as a coroutine so the caller, the billing callback,
		// returns at once.
		StartCoroutine(consumePurchaseApresChargement(productId, onConsumed));
	}

	// the credit needs the cloud save loaded (refused before, and the load would overwrite it): wait for it
	private IEnumerator consumePurchaseApresChargement(string productId, Action onConsumed) {
		// Polls once per frame and only moves on when savedGameLoaded becomes true. If the save
		// never loads, the purchase stays unconsumed and uncredited.
		while (!Preferences.Instance.savedGameLoaded) {
			yield return null;
		}
		// The purchase is looked up again here, when the wait is over. On a failed consume
		// onConsumed is skipped and the purchase stays owned, so the next billing connect tries
		// again.
		AN_Billing.Consume(AN_Billing.Inventory.GetPurchaseByProductId(productId), (SA_Result result) => {
			if (result.IsSucceeded) {
				onConsumed();
			}
			AN_Logger.Log("Consume result.IsSucceeded: " + result.IsSucceeded);
		});
	}

	/// <summary>
	/// Asks for fine location, which onPlayGame needs before starting a BLE sensor game. The result
	/// is only logged, and onPlayGame checks the permission again on the next press.
	/// </summary>
	public void askForLocationPermission(){
		List< AMM_ManifestPermission > l_ManifestPermissions = new List<AMM_ManifestPermission>();
		l_ManifestPermissions.Add(AMM_ManifestPermission.ACCESS_FINE_LOCATION);
		AN_ActivityCompat.RequestPermissions(l_ManifestPermissions.ToArray(),
			delegate(AN_PermissionsRequestResult result) {
				foreach(AN_PermissionsRequestResponce responce in result.GrantResults) {
					UnityEngine.Debug.Log("RequestPermissions:");
					UnityEngine.Debug.Log(responce.Permission.ToString() +  " / " + responce.GrantResult.ToString());
				}
			});

	}

	public void playWithoutSensor(){
		this.GetComponent<MenuControl> ().hideWithoutSensorAskPanel ();
		UnityEngine.PlayerPrefs.SetInt("playWithoutSensorAsked", 1);
		// Stride type 11 means no sensor. Setting it together with the asked flag lets launchGame
		// get past its sensor question and treats the run as sensorless. onPlayMultiplayerGame
		// also treats 11 as an already checked sensor.
		UnityEngine.PlayerPrefs.SetInt("strideType",11);
		launchGame ();
	}

	/// <summary>
	/// Like playWithoutSensor but leaves strideType unchanged. Only the asked flag is stored, which
	/// is enough for launchGame to get past its check.
	/// </summary>
	public void playWithSensor(){
		this.GetComponent<MenuControl> ().hideWithoutSensorAskPanel ();
		UnityEngine.PlayerPrefs.SetInt("playWithoutSensorAsked", 1);
		launchGame ();
	}

	/// <summary>
	/// Starts a single-player run, or only closes the training selector in multiplayer. The sensor
	/// question is skipped once strideType differs from its default 7 or the question has been
	/// answered. Example: strideType 7 with playWithoutSensorAsked 0 opens the ask panel, and
	/// either answer comes back here with the flag set.
	/// </summary>
	public void launchGame(){
		if (PlayerPrefs.GetInt ("strideType", 7) != 7 ||
			PlayerPrefs.GetInt ("playWithoutSensorAsked", 0) != 0) {

			if ( RetainedUserPicksScript.Instance.multiplayerGame )
			{			
				this.GetComponent<MenuControl>().hideTrainingSelectorPanel();

			}else {
				if (this.GetComponent<MenuControl> () != null) {
					this.GetComponent<MenuControl> ().showLoadingGamePanel ();
				}

				// The SensorManager object is destroyed before the scene change.
				UnityEngine.Object.Destroy (GameObject.Find ("SensorManager"));

				// FixedUpdate picks this up and loads niveauACharger after about 0.2 s.
				demarrerJeu = true; 

				// Reports the level start and the stride type, defaulting to 7, to Fabric Answers
				// analytics.
				Fabric.Answers.Answers.LogLevelStart (niveauACharger, null);

				Dictionary<string, System.Object> attributes = new Dictionary<string, System.Object>();
				attributes.Add("value", UnityEngine.PlayerPrefs.GetInt("strideType",7) );
				Fabric.Answers.Answers.LogCustom ("strideTypeStart", attributes );
			}
		} else {
			this.GetComponent<MenuControl> ().showWithoutSensorAskPanel ();
		}
	}
		
	/// <summary>
	/// Play button handler. Multiplayer goes straight to PUNMenu.CreateGame. Single player is
	/// ignored while the loading panel is shown, so a second press cannot launch the game twice.
	/// </summary>
	public void onPlayGame(){

		if ( RetainedUserPicksScript.Instance.multiplayerGame )
		{
			UnityEngine.Debug.Log("Want to play multiplayer");

			this.GetComponent<PUNMenu>().CreateGame();
		}else {
			if (this.GetComponent<MenuControl> ().isShowingLoadingGamePanel) {
				return;
			}

			// Location permission is required only when the selected sensor uses BLE. Without it,
			// the selection panel is swapped for the permission panel.
			if ( !Preferences.sensorUtiliseBle () || AN_ActivityCompat.CheckSelfPermission (AMM_ManifestPermission.ACCESS_FINE_LOCATION).Equals (AN_PackageManager.PermissionState.Granted)) {
				RetainedUserPicksScript.Instance.multiplayerGame = false;
				// The scene name is taken from the current selection just before launch. Example:
				// levelType "Trail" and levelDistance "1000" give "Trail1000".
				niveauACharger = Preferences.Instance.levelType+Preferences.Instance.levelDistance;

				// isTrainingModeOn defaults to 1, so the training selector is shown unless the
				// setting has been stored as 0.
				if (PlayerPrefs.GetInt ("isTrainingModeOn",1) == 0) {
					launchGame();

				} else {
					this.GetComponent<MenuControl> ().hideSelectionPanel ();

					this.GetComponent<MenuControl> ().showTrainingSelectorPanel();
				}
			} else {
				this.GetComponent<MenuControl> ().hideSelectionPanel ();

				this.GetComponent<MenuControl> ().showLocationPermissionPanel();
			}
		}
	}

	/// <summary>
	/// Asks Android through JNI for the current activity's UiModeManager mode type and compares it
	/// with Configuration.UI_MODE_TYPE_TELEVISION. The constant is read at run time instead of
	/// being hard-coded.
	/// </summary>
	public bool estSurAndroidTV()
	{

		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");

		AndroidJavaClass ctx = new AndroidJavaClass("android.content.Context");
		AndroidJavaObject UI_MODE_SERVICE = ctx.GetStatic<AndroidJavaObject>("UI_MODE_SERVICE");
		AndroidJavaObject uiModeManager = currentActivity.Call<AndroidJavaObject>("getSystemService", UI_MODE_SERVICE);

		int modeType = uiModeManager.Call<int>("getCurrentModeType");

		AndroidJavaClass configClass = new AndroidJavaClass ("android.content.res.Configuration");
		int UI_MODE_TYPE_TELEVISION = configClass.GetStatic<int>("UI_MODE_TYPE_TELEVISION");
		return UI_MODE_TYPE_TELEVISION == modeType;
	}

	/// <summary>
	/// On a TV no link is opened; an info message tells the user where to look instead. The Discord
	/// and Strava handlers below follow the same pattern.
	/// </summary>
	public void onFacebookPageLoad(){
		if (!estSurAndroidTV()) {
			Application.OpenURL ("fb://page/PAGE_ID");
		} else {
			GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("Go to TordalorFitness Facebook page to get more information.");
		}
	}

	public void onDiscordPageLoad(){
		if (!estSurAndroidTV()) {
			Application.OpenURL ("https://discord.gg/INVITE_CODE");
		} else {
			GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("Go to Arcade Fitness Discord page to get more information.");
		}
	}

	public void onStravaPageLoad(){
		if (!estSurAndroidTV()) {
			Application.OpenURL ("https://www.strava.com/clubs/arcade-fitness-cycling");
		} else {
			GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("Go to Arcade Fitness cycling strava club to get more information.");
		}
	}	
		
	/// <summary>
	/// Marks the session as not connected and turns the LED red. Update then starts Authenticate1
	/// on its next frame, provided wantToStayOffline is false and no sign-in is pending.
	/// </summary>
	public void onSignIn(){
		Preferences.Instance.googleConnected = false;
		this.GetComponent<MenuControl>().setClientRedLed();
	}
		
	//Let the user connect with the pseudo or at least want to until he has a pseudo to use
	public void invitationAuLoginUser(){
		// PRO users always get the PRO login panel. Other users with auto-login enabled have their
		// stored pseudo and password filled in and submitted without a panel.
		if (Preferences.Instance.proVersion) {
			GameObject.Find ("Interface").GetComponent<MenuControl> ().showProLogInPanel ();
		} else {
			if (PlayerPrefs.GetInt ("PlayerAutoLogin", 0) == 1) {
				this.GetComponent<PlayerManager> ().pseudoLogInIF.text = PlayerPrefs.GetString ("PlayerDefaultPseudo");
				this.GetComponent<PlayerManager> ().passLogInIF.text = PlayerPrefs.GetString ("PlayerDefaultPass");
				this.GetComponent<PlayerManager> ().wantToLogIn ();
			} else {
				GameObject.Find ("Interface").GetComponent<MenuControl> ().showProLogInPanel ();
			}
		}
	}

	public void onPlayMultiplayerGame(){
		// The multiplayer flag is set before the training check, so it stays set even when the
		// info message blocks the flow.
		RetainedUserPicksScript.Instance.multiplayerGame = true;
		// A first level must be finished in training before online play is offered.
		if ( PlayerPrefs.GetInt ("oneLevelFinished",0) == 0) {
			GameObject.Find ("Interface").GetComponent<MenuControl> ().afficheInfo ("You need to complete a level in Training Mode before being able to play Online.");
		} else {
			// The chosen character is stored under ElementInUse before the network step.
			PlayerPrefs.SetInt("ElementInUse",Preferences.Instance.joueurChoisi);
			RetainedUserPicksScript.Instance.multiplayerGame = true;
			// With a Photon connection already open, the rooms panel is shown directly. Otherwise
			// the sensor and login steps below run first.
			if (PhotonNetwork.connected) {
				wantToPlayMultiplayer = true;
				this.GetComponent<MenuControl>().showMultiplayerRoomsPanel();
			} else {
				// Stride type 11 (no sensor) marks the sensor as checked and continues to the
				// nickname step at once. The login branches below still run afterwards.
				if (PlayerPrefs.GetInt ("strideType", 7) == 11) {
					Preferences.Instance.multiplayerSensorStatus = Preferences.SENSOR_CHECKED;
					GameObject.Find ("Interface").GetComponent<NavigationMenuPrincipal> ().OnMultiplayerSensorChecked ();
				}
				// A logged-in user goes on to the sensor check. The "Scanning" info appears only
				// when the sensor manager's strideType is not the default 7.
				if (Preferences.Instance.userLoggedIn) {
					if (GameObject.Find("SensorManager").GetComponent<SensorManager>().strideType != 7){
						GetComponent<MenuControl>().afficheInfo("Scanning for sensor...", 2f);
					}

					GameObject.Find ("Interface").GetComponent<MenuControl> ().showSensorCheckPanel ();
					GameObject.Find ("SensorManager").GetComponent<SensorManager> ().searchSensor ();
				} else if (PlayerPrefs.GetInt("askForPlayerSelection",0) == 1 || PlayerPrefs.GetInt("numberOfPlayers",0) == 0) {
					wantToPlayMultiplayer = true;
					invitationAuLoginUser();
				}else if (Preferences.Instance.proVersion) {
					this.wantToPlayMultiplayer = true;
					GameObject.Find ("Interface").GetComponent<MenuControl> ().showProLogInPanel ();
				} else {
					wantToPlayMultiplayer = true;
					invitationAuLoginUser();
				}
			}
		}
	}

	/// <summary>
	/// Continues to PUNMenu.EnteredNickname only when the sensor status equals SENSOR_CHECKED; any
	/// other status shows an info message.
	/// </summary>
	public void OnMultiplayerSensorChecked(){
		if (Preferences.Instance.multiplayerSensorStatus == Preferences.SENSOR_CHECKED) {
			GetComponent<MenuControl>().hideSensorCheckPanel();

			UnityEngine.Debug.Log("Before Entered nickname...");
			this.GetComponent<PUNMenu>().EnteredNickname();
			UnityEngine.Debug.Log("After Entered nickname...");
		} else {
			GameObject.Find ("Interface").GetComponent<MenuControl> ().afficheInfo ("Sensor needs to be connected before playing online");
		}
	}

	public void startMultiplayerGameForReal(){
		GameObject.Find ("Interface").GetComponent<MenuControl> ().afficheInfo ("Starting multiplayer Game");
	}

	/// <summary>
	/// Shows the all-leaderboards UI, whether or not the device is a TV.
	/// </summary>
	public void onLeaderBoardShow() {
		if (!estSurAndroidTV ()) {
			Social.ShowLeaderboardUI();
		} else {
			Social.ShowLeaderboardUI();
		}
	}

	public void onQuitApp () {

		Application.Quit ();
	}

	public void onShowAchievments() {
		Social.ShowAchievementsUI ();
	}
		
	/// <summary>
	/// Requires Social.Active to be the Play Games platform, which Activate in Start installs.
	/// Otherwise the cast throws InvalidCastException.
	/// </summary>
	public void onStatisticsView() {
		((GooglePlayGames.PlayGamesPlatform)Social.Active).ShowLeaderboardUI ("LEADERBOARD_ID");
	}

	/// <summary>
	/// Clears the per-user progress held in Preferences and writes default values over the user
	/// settings in PlayerPrefs.
	/// </summary>
	public void resetUserAccount(){
		Preferences.Instance.nbBombes = 0;
		Preferences.Instance.nbPieces = 0;
		Preferences.Instance.savedGameLoading = false;
		// With savedGameLoaded and savedGameLoading both false, Update starts a new cloud load as
		// soon as googleConnected is true again.
		Preferences.Instance.savedGameLoaded = false;
		Preferences.Instance.dstParcourue = 0;
		Preferences.Instance.timePlayed = 0;
		Preferences.Instance.niveauChoisi = 0;
		Preferences.Instance.joueurChoisi = 0;
		Preferences.Instance.tordalorUserToken = null;

		Preferences.Instance.userLoggedIn = false;
		Preferences.Instance.tordalorUserName = String.Empty;
		Preferences.Instance.playerName = String.Empty;
		// Defaults are fitness level 3, AI level 6 and an FTP of 180. Heart rate, automatic Strava
		// upload and automatic mail are switched off, and the five Strava token slots are blanked.
		PlayerPrefs.SetInt( "FitnessLevel", 3 );
		PlayerPrefs.SetString( "stravaToken0", String.Empty);
		PlayerPrefs.SetString( "stravaToken1",String.Empty );
		PlayerPrefs.SetString( "stravaToken2", String.Empty);
		PlayerPrefs.SetString( "stravaToken3", String.Empty);
		PlayerPrefs.SetString( "stravaToken4", String.Empty);

		PlayerPrefs.SetInt( "AILevel", 6 );
		PlayerPrefs.SetInt( "HRActive", 0 );
		PlayerPrefs.SetInt( "stravaAuto", 0 );
		PlayerPrefs.SetInt( "mailAuto", 0 );
		PlayerPrefs.SetString( "mailAdress", String.Empty ); 
		PlayerPrefs.SetFloat("FTPValue", 180.0f);
	}

	/// <summary>
	/// Full reset: user data through resetUserAccount, then the client, licence, pass and
	/// subscription state. Level type and distance go back to Steeple 400. Nothing is repainted
	/// here, so callers that need the widgets updated must call the maj* methods themselves.
	/// </summary>
	public void resetAccount(){
		resetUserAccount();
		this.GetComponent<MenuControl>().setClientRedLed();
		
		// Pass validities set to 0 are always earlier than the current time, so majCadenasNiveau
		// treats the passes as expired.
		Preferences.Instance.googleConnected = false;
		Preferences.Instance.windowsClientLoggedIn = false;
		
		Preferences.Instance.tordalorClientCompany= String.Empty;
		
		Preferences.Instance.validiteMultiplayer = 0;
		
		Preferences.Instance.validitePRO = 0;
		
		Preferences.Instance.licencePurchased = false;
		Preferences.Instance.bullUnlocked = false;
		Preferences.Instance.proVersion = false;
		
		Preferences.Instance.levelType = "Steeple";
		Preferences.Instance.levelDistance = "400";
		
		Preferences.Instance.tordalorClientName= String.Empty;
		
		Preferences.Instance.abonnementMultiplayerEnCours = false;
		
		Preferences.Instance.tordalorClientToken = null;	
		
		GetComponent<ClientManager>().connectionText.text = "Non connected";
		// Leaves the menu offline, so the reset does not trigger an automatic sign-in on the next
		// Update.
		wantToStayOffline = true;
	}

	/// <summary>
	/// Opens the help page, or shows its address as text on a TV.
	/// </summary>
	public void onInfo(){
		if (!estSurAndroidTV ()) {
			Application.OpenURL ("https://tordalor.example/arcade-running-howto");
		} else {
			GameObject.Find ("Interface").GetComponent<MenuControl> ().afficheInfo ("Get more info and help on our webpage : www.tordalor.example");
		}
	}

	public void onPreSignOut(){
		// When PRO mode has its configuration lock set, a password panel must be passed before
		// sign-out.
		if (Preferences.Instance.proVersion && PlayerPrefs.GetInt ("PROConfigurationLock", 0) == 1) {
			this.GetComponent<MenuControl>().showPROLogoutPassPanel();
		} else {
			onSignOut ();
		}
	}

	public void onSignOut(){
		// While offline this acts as Sign In: clearing both flags lets Update call Authenticate1
		// on the next frame.
		if (wantToStayOffline) {
			wantToStayOffline = false;
			mAuthenticating = false;
		} else {
			((GooglePlayGames.PlayGamesPlatform)Social.Active).SignOut();
			// Follows the Play Games sign-out. resetAccount sets wantToStayOffline, so no
			// automatic sign-in follows this sign-out.
			this.GetComponent<MenuControl>().afficheInfo("Successfully signed out !");

			resetAccount ();
		GameObject.Find("Interface").GetComponent<NiveauGoogle>().majAffichage(false);
		GameObject.Find ("Interface").GetComponent<MenuControl> ().afficheInfo ("You are offline, check device web connection and click on Sign In to connect or your game and scores will not be saved !");

		GameObject.Find("Interface").GetComponent<PlayerManager>().wantToLogOut();
		}
	}

	/// <summary>
	/// Runs every frame and drives the login sequence: sign in first, then load the cloud save once
	/// connected.
	/// </summary>
	void Update () {
		if (Preferences.Instance.googleConnected) {
			if (!Preferences.Instance.savedGameLoaded && !Preferences.Instance.savedGameLoading) {
				// savedGameLoading is set before LoadFromCloud is called, so the next frames do
				// not start a second load.
				Preferences.Instance.savedGameLoading = true;
				GameObject.Find ("Interface").GetComponent<NiveauGoogle> ().LoadFromCloud ();
			}
		} else {
			// Auto sign-in needs an active social platform, no pending attempt, and the user not
			// having chosen to stay offline.
			if ( ! mAuthenticating && Social.Active != null && !wantToStayOffline) {
				Authenticate1();
				authetificationEnCours = true;
			}
		}
		// HideLobby runs every frame, so lobby dialog state set elsewhere lasts only until the
		// next Update.
		HideLobby ();

		// Pressing enter
		if (Input.GetKeyDown (KeyCode.Return) && EventSystem.current.currentSelectedGameObject != null) {
			// Enter on an input field
			if (EventSystem.current.currentSelectedGameObject.GetComponent<InputField> () != null) {
				// On an input field, the PRO login panel takes priority over the client login
				// panel. The return also stops the button branch below from firing on the same key
				// press.
				if (this.GetComponent<MenuControl> ().isShowingProLogInPanel) {
					this.GetComponent<PlayerManager> ().wantToLogIn ();
					return;
				} else {
					if (this.GetComponent<MenuControl> ().isShowingClientLogInPanel) {
						this.GetComponent<ClientManager> ().wantToLogIn ();
					}
				}
			}

			// Enter on a button
			if (EventSystem.current.currentSelectedGameObject.GetComponent<Button> () != null) {
				// Enter on a focused button fires its onClick, just as a click would.
				EventSystem.current.currentSelectedGameObject.GetComponent<Button> ().onClick.Invoke ();
			}
		}
	}

	/// <summary>
	/// Sets both lock icons of each purchasable or unlockable character from its Preferences flag:
	/// bull for jason, horse for juny, frog for ingy, pig for dan.
	/// </summary>
	public void majCadenasJoueurs(){
		if (Preferences.Instance.bullUnlocked) {
			jason.sprite = spriteUnlocked;
			jasonM.sprite = spriteUnlocked;

		} else {
			jasonM.sprite = spriteLocked;
			jason.sprite = spriteLocked;
		}

		if (Preferences.Instance.horseUnlocked) {
			juny.sprite = spriteUnlocked;
			junyM.sprite = spriteUnlocked;

		} else {
			juny.sprite = spriteLocked;
			junyM.sprite = spriteLocked;
		}

		if (Preferences.Instance.frogUnlocked) {
			ingy.sprite = spriteUnlocked;
			ingyM.sprite = spriteUnlocked;

		} else {
			ingyM.sprite = spriteLocked;
			ingy.sprite = spriteLocked;
		}

		if (Preferences.Instance.pigUnlocked) {
			dan.sprite = spriteUnlocked;
			danM.sprite = spriteUnlocked;

		} else {
			dan.sprite = spriteLocked;
			danM.sprite = spriteLocked;
		}
	}

	public void majDistancesNiveau(){
		// In riding mode each label shows a cycling distance about 2.5 times the running distance,
		// for example 400 becomes "1k". This is the same table as running2CyclingDst.
		if (Preferences.Instance.ridingMode) {
			texteNiveau [0].text = "250m";
			texteNiveau [1].text = "1k";
			texteNiveau [2].text = "2.5k";
			texteNiveau [3].text = "5k";
			texteNiveau [4].text = "12.5k";
			texteNiveau [5].text = "25k";
			texteNiveau [6].text = "53k";
			texteNiveau [7].text = "106k";
		} else {
			texteNiveau [0].text = "100";
			texteNiveau [1].text = "400";
			texteNiveau [2].text = "1000";
			texteNiveau [3].text = "2000";
			texteNiveau [4].text = "5000";
			texteNiveau [5].text = "10000";
			texteNiveau [6].text = "21097";
			texteNiveau [7].text = "42195";
		}

	}

	/// <summary>
	/// Sets the grey mask of each locked character, on both button sets, to full opacity. Masks of
	/// unlocked characters are left as they are. Index pairs match majCouleurPlayer: horse 3/10,
	/// bull 4/11, frog 5/12, pig 6/13.
	/// </summary>
	public void majMasquesGris(){
		float alphaMasque = 1.0f;

		if (!Preferences.Instance.horseUnlocked) {
			masquesGrisPlayer[3].color = new Color(masquesGrisPlayer[3].color.r,masquesGrisPlayer[3].color.g,masquesGrisPlayer[3].color.b,alphaMasque);
			masquesGrisPlayer[10].color = new Color(masquesGrisPlayer[10].color.r,masquesGrisPlayer[10].color.g,masquesGrisPlayer[10].color.b,alphaMasque);
		}
		if (!Preferences.Instance.bullUnlocked) {
			masquesGrisPlayer[4].color = new Color(masquesGrisPlayer[4].color.r,masquesGrisPlayer[4].color.g,masquesGrisPlayer[4].color.b,alphaMasque);
			masquesGrisPlayer[11].color = new Color(masquesGrisPlayer[11].color.r,masquesGrisPlayer[11].color.g,masquesGrisPlayer[11].color.b,alphaMasque);
		}

		if (!Preferences.Instance.frogUnlocked) {
			masquesGrisPlayer[5].color = new Color(masquesGrisPlayer[5].color.r,masquesGrisPlayer[5].color.g,masquesGrisPlayer[5].color.b,alphaMasque);
			masquesGrisPlayer[12].color = new Color(masquesGrisPlayer[12].color.r,masquesGrisPlayer[12].color.g,masquesGrisPlayer[12].color.b,alphaMasque);
		}

		if (!Preferences.Instance.pigUnlocked) {
			masquesGrisPlayer[6].color = new Color(masquesGrisPlayer[6].color.r,masquesGrisPlayer[6].color.g,masquesGrisPlayer[6].color.b,alphaMasque);
			masquesGrisPlayer[13].color = new Color(masquesGrisPlayer[13].color.r,masquesGrisPlayer[13].color.g,masquesGrisPlayer[13].color.b,alphaMasque);
		}

	}

	/// <summary>
	/// Paints the eight distance lock icons and grey masks for the current level type.
	/// Single-player and multiplayer follow separate rules. It calls majMasquesGris first, so
	/// character masks are refreshed at the same time.
	/// </summary>
	public void majCadenasNiveau(){
		float alphaMasque = 1.0f;
		float semiAlphaMasque = 0.5f;

		majMasquesGris ();

		// Distances 21097 and 42195 get fully opaque masks first. No branch below in single-player
		// mode changes them again.
		masquesGrisDistances[6].color = new Color(masquesGrisDistances[6].color.r,masquesGrisDistances[6].color.g,masquesGrisDistances[6].color.b,alphaMasque);
		masquesGrisDistances[7].color = new Color(masquesGrisDistances[7].color.r,masquesGrisDistances[7].color.g,masquesGrisDistances[7].color.b,alphaMasque);


		if ( ! RetainedUserPicksScript.Instance.multiplayerGame ) {

			// With a full licence every single-player lock icon opens. Masks 0-5 keep whatever
			// colour they already had.
			if (Preferences.Instance.licencePurchased) {
				for (int i = 0; i < imageCadenasNiveau.Length; i++) {
					imageCadenasNiveau [i].sprite = spriteUnlocked;
				}
			} else {
				// Without a licence, 100 and 400 are always open. How many more distances open
				// depends on the level type: Space and Castle open none, Trail and Steeple open
				// 1000, and Track opens 1000 and 2000.
				masquesGrisDistances [0].color = Preferences.Instance.CouleurGris;
				masquesGrisDistances [1].color = Preferences.Instance.CouleurGris;

				imageCadenasNiveau [0].sprite = spriteUnlocked;
				imageCadenasNiveau [1].sprite = spriteUnlocked;

				if (Preferences.Instance.levelType.Equals ("Space") || Preferences.Instance.levelType.Equals ("Castle")) {
					imageCadenasNiveau [2].sprite = spriteLocked;
					imageCadenasNiveau [3].sprite = spriteLocked;
					imageCadenasNiveau [4].sprite = spriteLocked;
					imageCadenasNiveau [5].sprite = spriteLocked;
					imageCadenasNiveau [6].sprite = spriteLocked;
					imageCadenasNiveau [7].sprite = spriteLocked;

					masquesGrisDistances [2].color = Preferences.Instance.CouleurGrisLocked;
					masquesGrisDistances [3].color = Preferences.Instance.CouleurGrisLocked;
					masquesGrisDistances [4].color = Preferences.Instance.CouleurGrisLocked;
					masquesGrisDistances [5].color = Preferences.Instance.CouleurGrisLocked;

				} else if (Preferences.Instance.levelType.Equals ("Trail") || Preferences.Instance.levelType.Equals ("Steeple")) {
					imageCadenasNiveau [2].sprite = spriteUnlocked;
					imageCadenasNiveau [3].sprite = spriteLocked;
					imageCadenasNiveau [4].sprite = spriteLocked;
					imageCadenasNiveau [5].sprite = spriteLocked;
					imageCadenasNiveau [6].sprite = spriteLocked;
					imageCadenasNiveau [7].sprite = spriteLocked;

					masquesGrisDistances [2].color = Preferences.Instance.CouleurGris;
					masquesGrisDistances [3].color = Preferences.Instance.CouleurGrisLocked;
					masquesGrisDistances [4].color = Preferences.Instance.CouleurGrisLocked;
					masquesGrisDistances [5].color = Preferences.Instance.CouleurGrisLocked;


				} else { // Track
					imageCadenasNiveau [2].sprite = spriteUnlocked;
					imageCadenasNiveau [3].sprite = spriteUnlocked;
					imageCadenasNiveau [4].sprite = spriteLocked;
					imageCadenasNiveau [5].sprite = spriteLocked;
					imageCadenasNiveau [6].sprite = spriteLocked;
					imageCadenasNiveau [7].sprite = spriteLocked;

					masquesGrisDistances [2].color = Preferences.Instance.CouleurGris;
					masquesGrisDistances [3].color = Preferences.Instance.CouleurGris;
					masquesGrisDistances [4].color = Preferences.Instance.CouleurGrisLocked;
					masquesGrisDistances [5].color = Preferences.Instance.CouleurGrisLocked;

				}
			}
		} else {
			// In multiplayer every mask first becomes fully opaque. The branches below then set
			// available distances to half alpha (0.5).
			for (int indMasque = 0; indMasque < masquesGrisDistances.Length; indMasque++) {
				masquesGrisDistances[indMasque].color = new Color(masquesGrisDistances[indMasque].color.r,masquesGrisDistances[indMasque].color.g,masquesGrisDistances[indMasque].color.b,alphaMasque);
			}

			// validiteMultiplayer is compared in milliseconds on the DateTime tick scale, because
			// ticks are 100 ns and dividing by 10000 gives milliseconds. A value equal to now +
			// 86,400,000 keeps the pass valid for one more day.
			if ( Preferences.Instance.validiteMultiplayer >= DateTime.Now.Ticks/10000 || Preferences.Instance.abonnementMultiplayerEnCours) { 
				// The mask opacity follows the same per-type table as single player, but only a
				// licence opens every mask. PRO alone does not change the masks.
				if (Preferences.Instance.licencePurchased) {
					for (int indMasque = 0; indMasque < masquesGrisDistances.Length; indMasque++) {
						masquesGrisDistances[indMasque].color = new Color(masquesGrisDistances[indMasque].color.r,masquesGrisDistances[indMasque].color.g,masquesGrisDistances[indMasque].color.b,semiAlphaMasque);
					}
				} else {
					masquesGrisDistances [0].color = new Color(masquesGrisDistances[0].color.r,masquesGrisDistances[0].color.g,masquesGrisDistances[0].color.b,semiAlphaMasque);
					masquesGrisDistances [1].color = new Color(masquesGrisDistances[1].color.r,masquesGrisDistances[1].color.g,masquesGrisDistances[1].color.b,semiAlphaMasque);

					if (Preferences.Instance.levelType.Equals ("Space") || Preferences.Instance.levelType.Equals ("Castle")) {
						masquesGrisDistances [2].color = new Color(masquesGrisDistances[2].color.r,masquesGrisDistances[2].color.g,masquesGrisDistances[2].color.b,alphaMasque);
						masquesGrisDistances [3].color = new Color(masquesGrisDistances[3].color.r,masquesGrisDistances[3].color.g,masquesGrisDistances[3].color.b,alphaMasque);
						masquesGrisDistances [4].color = new Color(masquesGrisDistances[4].color.r,masquesGrisDistances[4].color.g,masquesGrisDistances[4].color.b,alphaMasque);
						masquesGrisDistances [5].color = new Color(masquesGrisDistances[5].color.r,masquesGrisDistances[5].color.g,masquesGrisDistances[5].color.b,alphaMasque);
					} else if (Preferences.Instance.levelType.Equals ("Trail") || Preferences.Instance.levelType.Equals ("Steeple")) {
						masquesGrisDistances [2].color = new Color(masquesGrisDistances[2].color.r,masquesGrisDistances[2].color.g,masquesGrisDistances[2].color.b,semiAlphaMasque);
						masquesGrisDistances [3].color = new Color(masquesGrisDistances[3].color.r,masquesGrisDistances[3].color.g,masquesGrisDistances[3].color.b,alphaMasque);
						masquesGrisDistances [4].color = new Color(masquesGrisDistances[4].color.r,masquesGrisDistances[4].color.g,masquesGrisDistances[4].color.b,alphaMasque);
						masquesGrisDistances [5].color = new Color(masquesGrisDistances[5].color.r,masquesGrisDistances[5].color.g,masquesGrisDistances[5].color.b,alphaMasque);
					} else { // Track
						masquesGrisDistances [2].color = new Color(masquesGrisDistances[2].color.r,masquesGrisDistances[2].color.g,masquesGrisDistances[2].color.b,semiAlphaMasque);
						masquesGrisDistances [3].color = new Color(masquesGrisDistances[3].color.r,masquesGrisDistances[3].color.g,masquesGrisDistances[3].color.b,semiAlphaMasque);
						masquesGrisDistances [4].color = new Color(masquesGrisDistances[4].color.r,masquesGrisDistances[4].color.g,masquesGrisDistances[4].color.b,alphaMasque);
						masquesGrisDistances [5].color = new Color(masquesGrisDistances[5].color.r,masquesGrisDistances[5].color.g,masquesGrisDistances[5].color.b,alphaMasque);
					}
				}
			} else {
				// With no valid pass or subscription, only the 100 distance mask is lightened.
				masquesGrisDistances [0].color = new Color(masquesGrisDistances[0].color.r,masquesGrisDistances[0].color.g,masquesGrisDistances[0].color.b,semiAlphaMasque);
			}

			// For lock icons a PRO user counts as holding both a pass and a licence, unlike in the
			// mask logic above.
			if ( Preferences.Instance.validiteMultiplayer >= DateTime.Now.Ticks/10000 || Preferences.Instance.abonnementMultiplayerEnCours || Preferences.Instance.proVersion) { 
				if (Preferences.Instance.licencePurchased || Preferences.Instance.proVersion) {
					for (int i = 0; i < imageCadenasNiveau.Length; i++) {
						imageCadenasNiveau [i].sprite = spriteUnlocked;
					}
				} else {
					imageCadenasNiveau [0].sprite = spriteUnlocked;
					imageCadenasNiveau [1].sprite = spriteUnlocked;

					if (Preferences.Instance.levelType.Equals ("Space") || Preferences.Instance.levelType.Equals ("Castle")) {
						imageCadenasNiveau [2].sprite = spriteLocked;
						imageCadenasNiveau [3].sprite = spriteLocked;
						imageCadenasNiveau [4].sprite = spriteLocked;
						imageCadenasNiveau [5].sprite = spriteLocked;
						imageCadenasNiveau [6].sprite = spriteLocked;
						imageCadenasNiveau [7].sprite = spriteLocked;
					} else if (Preferences.Instance.levelType.Equals ("Trail") || Preferences.Instance.levelType.Equals ("Steeple")) {
						imageCadenasNiveau [2].sprite = spriteUnlocked;
						imageCadenasNiveau [3].sprite = spriteLocked;
						imageCadenasNiveau [4].sprite = spriteLocked;
						imageCadenasNiveau [5].sprite = spriteLocked;
						imageCadenasNiveau [6].sprite = spriteLocked;
						imageCadenasNiveau [7].sprite = spriteLocked;
					} else { // Track
						imageCadenasNiveau [2].sprite = spriteUnlocked;
						imageCadenasNiveau [3].sprite = spriteUnlocked;
						imageCadenasNiveau [4].sprite = spriteLocked;
						imageCadenasNiveau [5].sprite = spriteLocked;
						imageCadenasNiveau [6].sprite = spriteLocked;
						imageCadenasNiveau [7].sprite = spriteLocked;
					}
				}
			} else {
				// Without any pass, subscription or PRO, only the first distance, 100, shows as
				// unlocked.
				for (int i = 0; i < imageCadenasNiveau.Length; i++) {
					imageCadenasNiveau [i].sprite = spriteLocked;
				}
					imageCadenasNiveau [0].sprite = spriteUnlocked;
				}
			}
		}

	/// <summary>
	/// Maps a running distance string to its cycling label, for example "5000" gives "12.5k". Any
	/// string not in the table gives "unknown".
	/// </summary>
	public string running2CyclingDst(string dst){
		switch (dst) {
		case "100":
			return "250m";
			break;
		case "400":
			return "1k";
			break;
		case "1000":
			return "2.5k";
			break;
		case "2000":
			return "5k";
			break;
		case "5000":
			return "12.5k";
			break;
		case "10000":
			return "25k";
			break;
		case "21097":
			return "53k";
			break;
		case "42195":
			return "106k";
			break;
		default:
			return "unknown";
			break;
		}
	}

	public void majTxtNiveau(){
		// The text is written only when a GameObject named "TxtSelection" is active in the scene.
		// The text itself goes to the txtSelection field.
		if (GameObject.Find ("TxtSelection") != null) {
			if (!Preferences.Instance.ridingMode) {
				// Example in running mode: "Selected : <name> on Track level for 400 m". In riding
				// mode the distance goes through running2CyclingDst and has no " m" suffix.
				txtSelection.GetComponent<Text> ().text = "Selected : " + Preferences.numJoueurToNom (Preferences.Instance.joueurChoisi) + " on " + Preferences.Instance.levelType + " level for " + Preferences.Instance.levelDistance + " m"; 
			} else {
				txtSelection.GetComponent<Text> ().text = "Selected : " + Preferences.numJoueurToNom (Preferences.Instance.joueurChoisi) + " on " + Preferences.Instance.levelType + " level for " + running2CyclingDst(Preferences.Instance.levelDistance);
			}
		}
	}
	
	/// <summary>
	/// Handles timed actions: the delayed scene load, the login timeout and the automatic restart.
	/// Inside FixedUpdate, Time.deltaTime gives the fixed step, so with 0.02 s steps the 0.2 s load
	/// delay takes about 11 steps.
	/// </summary>
	public void FixedUpdate () {
		// On a TV, a lost focus is given back to the main menu button so remote navigation always
		// has a selected element.
		if ( estSurTV ) {
			if( EventSystem.current.currentSelectedGameObject == null ) {
				StartCoroutine (GetComponent<MenuControl>().selectSelectable (GetComponent<MenuControl>().mainMenuSelectedButton));
			}
		}
		if ( ! actionDemarrageRealisee ) {
			actionDemarrageRealisee = true;
		}

		// A scene loads only when a name has been built and launchGame has asked for it.
		if ( !niveauACharger.Equals(String.Empty) ) {
			if (demarrerJeu) {
				compteur += Time.deltaTime;
				// Once more than 0.2 s has built up, the scene is loaded. The delay gives the
				// loading panel shown by launchGame time to appear first.
				if ( compteur > 0.2f ) {
					UnityEngine.SceneManagement.SceneManager.LoadScene( niveauACharger );
					demarrerJeu = false;
				}
			}
		}

		if (mAuthenticating) {
			timeLogin += Time.deltaTime;

			// After 40 s without a callback, the attempt is abandoned. The loading panel is
			// hidden, the impossible-sign-in panel is shown, the menu goes offline and the account
			// is reset. timeLogin goes back to 0 for the next attempt.
			if (timeLogin > loginTimeout) {
				if (GameObject.Find ("Interface").GetComponent<MenuControl> ().googleLoadingOn) {
					GameObject.Find ("Interface").GetComponent<MenuControl> ().hideGoogleLoadingPanel ();
				}
				GameObject.Find ("Interface").GetComponent<MenuControl> ().showToggleGoogleImpossiblePanel ();
				wantToStayOffline = true;
				timeLogin = 0f;
				mAuthenticating = false;
				resetAccount ();
			}
		}

		// Preferences.redemarrer asks for an automatic replay. After 0.5 s the flag and counter
		// are cleared and onPlayGame runs as if Play had been pressed.
		if (Preferences.Instance.redemarrer) {
			compteur += Time.deltaTime;
			if (compteur > 0.5f) {
				compteur = 0f;
				Preferences.Instance.redemarrer = false;
				onPlayGame();
			}
		}
	}

	// New Lobby Stuffs
	public void SetLobbyStatusMessage(string message) {
		_lobbyMessage = message;
	}
	
	public void HideLobby() {
		_lobbyMessage = string.Empty;
		_showLobbyDialog = false;
	}
	
	public void OnGUI() {
		if (_showLobbyDialog) {
			GUI.skin = guiSkin;
			// The box spans the middle half of the screen width and runs from 40% to 90% of its
			// height. On 1920x1080 that is x 480, y 432, size 960x540.
			GUI.Box(new Rect(Screen.width * 0.25f, Screen.height * 0.4f
				, Screen.width * 0.5f, Screen.height * 0.5f),
				_lobbyMessage);
		}
	}

	
	/// <summary>
	/// Each character selector checks Preferences.joueurUnlocked with a fixed number: boy 0, bull
	/// 1, cow 2, horse 3, pig 4, sheep 5, frog 6. If unlocked, it stores that number, refreshes the
	/// text and highlight, and in multiplayer pushes the change through PUNMenu.
	/// </summary>
	public void selectBoy(){
		if ( Preferences.joueurUnlocked ( 0 )) {
			Preferences.Instance.joueurChoisi = 0;
			majTxtNiveau ();
			majCouleurPlayer ();
			if ( RetainedUserPicksScript.Instance.multiplayerGame ) {
				this.GetComponent<PUNMenu>().multiplayerCharacterUpdate();
			}
		} else {
			// A locked character shows a locked-info message, checked for null first. Horse, pig
			// and frog have their own messages, and the bull opens the Jason panel instead.
			if (GameObject.Find ("Interface").GetComponent<MenuControl> () != null) {
				GameObject.Find ("Interface").GetComponent<MenuControl> ().infoPlayerLocked ();
			}
		}
	}
	
	public void selectCow(){
		if ( Preferences.joueurUnlocked ( 2 )) {
			Preferences.Instance.joueurChoisi = 2;
			majTxtNiveau ();
			majCouleurPlayer ();
			if ( RetainedUserPicksScript.Instance.multiplayerGame ) {
				this.GetComponent<PUNMenu>().multiplayerCharacterUpdate();
			}
		} else {
			if (GameObject.Find ("Interface").GetComponent<MenuControl> () != null) {
				GameObject.Find ("Interface").GetComponent<MenuControl> ().infoPlayerLocked ();
			}
		}
	}

	public void selectHorse(){
		if ( Preferences.joueurUnlocked ( 3 )) {
			Preferences.Instance.joueurChoisi = 3;
			majTxtNiveau ();
			majCouleurPlayer ();
			if ( RetainedUserPicksScript.Instance.multiplayerGame ) {
				this.GetComponent<PUNMenu>().multiplayerCharacterUpdate();
			}
		} else {
			if (GameObject.Find ("Interface").GetComponent<MenuControl> () != null) {
				GameObject.Find ("Interface").GetComponent<MenuControl> ().infoJunyLocked ();
			}
		}
	}

	public void selectSheep(){
		if ( Preferences.joueurUnlocked ( 5 )) {
			Preferences.Instance.joueurChoisi = 5;
			majTxtNiveau ();
			majCouleurPlayer ();
			if ( RetainedUserPicksScript.Instance.multiplayerGame ) {
				this.GetComponent<PUNMenu>().multiplayerCharacterUpdate();
			}
		} else {
			if (GameObject.Find ("Interface").GetComponent<MenuControl> () != null) {
				GameObject.Find ("Interface").GetComponent<MenuControl> ().infoPlayerLocked ();
			}
		}
	}

	public void selectPig(){
		if ( Preferences.joueurUnlocked ( 4 )) {
			Preferences.Instance.joueurChoisi = 4;
			majTxtNiveau ();
			majCouleurPlayer ();
			if ( RetainedUserPicksScript.Instance.multiplayerGame ) {
				this.GetComponent<PUNMenu>().multiplayerCharacterUpdate();
			}
		} else {
			if (GameObject.Find ("Interface").GetComponent<MenuControl> () != null) {
				GameObject.Find ("Interface").GetComponent<MenuControl> ().infoDanLocked ();
			}
		}
	}

	public void selectBull(){
		if ( Preferences.joueurUnlocked ( 1 )) {
			Preferences.Instance.joueurChoisi = 1;
			majTxtNiveau ();
			majCouleurPlayer ();
			if ( RetainedUserPicksScript.Instance.multiplayerGame ) {
				this.GetComponent<PUNMenu>().multiplayerCharacterUpdate();
			}
		} else {
			if (GameObject.Find ("Interface").GetComponent<MenuControl> () != null) {
				GameObject.Find ("Interface").GetComponent<MenuControl> ().showJasonPanel ();
			}
		}
	}

	public void selectFrog(){
		if ( Preferences.joueurUnlocked ( 6 )) {
			Preferences.Instance.joueurChoisi = 6;
			majTxtNiveau ();
			majCouleurPlayer ();
			if ( RetainedUserPicksScript.Instance.multiplayerGame ) {
				this.GetComponent<PUNMenu>().multiplayerCharacterUpdate();
			}
		} else {
			if (GameObject.Find ("Interface").GetComponent<MenuControl> () != null) {
				GameObject.Find ("Interface").GetComponent<MenuControl> ().infoIngyLocked ();
			}
		}
	}

	/// <summary>
	/// Paints all fourteen character buttons grey, then the chosen one and its mirror (index + 7)
	/// blue. The mapping from joueurChoisi to button index is 0→0, 1→4, 2→1, 3→3, 4→6, 5→2, 6→5.
	/// Any other value keeps the pair last assigned above, 6 and 13.
	/// </summary>
	public void majCouleurPlayer(){
		GameObject p1 = playerButtons [0];
		GameObject m1 = playerButtons [7];

		p1.GetComponent<Image> ().color = Preferences.Instance.CouleurGris;
		m1.GetComponent<Image> ().color = Preferences.Instance.CouleurGris;

		p1 = playerButtons [1];
		m1 = playerButtons [8];

		p1.GetComponent<Image> ().color = Preferences.Instance.CouleurGris;
		m1.GetComponent<Image> ().color = Preferences.Instance.CouleurGris;

		p1 = playerButtons [2];
		m1 = playerButtons [9];

		p1.GetComponent<Image> ().color = Preferences.Instance.CouleurGris;
		m1.GetComponent<Image> ().color = Preferences.Instance.CouleurGris;

		p1 = playerButtons [3];
		m1 = playerButtons [10];

		p1.GetComponent<Image> ().color = Preferences.Instance.CouleurGris;
		m1.GetComponent<Image> ().color = Preferences.Instance.CouleurGris;

		p1 = playerButtons [4];
		m1 = playerButtons [11];

		p1.GetComponent<Image> ().color = Preferences.Instance.CouleurGris;
		m1.GetComponent<Image> ().color = Preferences.Instance.CouleurGris;

		p1 = playerButtons [5];
		m1 = playerButtons [12];

		p1.GetComponent<Image> ().color = Preferences.Instance.CouleurGris;
		m1.GetComponent<Image> ().color = Preferences.Instance.CouleurGris;

		p1 = playerButtons [6];
		m1 = playerButtons [13];

		p1.GetComponent<Image> ().color = Preferences.Instance.CouleurGris;
		m1.GetComponent<Image> ().color = Preferences.Instance.CouleurGris;

		switch (Preferences.Instance.joueurChoisi) {
		case 0:
			p1 = playerButtons [Preferences.Instance.joueurChoisi];
			m1 = playerButtons [Preferences.Instance.joueurChoisi + 7];
			break;
		case 1:
			p1 = playerButtons [4];
			m1 = playerButtons [11];
			break;
		case 2:
			p1 = playerButtons [1];
			m1 = playerButtons [8];
			break;
		case 3:
			p1 = playerButtons [3];
			m1 = playerButtons [10];
			break;
		case 4:
			p1 = playerButtons [6];
			m1 = playerButtons [13];
			break;
		case 5:
			p1 = playerButtons [2];
			m1 = playerButtons [9];
			break;
		case 6:
			p1 = playerButtons [5];
			m1 = playerButtons [12];
			break;
		}
		p1.GetComponent<Image>().color = Preferences.Instance.CouleurBleu;
		m1.GetComponent<Image> ().color = Preferences.Instance.CouleurBleu;
	}
	
	/// <summary>
	/// Level type selectors store the type and reset the distance: 400 in single player, 100 in
	/// multiplayer. Track is never gated by multiplayerOk, while the other four types show the buy
	/// panel when multiplayer is not allowed. If the distance selector refuses, levelDistance keeps
	/// its earlier value together with the new type.
	/// </summary>
	public void selectTrack(){
		Preferences.Instance.levelType = "Track";
		if ( ! RetainedUserPicksScript.Instance.multiplayerGame ) {
			select400();
		} else {
			select100();
		}
		// All four painters run after the type change, so text, lock icons, level highlight and
		// distance highlight stay in step.
		majTxtNiveau ();
		majCadenasNiveau ();
		majCouleursLevel ();
		majCouleursDistance();
	}
	
	public void selectSteeple(){
		if ( RetainedUserPicksScript.Instance.multiplayerGame && ! Preferences.multiplayerOk() ) {
			this.GetComponent<MenuControl>().showMultiplayerBuyInvitePanel();
		} else {
			Preferences.Instance.levelType = "Steeple";
			if ( ! RetainedUserPicksScript.Instance.multiplayerGame ) {
				select400();
			} else {
				select100();
			}
			majTxtNiveau ();
			majCadenasNiveau ();
			majCouleursLevel ();
			majCouleursDistance();
		}
	}
	
	public void selectTrail(){
		if ( RetainedUserPicksScript.Instance.multiplayerGame && ! Preferences.multiplayerOk() ) {
			this.GetComponent<MenuControl>().showMultiplayerBuyInvitePanel();
		} else {
			Preferences.Instance.levelType = "Trail";
			if ( ! RetainedUserPicksScript.Instance.multiplayerGame ) {
				select400();
			} else {
				select100();
			}
			majTxtNiveau ();
			majCadenasNiveau ();
			majCouleursLevel ();
			majCouleursDistance();
		}
	}

	public void selectCastle(){
		if ( RetainedUserPicksScript.Instance.multiplayerGame && ! Preferences.multiplayerOk() ) {
			this.GetComponent<MenuControl>().showMultiplayerBuyInvitePanel();
		} else {
			Preferences.Instance.levelType = "Castle";
			if ( ! RetainedUserPicksScript.Instance.multiplayerGame ) {
				select400();
			} else {
				select100();
			}
			majTxtNiveau ();
			majCadenasNiveau ();
			majCouleursLevel ();
			majCouleursDistance();
		}
	}

	public void selectSpace(){
		if ( RetainedUserPicksScript.Instance.multiplayerGame && ! Preferences.multiplayerOk() ) {
			this.GetComponent<MenuControl>().showMultiplayerBuyInvitePanel();
		} else {
			Preferences.Instance.levelType = "Space";
			if ( ! RetainedUserPicksScript.Instance.multiplayerGame ) {
				select400();
			} else {
				select100();
			}
			majTxtNiveau ();
			majCadenasNiveau ();
			majCouleursLevel ();
			majCouleursDistance();
		}
	}

	/// <summary>
	/// Greys the five level-type buttons found by name, then paints blue the one whose GameObject
	/// name equals levelType. levelType must therefore match one of those scene object names.
	/// </summary>
	public void majCouleursLevel(){
		GameObject g = GameObject.Find ("Track");
		g.GetComponent<Image> ().color = Preferences.Instance.CouleurGris;

		g = GameObject.Find ("Steeple");
		g.GetComponent<Image> ().color = Preferences.Instance.CouleurGris;
		g = GameObject.Find ("Trail");
		g.GetComponent<Image> ().color = Preferences.Instance.CouleurGris;

		g = GameObject.Find ("Castle");
		g.GetComponent<Image> ().color = Preferences.Instance.CouleurGris;

		g = GameObject.Find ("Space");
		g.GetComponent<Image> ().color = Preferences.Instance.CouleurGris;

		g = GameObject.Find (Preferences.Instance.levelType);
		g.GetComponent<Image> ().color = Preferences.Instance.CouleurBleu;
	}

	
	
	/// <summary>
	/// Distance selectors check multiplayer access first, then whether the level, keyed as type +
	/// distance (for example "Trail100"), is unlocked. For 100 only, Track is exempt from the
	/// multiplayer check.
	/// </summary>
	public void select100(){
		if ( RetainedUserPicksScript.Instance.multiplayerGame && ! Preferences.multiplayerOk() && Preferences.Instance.levelType != "Track") {
			this.GetComponent<MenuControl>().showMultiplayerBuyInvitePanel();
		} else if (Preferences.levelUnlocked (Preferences.Instance.levelType + "100")) {
			Preferences.Instance.levelDistance = "100";
			majTxtNiveau ();
			majCouleursDistance();
		} else {
			if (GameObject.Find ("Interface").GetComponent<MenuControl> () != null) {
				// A licence or PRO owner who still finds a level locked gets an "under
				// development" message. Everyone else gets the locked-item info.
				if (Preferences.Instance.licencePurchased || Preferences.Instance.proVersion) {
					GameObject.Find ("Interface").GetComponent<MenuControl> ().afficheInfo ("Level is currently under development !");
				} else {
					GameObject.Find ("Interface").GetComponent<MenuControl> ().infoItemLocked ();
				}
			}
		}
	}
	
	/// <summary>
	/// Same flow as select100, but with no Track exemption and no null check on MenuControl.
	/// </summary>
	public void select400(){
		if ( RetainedUserPicksScript.Instance.multiplayerGame && ! Preferences.multiplayerOk() ) {
			this.GetComponent<MenuControl>().showMultiplayerBuyInvitePanel();
		} else if (Preferences.levelUnlocked (Preferences.Instance.levelType + "400")) {
			Preferences.Instance.levelDistance = "400";
			majTxtNiveau ();
			majCouleursDistance();
		} else {
			if ( Preferences.Instance.licencePurchased || Preferences.Instance.proVersion) {
				GameObject.Find ("Interface").GetComponent<MenuControl> ().afficheInfo ("Level is currently under development !");
			}  else {
				GameObject.Find ("Interface").GetComponent<MenuControl> ().infoItemLocked ();
			}
		}
	}
	
	public void select1000(){
		if ( RetainedUserPicksScript.Instance.multiplayerGame && ! Preferences.multiplayerOk() ) {
			this.GetComponent<MenuControl>().showMultiplayerBuyInvitePanel();
		} else if (Preferences.levelUnlocked (Preferences.Instance.levelType + "1000")) {
			Preferences.Instance.levelDistance = "1000";
			majTxtNiveau ();
			majCouleursDistance();
		} else {
			if ( Preferences.Instance.licencePurchased || Preferences.Instance.proVersion) {
				GameObject.Find ("Interface").GetComponent<MenuControl> ().afficheInfo ("Level is currently under development !");
			}  else {
				GameObject.Find ("Interface").GetComponent<MenuControl> ().infoItemLocked ();
			}
		}
	}
	
	public void select2000(){
		if ( RetainedUserPicksScript.Instance.multiplayerGame && ! Preferences.multiplayerOk() ) {
			this.GetComponent<MenuControl>().showMultiplayerBuyInvitePanel();
		} else if (Preferences.levelUnlocked (Preferences.Instance.levelType + "2000")) {
			Preferences.Instance.levelDistance = "2000";
			majTxtNiveau ();
			majCouleursDistance();
		} else {
			if ( Preferences.Instance.licencePurchased || Preferences.Instance.proVersion) {
				GameObject.Find ("Interface").GetComponent<MenuControl> ().afficheInfo ("Level is currently under development !");
			}  else {
				GameObject.Find ("Interface").GetComponent<MenuControl> ().infoItemLocked ();
			}
		}
	}
	
	public void select5000(){
		if ( RetainedUserPicksScript.Instance.multiplayerGame && ! Preferences.multiplayerOk() ) {
			this.GetComponent<MenuControl>().showMultiplayerBuyInvitePanel();
		} else if (Preferences.levelUnlocked (Preferences.Instance.levelType + "5000")) {
			Preferences.Instance.levelDistance = "5000";
			majTxtNiveau ();
			majCouleursDistance();
		} else {
			if ( Preferences.Instance.licencePurchased || Preferences.Instance.proVersion) {
				GameObject.Find ("Interface").GetComponent<MenuControl> ().afficheInfo ("Level is currently under development !");
			}  else {
				GameObject.Find ("Interface").GetComponent<MenuControl> ().infoItemLocked ();
			}
		}
	}
	
	public void select10000(){
		if ( RetainedUserPicksScript.Instance.multiplayerGame && ! Preferences.multiplayerOk() ) {
			this.GetComponent<MenuControl>().showMultiplayerBuyInvitePanel();
		} else if (Preferences.levelUnlocked (Preferences.Instance.levelType + "10000")) {
			Preferences.Instance.levelDistance = "10000";
			majTxtNiveau ();
			majCouleursDistance();
		} else {
			if ( Preferences.Instance.licencePurchased || Preferences.Instance.proVersion) {
				GameObject.Find ("Interface").GetComponent<MenuControl> ().afficheInfo ("Level is currently under development !");
			}  else {
				GameObject.Find ("Interface").GetComponent<MenuControl> ().infoItemLocked ();
			}
		}
	}
	
	public void select21097(){
		if ( RetainedUserPicksScript.Instance.multiplayerGame && ! Preferences.multiplayerOk() ) {
			this.GetComponent<MenuControl>().showMultiplayerBuyInvitePanel();
		} else if (Preferences.levelUnlocked (Preferences.Instance.levelType + "21097")) {
			Preferences.Instance.levelDistance = "21097";
			majTxtNiveau ();
			majCouleursDistance();
		} else {
			if ( Preferences.Instance.licencePurchased || Preferences.Instance.proVersion) {
				GameObject.Find ("Interface").GetComponent<MenuControl> ().afficheInfo ("Level is currently under development !");
			}  else {
				GameObject.Find ("Interface").GetComponent<MenuControl> ().infoItemLocked ();
			}
		}
	}
	
	public void select42195(){
		if ( RetainedUserPicksScript.Instance.multiplayerGame && ! Preferences.multiplayerOk() ) {
			this.GetComponent<MenuControl>().showMultiplayerBuyInvitePanel();
		} else if (Preferences.levelUnlocked (Preferences.Instance.levelType + "42195")) {
			Preferences.Instance.levelDistance = "42195";
			majTxtNiveau ();
			majCouleursDistance();
		} else {
			if ( Preferences.Instance.licencePurchased || Preferences.Instance.proVersion) {
				GameObject.Find ("Interface").GetComponent<MenuControl> ().afficheInfo ("Level is currently under development !");
			}  else {
				GameObject.Find ("Interface").GetComponent<MenuControl> ().infoItemLocked ();
			}
		}
	}

	/// <summary>
	/// Greys all eight distance buttons, then paints blue the one matching levelDistance.
	/// </summary>
	public void majCouleursDistance(){
		GameObject g = d100;
		g.GetComponent<Image> ().color = Preferences.Instance.CouleurGris;

		g = d400;
		g.GetComponent<Image> ().color = Preferences.Instance.CouleurGris;
		g = d1000;
		g.GetComponent<Image> ().color = Preferences.Instance.CouleurGris;

		g = d2000;
		g.GetComponent<Image> ().color = Preferences.Instance.CouleurGris;

		g = d5000;
		g.GetComponent<Image> ().color = Preferences.Instance.CouleurGris;

		g = d10000;
		g.GetComponent<Image> ().color = Preferences.Instance.CouleurGris;

		g = d21097;
		g.GetComponent<Image> ().color = Preferences.Instance.CouleurGris;

		g = d42195;
		g.GetComponent<Image> ().color = Preferences.Instance.CouleurGris;

		// levelDistance must parse as an int; other text throws FormatException. A number outside
		// the eight cases leaves g on d42195, the last button assigned above, which then turns
		// blue.
		switch (int.Parse(Preferences.Instance.levelDistance)) {
		case 100:
			g = d100;
			break;
		case 400:
			g = d400;
			break;
		case 1000:
			g = d1000;
			break;
		case 2000:
			g = d2000;
			break;
		case 5000:
			g = d5000;
			break;
		case 10000:
			g = d10000;
			break;
		case 21097:
			g = d21097;
			break;
		case 42195:
			g = d42195;
			break;
		}

		g.GetComponent<Image> ().color = Preferences.Instance.CouleurBleu;
	}

}
