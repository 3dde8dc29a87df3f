/*
 * Links the game's menus to Google Play Games services and Play Store billing. It keeps a binary
 * cloud save in sync with the shared Preferences singleton, reports leaderboard scores and
 * achievements, and applies purchases paid with coins or real money. Saving runs SaveToCloud, then
 * SavedGameOpened (which packs a fixed 49-byte record), then SavedGameWritten. Loading runs
 * LoadFromCloud, SavedGameOpenedLoad, SavedGameLoaded, then ProcessCloudData. The mSaving flag
 * tells the shared open callback whether to write or read, and writes are refused until
 * Preferences.Instance.savedGameLoaded is true, so the cloud copy is always read before it is
 * overwritten.
 */
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using SA.Android.Vending.Billing;
using SA.Android.Utilities;
using SA.Foundation.Templates;

/// <summary>
/// Expects MenuControl, PlayerManager and Niveau components on the same GameObject. It also looks
/// up the objects named Interface and Parametres, and the Player-tagged object, by name each time
/// they are needed.
/// </summary>
public class NiveauGoogle : MonoBehaviour {
	#region public methods

	/// <summary>
	/// Set to true by SaveToCloud and to false by LoadFromCloud. SavedGameOpened and
	/// SavedGameSelected read it to choose between writing and reading, so whichever of those two
	/// calls ran last decides what the next open does.
	/// </summary>
	private bool mSaving;

	private System.TimeSpan mPlayingTime;
	/// <summary>
	/// Optional labels for the coin and bomb counts; majAffichage skips each one that is not
	/// assigned.
	/// </summary>
	public Text nbPieces;
	public Text nbBombes;

	private void Start()
	{
		// Starts in reading mode, so an open that happens before any SaveToCloud call only reads.
		mSaving = false;
	}

	public void SavedGameWritten (SavedGameRequestStatus status, ISavedGameMetadata game) 
	{
		// The end-of-game marker is flagged as handled whatever the status; the status only
		// changes which message is logged.
		if (GameObject.Find ("Interface").GetComponent<MainMenuControl> () != null && GameObject.Find ("Interface").GetComponent<MainMenuControl> ().temoinFinJeu != null ) {
			// la variable googleSaved du temoin signifiant qu'on a pris en compte la fin du jeu car il n'y a pas eu d'erreur lors de la sauvegarde
			GameObject.Find ("Interface").GetComponent<MainMenuControl> ().temoinFinJeu.googleSaved = true;
		}
		if (status == SavedGameRequestStatus.Success) 
		{
			Debug.Log ("Game " + game.Description + " written");
		} 
		else 
		{
			Debug.LogWarning ("Error saving game: " + status);
		}
	}

	public void nbPiecesIncrease() {
		// Adds one coin in memory only; nothing is saved or redrawn here.
		Preferences.Instance.nbPieces = Preferences.Instance.nbPieces + 1;
	}

	/// <summary>
	/// Extends PRO access by 92 days. The end date is stored as milliseconds since DateTime's
	/// year-one epoch (Ticks divided by TicksPerMillisecond). Nothing happens unless Google is
	/// connected and the save is loaded.
	/// </summary>
	public void addPROPass () {
		int nb_days_added = 92;
		if (Preferences.Instance.googleConnected && Preferences.Instance.savedGameLoaded) {
			// If the pass has lapsed, the 92 days count from now; otherwise they are added to the
			// current end date, so unused days are kept. 92 * 24 * 3600 * 1000 = 7,948,800,000 ms,
			// beyond the int range, which is why the factors are long literals.
			if (Preferences.Instance.validitePRO <= DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond) {
				Preferences.Instance.validitePRO = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond + nb_days_added * 24L * 3600L * 1000L;
				// Raising timePlayedOld by one raises the played time written into the save
				// metadata, which the UseLongestPlaytime conflict strategy compares when the save
				// is reopened.
				Preferences.Instance.timePlayedOld = Preferences.Instance.timePlayedOld + 1;
				SaveToCloud ();
				majAffichage (false);
				GetComponent<MenuControl> ().afficheInfo ("Item successfully bought !");
			} else {
				Preferences.Instance.validitePRO = Preferences.Instance.validitePRO +  nb_days_added * 24L * 3600L * 1000L;
				Preferences.Instance.timePlayedOld = Preferences.Instance.timePlayedOld + 1;
				SaveToCloud ();
				majAffichage (false);
				GetComponent<MenuControl> ().afficheInfo ("Item successfully bought !");
			}
		}
	}

	/// <summary>
	/// Grants 1000 coins, then saves and redraws. Without a connected, loaded save the player only
	/// gets a message.
	/// </summary>
	public void addPieces () {
		if (Preferences.Instance.googleConnected && Preferences.Instance.savedGameLoaded) {
			Preferences.Instance.nbPieces = Preferences.Instance.nbPieces + 1000;
			Preferences.Instance.timePlayedOld = Preferences.Instance.timePlayedOld + 1;
			SaveToCloud ();
			majAffichage (false);
			GetComponent<MenuControl> ().afficheInfo ("Pieces added successfully !");
		} else {
			GetComponent<MenuControl> ().afficheInfo ("You need to be connected to Google Play Game services to be able to buy something with your coins !");
		}
	}

	/// <summary>
	/// Score for one run: f rounded to the nearest integer, plus 2 if first and f is above 1 (or 1
	/// if first otherwise), plus nbImpact. Example: f = 2.6, first = true, nbImpact = 3 gives 3 + 2
	/// + 3 = 8. Math.Round rounds halves to even, so f = 2.5 contributes 2.
	/// </summary>
	public int retourneNbPoints (float f, bool first, int nbImpact) {
		int nbPoints = 0;
		nbPoints = nbPoints + (int) Math.Round ((double) f);

		if (first) {
			if (f > 1f) {
				nbPoints = nbPoints + 2;
			} else {
				nbPoints = nbPoints + 1;
			}
		}

		nbPoints = nbPoints + nbImpact;

		return nbPoints;
	}

	public void majPointsJoueur(float f, bool first, int nbImpact) {
		
		// Widened to long because Social.ReportScore takes a long, and the sum with the stored
		// leaderboard value is computed in long.
		long nbPoints = retourneNbPoints (f, first, nbImpact);

		if (Preferences.Instance.googleConnected && Preferences.Instance.savedGameLoaded) {
			// The leaderboard holds a running total. The player's own entry is fetched
			// (player-centred, one row) so the new points can be added to it before reporting.
			PlayGamesPlatform.Instance.LoadScores(
				"LEADERBOARD_STREET_RUNNERS_ID",
				LeaderboardStart.PlayerCentered,
				1,
				LeaderboardCollection.Public,
				LeaderboardTimeSpan.AllTime,
				(LeaderboardScoreData data) => {
					// With exactly one valid row, the reported score is the old value plus
					// nbPoints. With no row, the player has no entry yet and nbPoints is reported
					// alone. Any other result reports nothing.
					if (data.Valid && data.Scores.Length == 1) {
						// adding points
						Social.ReportScore(nbPoints + data.PlayerScore.value, "LEADERBOARD_STREET_RUNNERS_ID", (bool success) => {
							if(success) {
								Debug.Log("Update Total Score Success");
							}
							else {
								Debug.Log("Update Total Score Fail");
							}
						});


					} else if (data.Scores.Length == 0 ) {
						// creation
						Social.ReportScore(nbPoints, "LEADERBOARD_STREET_RUNNERS_ID", (bool success) => {
							if(success) {
								Debug.Log("Update Total Score Success");
							}
							else {
								Debug.Log("Update Total Score Fail");
							}
						});



					}       
				}); 
		}

	}




	/// <summary>
	/// Reports 100 percent progress, which unlocks the achievement; the callback ignores the
	/// result.
	/// </summary>
	public void UnlockAchievement(string achId){
		Social.ReportProgress(achId, 100.0, (bool success) => {
			// handle success or failure
		});
	}

	/// <summary>
	/// Each distance threshold is tested independently, so a large total unlocks every lower tier
	/// in the same call, and tiers already unlocked are reported again. Secret achievements also
	/// set the matching unlock flag in Preferences.
	/// </summary>
	public void majQuetes() {
		double dstParcourue = Preferences.Instance.dstParcourue;
		if (dstParcourue > 1000) {
			// achievement5k
			UnlockAchievement("ACHIEVEMENT_5KM_ID");
		} 
		if (dstParcourue > 5000) {
			UnlockAchievement("ACHIEVEMENT_10KM_ID");
		}
		if (dstParcourue > 10000) {
			UnlockAchievement("ACHIEVEMENT_20KM_ID");
		}
		if (dstParcourue > 20000) {
			UnlockAchievement("ACHIEVEMENT_HALF_MARATHON_ID");
		}
		if (dstParcourue > 42125) {
			UnlockAchievement("ACHIEVEMENT_MARATHON_ID");
		}

		// pour les quetes secretes
		if (GameObject.Find ("Parametres").GetComponent<Niveau>().numero == 19) {
			// Finishing level number 19 unlocks this achievement and the frog.
			UnlockAchievement("ACHIEVEMENT_NAMIBIAN_DESERT_ID");
			Preferences.Instance.frogUnlocked = true;
		}
			
		// Uses the same threshold as the marathon tier; passing it also unlocks the horse.
		if (dstParcourue > 42125) {
			UnlockAchievement("ACHIEVEMENT_HIDDEN_ID");
			Preferences.Instance.horseUnlocked = true;
		}

		// Level 3 finished with ftempsFinal below 270 unlocks the pig.
		if (GameObject.Find ("Parametres").GetComponent<Niveau> ().numero == 3 
			&& GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerExtras> ().ftempsFinal < 270) {
			UnlockAchievement("ACHIEVEMENT_PIG_ID");
			Preferences.Instance.pigUnlocked = true;
		}

		// Runs only when moonRunTrouve is set and the level has hurdles; the nbHaies > 0 test also
		// keeps the percentage below from dividing by zero.
		if (GameObject.FindGameObjectWithTag("Player").GetComponent<ANT_Mobile_Stride_HR>().moonRunTrouve
			&& GetComponent<Niveau>().nbHaies > 0) {
			// Share of hurdles cleared without contact, rounded. With 20 hurdles and 1 contact:
			// 100 * 19 / 20 = 95, just enough for the hurdle achievement. The product is a float,
			// so no integer division truncates it first.
			int pourcentageHaies = Mathf.RoundToInt (100f * (GetComponent<Niveau> ().nbHaies - GameObject.FindGameObjectWithTag ("Player").GetComponent<PlayerExtras> ().nbContactHaie) / GetComponent<Niveau> ().nbHaies);

			if (pourcentageHaies >= 95) {
				UnlockAchievement ("ACHIEVEMENT_HURDLE_ID");
			}

			// The percentage is also reported as a leaderboard score, but only on the 400 steeple
			// level.
			if (Preferences.Instance.levelType.Equals ("Steeple") && Preferences.Instance.levelDistance.Equals ("400")) {
				Social.ReportScore (pourcentageHaies, "LEADERBOARD_STREET_STEEPLE_400M_ID", (bool success) => {
					if(success) {
						Debug.Log("Update Score Success");
					}
					else {
						Debug.Log("Update Score Fail");
					}
				});
			}

		}
	}

	/// <summary>
	/// Grants 50 bombs after a Play Store pack has been consumed. It does not test the Google
	/// connection itself: SaveToCloud skips the cloud write when not connected, while
	/// savePlayerSettings still runs.
	/// </summary>
	public void addBombPack() {
		Preferences.Instance.nbBombes = Preferences.Instance.nbBombes + 50;
		Preferences.Instance.timePlayedOld = Preferences.Instance.timePlayedOld + 1;
		SaveToCloud ();
		GetComponent<PlayerManager> ().savePlayerSettings ();
		majAffichage (false);
		GetComponent<MenuControl> ().afficheInfo ("Item successfully bought !");
	}

	/// <summary>
	/// Costs 200 coins for 50 bombs; the balance check keeps nbPieces from going negative. The
	/// result is kept through savePlayerSettings; no cloud save starts here.
	/// </summary>
	public void buyBombesPackWithCoins() {
		if (Preferences.Instance.googleConnected && Preferences.Instance.savedGameLoaded) {
			if (Preferences.Instance.nbPieces >= 200) {
				Preferences.Instance.nbPieces = Preferences.Instance.nbPieces - 200;
				Preferences.Instance.nbBombes = Preferences.Instance.nbBombes + 50;

				majAffichage (false);
				GetComponent<MenuControl> ().afficheInfo ("Item successfully bought !");
				GetComponent<PlayerManager> ().savePlayerSettings ();
			} else {
				GetComponent<MenuControl> ().afficheInfo ("Not enough coins to buy this pack !");
			}
		} else {
			GetComponent<MenuControl> ().afficheInfo ("You need to be connected to Google Play Game services to be able to buy something with your coins !");
		}

	}

	/// <summary>
	/// Uses the same lapsed-or-extend rule as addPROPass. Because nbDays is a long, nbDays * 24 *
	/// 3600 * 1000 is computed in long: 366 days gives 31,622,400,000 ms, beyond the int range.
	/// </summary>
	public void addDaysMultiPass(long nbDays) {
		if (Preferences.Instance.googleConnected && Preferences.Instance.savedGameLoaded) {
			if (Preferences.Instance.validiteMultiplayer <= DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond) {
				Preferences.Instance.validiteMultiplayer = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond + nbDays * 24 * 3600 * 1000;

				Preferences.Instance.timePlayedOld = Preferences.Instance.timePlayedOld + 1;

				SaveToCloud ();

				majAffichage (false);
				GetComponent<MenuControl> ().afficheInfo ("Item successfully bought !");
			} else {
				Preferences.Instance.validiteMultiplayer = Preferences.Instance.validiteMultiplayer +  nbDays * 24 * 3600 * 1000;

				Preferences.Instance.timePlayedOld = Preferences.Instance.timePlayedOld + 1;

				SaveToCloud ();

				majAffichage (false);
				GetComponent<MenuControl> ().afficheInfo ("Item successfully bought !");
			}
		}
	}

	public void add1YearMultiPass() {
		addDaysMultiPass (366);		
	}

	public void add6MonthsMultiPass() {
		addDaysMultiPass (183);	
	}

	/// <summary>
	/// Deducts 100 coins first. addDaysMultiPass then repeats the connection test, adds 10 days,
	/// saves and shows the success message.
	/// </summary>
	public void buy10DaysMultiWithCoins() {
		if (Preferences.Instance.googleConnected && Preferences.Instance.savedGameLoaded) {
			if (Preferences.Instance.nbPieces >= 100) {
				Preferences.Instance.nbPieces = Preferences.Instance.nbPieces - 100;

				addDaysMultiPass(10);	
			} else {
				GetComponent<MenuControl> ().afficheInfo ("Not enough coins to buy this pack !");
			}
		} else {
			GetComponent<MenuControl> ().afficheInfo ("You need to be connected to Google Play Game services to be able to buy something with your coins !");
		}	
	}

	/// <summary>
	/// 20 coins buy one bomb. This path saves both locally and to the cloud and bumps timePlayedOld
	/// like the real-money purchases.
	/// </summary>
	public void buyOneBombeWithCoins() {
		if (Preferences.Instance.googleConnected && Preferences.Instance.savedGameLoaded) {
			if (Preferences.Instance.nbPieces >= 20) {
				Preferences.Instance.nbPieces = Preferences.Instance.nbPieces - 20;
				Preferences.Instance.nbBombes++;

				Preferences.Instance.timePlayedOld = Preferences.Instance.timePlayedOld + 1;

				SaveToCloud ();
				GetComponent<PlayerManager> ().savePlayerSettings ();
				majAffichage (false);
				GetComponent<MenuControl> ().afficheInfo ("Item successfully bought !");
			} else {
				GetComponent<MenuControl> ().afficheInfo ("Not enough coins to buy this pack !");
			}
		} else {
			GetComponent<MenuControl> ().afficheInfo ("You need to be connected to Google Play Game services to be able to buy something with your coins !");
		}
	}

	/// <summary>
	/// Decodes the 49-byte layout written by SavedGameOpened. Bytes 0-3 hold coins and 4-7 bombs
	/// (Int32); 8-15 the multiplayer end; 16-23 distance (Double); 24-31 played time; 32-35 the
	/// horse, bull, frog and pig flags; 36-39 the user count; 40 the updated flag; 41-48 the PRO
	/// end. Each block is read only if the buffer reaches its last byte, so a shorter buffer leaves
	/// the later Preferences values unchanged.
	/// </summary>
	private void ProcessCloudData(byte[] cloudData)
	{
		// A null buffer means no save exists yet; Preferences is left untouched.
		if (cloudData == null)
		{
			Debug.Log("No data saved to the cloud yet...");
			return;
		}
		Debug.Log("Decoding cloud data from bytes.");

		// Pour pouvoir garder la validité multiplayer actuelle
		if (cloudData.Length >= 4) {
			// Coins, bombs, distance, played time and the horse, frog and pig flags go into the
			// *Old fields, while the multiplayer and PRO end dates overwrite the live values.
			Preferences.Instance.nbPiecesOld = BitConverter.ToInt32 (cloudData, 0);
		}

		if (cloudData.Length >= 8) {
			// Copying into a separate 4-byte array reads the same value as
			// BitConverter.ToInt32(cloudData, 4); the same pattern serves every block below.
			byte[] bArray  = new byte[4];
			for (int i = 0; i < 4; i++) {
				bArray [i] = cloudData [4 + i];
			}
			Preferences.Instance.nbBombesOld = BitConverter.ToInt32 (bArray, 0);
		}

		if (cloudData.Length >= 16) {
			byte[] bArray  = new byte[8];
			for (int i = 0; i < 8; i++) {
				bArray [i] = cloudData [8 + i];
			}
			Preferences.Instance.validiteMultiplayer = BitConverter.ToInt64 (bArray, 0);
			long nbJoursMulti = (Preferences.Instance.validiteMultiplayer - DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond) / (long)(24 * 3600 * 1000);
		}
			

		if (cloudData.Length >= 24) {
			byte[] bArray  = new byte[8];
			for (int i = 0; i < 8; i++) {
				bArray [i] = cloudData [16 + i];
			}
			Preferences.Instance.dstParcourueOld = BitConverter.ToDouble (bArray, 0);
			Debug.Log ("Dst parcourue :" + Preferences.Instance.dstParcourueOld.ToString());
		}


		if (cloudData.Length >= 32) {
			byte[] bArray  = new byte[8];
			for (int i = 0; i < 8; i++) {
				bArray [i] = cloudData [24 + i];
			}
			Preferences.Instance.timePlayedOld = BitConverter.ToInt64 (bArray, 0);
			Debug.Log ("Time played : " + Preferences.Instance.timePlayedOld.ToString ());
		}


		if (cloudData.Length >= 36) {
			bool tempHorseUnlocked = false;
			// A flag byte counts as true only when it equals exactly 1; any other value reads as
			// false.
			tempHorseUnlocked =  cloudData [32] == 1;
			Preferences.Instance.horseUnlockedOld = tempHorseUnlocked;

			tempHorseUnlocked =  cloudData [33] == 1;
			// Once billing has initialised, ownership of the bull comes from the Play Store
			// inventory instead of byte 33, so the store overrides the save.
			if (Preferences.Instance.billingInitCompleted) {
				Preferences.Instance.bullUnlocked = AN_Billing.Inventory.IsProdcutPurchased("bull_jason");
				Debug.Log ("Jason dans inventaire :" + Preferences.Instance.bullUnlocked);
			} else {
				Preferences.Instance.bullUnlocked = tempHorseUnlocked;
			}
			Preferences.Instance.frogUnlockedOld = cloudData [34] == 1;
			Preferences.Instance.pigUnlockedOld = cloudData [35] == 1;
		}

		// Byte 40 is read together with bytes 36-39, because this block needs 41 bytes before
		// either is decoded.
		if (cloudData.Length >= 41) {
			Preferences.Instance.playerUpdatedAndroid = cloudData [40] == 1;
			Debug.Log ("Android player already updated : " + Preferences.Instance.playerUpdatedAndroid.ToString());

			byte[] bArray  = new byte[4];
			for (int i = 0; i < 4; i++) {
				bArray [i] = cloudData [36 + i];
			}
			Preferences.Instance.nbUserCreatedAndroid = BitConverter.ToInt32 (bArray, 0);
			Debug.Log ("nb User created Android : " +  Preferences.Instance.nbUserCreatedAndroid.ToString());
		}

		if (cloudData.Length >= 49) {
			byte[] bArray  = new byte[8];
			for (int i = 0; i < 8; i++) {
				bArray [i] = cloudData [41 + i];
			}
			Preferences.Instance.validitePRO = BitConverter.ToInt64 (bArray, 0);
			// Whole days remaining, truncated toward zero: an end date 36 hours away gives 1, and
			// one already past gives 0 or less.
			long nbJoursPRO = (Preferences.Instance.validitePRO - DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond) / (long)(24 * 3600 * 1000);
			Debug.Log ("Days left PRO : " + nbJoursPRO.ToString ());

			// PRO is only ever switched on here, never off: an expired pass leaves an existing
			// true proVersion as it is.
			Preferences.Instance.proVersion = Preferences.Instance.proVersion || nbJoursPRO > 0;
			if (Preferences.Instance.proVersion) {
				// The lock panel appears only while the PROLockAsked preference is still 0.
				if (PlayerPrefs.GetInt ("PROLockAsked", 0) == 0) {
					GetComponent<MenuControl> ().showPROConfigurationLockPanel ();
				}
			}
		}

		Debug.Log ("Merging with existing game progress.");

	}

	/// <summary>
	/// Redraws the counters from Preferences. Each label is looked up by name and skipped when
	/// absent, so the method works in scenes that lack some of them.
	/// </summary>
	public void majAffichage(bool affichageLoadingPanel) {
		if (GameObject.Find ("timePlayed") != null) {
			// timePlayed is split into hours and minutes: 3725 gives 1 hour and (3725 - 3600) / 60
			// = 2 minutes, shown as 1:02 thanks to the zero pad.
			int nbHeures = (int) (Preferences.Instance.timePlayed / 3600);
			int nbMinutes = (int) ((Preferences.Instance.timePlayed - nbHeures * 3600) / 60);
			GameObject.Find("timePlayed").GetComponent<UnityEngine.UI.Text> ().text = nbHeures.ToString() + ":" + (nbMinutes >= 10 ? string.Empty : "0") + nbMinutes.ToString();
		}

		if (GameObject.Find ("dstParcourue") != null) {
			// Distance is truncated to tenths of a kilometre: 12345 gives floor(123.45) = 123,
			// then 12.3 km.
			float nbKm = Mathf.Floor ((float)Preferences.Instance.dstParcourue / 100f);

			nbKm = nbKm / 10f;

			GameObject.Find("dstParcourue").GetComponent<UnityEngine.UI.Text> ().text = nbKm.ToString() + " km";
		}

		if (nbPieces != null) {
			nbPieces.text = Preferences.Instance.nbPieces.ToString ();
		}
		if (nbBombes != null) {
			nbBombes.text = Preferences.Instance.nbBombes.ToString ();
		}
			


		if (GameObject.Find ("connectingToGoogle") != null && GameObject.Find("Interface") != null) {
			// The Google loading panel is hidden only when the caller asks for it, as
			// SavedGameLoaded does with googleLoadingOn.
			if (affichageLoadingPanel) {
				GameObject.Find ("Interface").GetComponent<MenuControl> ().hideGoogleLoadingPanel ();
			}
		}
	}

	/// <summary>
	/// Tiers are tested from 30 km down, so at most one rate panel is shown per call. A tier whose
	/// PlayerPrefs key is nonzero falls through to the next lower tier. This method only reads
	/// those keys.
	/// </summary>
	public void checkAffichageRateApp() {
		if ((float)Preferences.Instance.dstParcourue / 1000 > 30 && PlayerPrefs.GetInt("30kparcourusRate",0) == 0) {
			GameObject.Find ("Interface").GetComponent<MenuControl> ().showRatePanel ();

		}
		else if ((float)Preferences.Instance.dstParcourue / 1000 > 15 && PlayerPrefs.GetInt("15kparcourusRate",0) == 0) {
			GameObject.Find ("Interface").GetComponent<MenuControl> ().showRatePanel ();

		} else if ((float)Preferences.Instance.dstParcourue / 1000 > 5 && PlayerPrefs.GetInt("5kparcourusRate",0) == 0) {
			GameObject.Find ("Interface").GetComponent<MenuControl> ().showRatePanel ();

		}
	}

	public void SavedGameLoaded(SavedGameRequestStatus status, byte[] data)
	{
		// End of the load chain. On success, the save is marked as loaded before decoding, which
		// is what lets SaveToCloud and the purchase methods proceed afterwards. On failure,
		// savedGameLoaded is not changed.
		if (status == SavedGameRequestStatus.Success)
		{
			Debug.Log("SaveGameLoaded, success=" + status);
			Preferences.Instance.savedGameLoading = false;
			Preferences.Instance.savedGameLoaded = true;
			ProcessCloudData (data);

			majAffichage (GameObject.Find ("Interface").GetComponent<MenuControl> ().googleLoadingOn);
			checkAffichageRateApp ();

			// If no player is logged in, either logs in with the stored default credentials when
			// PlayerAutoLogin is 1, or shows the login panel.
			if (!Preferences.Instance.userLoggedIn) {
				if (PlayerPrefs.GetInt ("PlayerAutoLogin", 0) == 1) {
					GetComponent<PlayerManager> ().pseudoLogInIF.text = PlayerPrefs.GetString ("PlayerDefaultPseudo", string.Empty);
					GetComponent<PlayerManager> ().passLogInIF.text = PlayerPrefs.GetString ("PlayerDefaultPass", string.Empty);
					GetComponent<PlayerManager> ().wantToLogIn ();
				} else {
					GameObject.Find ("Interface").GetComponent<MenuControl> ().showProLogInPanel ();
				}
			}
		}
		else
		{
			Debug.LogWarning("Error reading game: " + status);
		}
	}

	// charge le jeu et le sauvegarde
	public void SavedGameOpened (SavedGameRequestStatus status, ISavedGameMetadata game)
	{
		// Shared open callback. It writes only when mSaving is set and the save has been loaded;
		// otherwise it reads and hands the bytes to SavedGameLoaded.
		if (status == SavedGameRequestStatus.Success)
		{
			// handle reading or writing of saved game.
			if (mSaving && Preferences.Instance.savedGameLoaded)
			{
				Debug.Log("Saving to " + game);

				// Fixed 49-byte record. The offsets must match ProcessCloudData exactly, and any
				// new field must go after byte 48 and be read behind its own length check.
				byte[] data  = new byte[49];
				// pour la compatibilité avec la version sans horse, pig, frog.
				// on recopie le nombre d'argent du joueur et les bombes dans le secteur mémoire
				Debug.Log("Saving to 1");
				byte[] bArray = new byte[4];
				// GetBytes returns a new array, so the preallocated one is replaced; only its
				// first four bytes are copied.
				bArray = BitConverter.GetBytes (Preferences.Instance.nbPiecesOld);
				for (int i = 0; i < 4; i++) {
					data [i] = bArray [i];
				}

				Debug.Log("Saving to 2");
				byte[] bArray2 = new byte[8];
				Debug.Log("Saving to 3");
				// bArray2 holds the bomb count here and is later reused for the played time.
				bArray2 = BitConverter.GetBytes (Preferences.Instance.nbBombesOld);
				Debug.Log("Saving to 4");

				// on recopie la validite multiplayer
				byte[] bArray3 = new byte[8];
				// The live multiplayer end date is written, not a stored copy, so an extension
				// bought since loading is kept.
				bArray3 = BitConverter.GetBytes (Preferences.Instance.validiteMultiplayer);
				Debug.Log("Saving to 5");
				for (int i = 0; i < 4; i++) {
					data [4 + i] = bArray2 [i];
					Debug.Log ("Saving to 1+" + i.ToString());
				}
					
				for (int i = 0; i < 8; i++) {
					data [8 + i] = bArray3 [i];
					Debug.Log ("Saving to 1+" + i.ToString());
				}


				// on recopie le temps joué et le nombre de m parcouru
				bArray3 = BitConverter.GetBytes (Preferences.Instance.dstParcourueOld);
				bArray2 = BitConverter.GetBytes (Preferences.Instance.timePlayedOld);

				for (int i = 0; i < 8; i++) {
					data [16 + i] = bArray3 [i];
				}

				for (int i = 0; i < 8; i++) {
					data [24 + i] = bArray2 [i];
				}

				// on recopie les booléens
				data [32] = Preferences.Instance.horseUnlocked == false ? (byte)0 : (byte)1;
				// Flags are written from the live fields, while the reader puts horse, frog and
				// pig into their *Old fields.
				data [33] = Preferences.Instance.bullUnlocked == false ? (byte)0 : (byte)1;
				data [34] = Preferences.Instance.frogUnlocked == false ? (byte)0 : (byte)1;
				data [35] = Preferences.Instance.pigUnlocked == false ? (byte)0 : (byte)1;


				// on recopie le nombre d'utilisateur créé sur Android

				byte[] bArray4 = new byte[8];
				Debug.Log("Saving to 6");
				// Only four bytes are copied, matching the Int32 read at offset 36.
				bArray4 = BitConverter.GetBytes (Preferences.Instance.nbUserCreatedAndroid);
				Debug.Log("Saving to 7");

				// nbuser = 4 octets
				for (int i = 0; i < 4; i++) {
					data [36 + i] = bArray4 [i];
					Debug.Log ("Saving to 1+" + i.ToString());
				}

				// booléen
				data [40] = Preferences.Instance.playerUpdatedAndroid == false ? (byte)0 : (byte)1;

				// validité pro  = 8 octets
				bArray3 = BitConverter.GetBytes (Preferences.Instance.validitePRO);
				Debug.Log("Saving to 41");
				for (int i = 0; i < 8; i++) {
					data [41 + i] = bArray3 [i];
					Debug.Log ("Saving to 1+" + i.ToString());
				}

				SavedGameMetadataUpdate.Builder builder;
				// The metadata played time is timePlayedOld taken as seconds. UseLongestPlaytime
				// compares it when a conflicting save is opened, which is why purchases increment
				// it before saving.
				builder = new SavedGameMetadataUpdate.Builder().WithUpdatedPlayedTime(TimeSpan.FromSeconds(Preferences.Instance.timePlayedOld))
					.WithUpdatedDescription("Saved Game at " + DateTime.Now);

				// CommitUpdate completes asynchronously; SavedGameWritten receives the outcome.
				SavedGameMetadataUpdate updatedMetadata = builder.Build();
				((PlayGamesPlatform)Social.Active).SavedGame.CommitUpdate(game, updatedMetadata, data, SavedGameWritten);
			}
			else
			{
				// reading mode
				((PlayGamesPlatform)Social.Active).SavedGame.ReadBinaryData(game, SavedGameLoaded);
			}
		}
		else
		{
			Debug.LogWarning("Error opening game: " + status);
		}
	}

	// charge le jeu seulement
	public void SavedGameOpenedLoad (SavedGameRequestStatus status, ISavedGameMetadata game)
	{
		// Load-only counterpart used by LoadFromCloud; it always reads, whatever mSaving holds.
		if (status == SavedGameRequestStatus.Success)
		{
			// reading mode
			((PlayGamesPlatform)Social.Active).SavedGame.ReadBinaryData(game, SavedGameLoaded);
			
		}
		else
		{
			Debug.LogWarning("Error opening game: " + status);
		}
	}

	public void OnAddScoreToLeaderBoard (long l, string leaderboard)
	{
		// Does nothing when the local user is not authenticated. The score is reported as given,
		// not added to a running total as majPointsJoueur does.
		if (Social.localUser.authenticated)
		{
			Social.ReportScore(l, leaderboard, (bool success) => {
				// handle success or failure
				if(success) {
					Debug.Log("Update Score Success");
				}
				else {
					Debug.Log("Update Score Fail");
				}
					
			});
		}
	}

	
	/// <summary>
	/// Opens the Play Games picker with up to four entries and both option flags set to true; the
	/// chosen slot continues in SavedGameSelected.
	/// </summary>
	public void showSavedGames()
	{
		// Call the Saved Game UI
		// parameter c : maximum number of saved games to display
		((PlayGamesPlatform) Social.Active).SavedGame.ShowSelectSavedGameUI("Save game progress",
			4,
			true,
			true,
			SavedGameSelected);
	}

	/// <summary>
	/// Logs the current counters, unlock flags and connection state on one space-separated line.
	/// </summary>
	public void afficheLogSavedGame() {
		string stoBeDisplayed = string.Empty;
		stoBeDisplayed += Preferences.Instance.nbBombes.ToString () + " ";
		stoBeDisplayed += Preferences.Instance.nbPieces.ToString () + " ";
		stoBeDisplayed += Preferences.Instance.timePlayed.ToString () + " ";
		stoBeDisplayed += Preferences.Instance.dstParcourue.ToString () + " ";
		stoBeDisplayed += Preferences.Instance.validiteMultiplayer.ToString () + " ";

		stoBeDisplayed += Preferences.Instance.bullUnlocked.ToString () + " ";
		stoBeDisplayed += Preferences.Instance.frogUnlocked.ToString () + " ";
		stoBeDisplayed += Preferences.Instance.horseUnlocked.ToString () + " ";
		stoBeDisplayed += Preferences.Instance.pigUnlocked.ToString () + " ";

		stoBeDisplayed += Preferences.Instance.googleConnected.ToString () + " ";

		stoBeDisplayed += Preferences.Instance.savedGameLoaded.ToString () + " ";

		Debug.Log (stoBeDisplayed);
	}

	// on ouvre la partie sauvegardée sélectionnée et on y écrit dessus
	public void SavedGameSelected(SelectUIStatus status, ISavedGameMetadata game)
	{
		if (status == SelectUIStatus.SavedGameSelected)
		{
			string filename = game.Filename;
			Debug.Log ("opening saved game:  " + game);
			// When saving into an entry that has no filename, a name is built from the current
			// time. In reading mode the filename is passed on as returned.
			if (mSaving) {
				if (filename == null || filename.Length == 0)
				{
					filename = "save" + DateTime.Now.ToBinary();
				}
			}

			((PlayGamesPlatform)Social.Active).SavedGame.OpenWithAutomaticConflictResolution (filename, DataSource.ReadNetworkOnly, ConflictResolutionStrategy.UseLongestPlaytime, SavedGameOpened);
		}
		else
		{
			// handle cancel or error
			Debug.LogWarning("Error selecting save game: " + status);
		}
	}

	public void LoadFromCloud ()
	{
		Debug.Log("Loading game progress from the cloud.");
		// Clears mSaving so the open reads; unlike SaveToCloud, it does not test the connection
		// first.
		mSaving = false;

		((PlayGamesPlatform)Social.Active).SavedGame.OpenWithAutomaticConflictResolution(Preferences.SAVED_GAME,
			DataSource.ReadNetworkOnly,
			ConflictResolutionStrategy.UseLongestPlaytime,
			SavedGameOpenedLoad);
	}

	public void SaveToCloud ()
	{
		// Without a connection or a loaded save nothing happens and no callback fires, so changes
		// made by the caller stay local.
		if (Preferences.Instance.googleConnected && Preferences.Instance.savedGameLoaded) {
			Debug.Log ("Saving progress to the cloud...");
			mSaving = true;
			((PlayGamesPlatform)Social.Active).SavedGame.OpenWithAutomaticConflictResolution (Preferences.SAVED_GAME,
				DataSource.ReadNetworkOnly,
				ConflictResolutionStrategy.UseLongestPlaytime,
				SavedGameOpened);
		}
	}

	public void purchase50BombPack() {
		//STANDARD ANDROID WORKFLOW

		//1) Make a purchase
		GetComponent<MenuControl>().afficheInfo("Purchasing 50 bombs on the play store...");
		// The bomb pack is consumable: it is purchased, then consumed, and bombs are granted only
		// after the consume succeeds, through the NiveauGoogle on the Interface object.
		AN_Billing.Purchase(AN_Billing.Inventory.GetProductById("bomb_pack_50"), (AN_BillingPurchaseResult result) => {

			AN_Logger.Log("Purchase result.IsSucceeded: " + result.IsSucceeded);

			//2) Check if purchase succeeded
			if(result.IsSucceeded) {
				//3) Consume a purchase
				AN_Billing.Consume(AN_Billing.Inventory.GetPurchaseByProductId("bomb_pack_50"), (SA_Result result1) => {
					if(result1.IsSucceeded) {
						GameObject.Find("Interface").GetComponent<NiveauGoogle>().addBombPack();
					}


					AN_Logger.Log("Consume result.IsSucceeded: " + result1.IsSucceeded);
				});
			} else {
				GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("Purchase failed: " + result.Error.FullMessage, 3f);
			}
		});
	}

	/// <summary>
	/// Jason is not consumed, and the purchase is skipped when the inventory already owns it.
	/// Success only sets bullUnlocked in memory; ProcessCloudData later takes it from the inventory
	/// once billing is initialised.
	/// </summary>
	public void purchaseJason() {
		//STANDARD ANDROID WORKFLOW
		if (!AN_Billing.Inventory.IsProdcutPurchased ("bull_jason")) {
			//1) Make a purchase
			GetComponent<MenuControl>().afficheInfo("Purchasing Jason on the play store...");
			AN_Billing.Purchase(AN_Billing.Inventory.GetProductById("bull_jason"), (AN_BillingPurchaseResult result) => {

				AN_Logger.Log("Purchase result.IsSucceeded: " + result.IsSucceeded);

				//2) Check if purchase succeeded
				if(result.IsSucceeded) {
					GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("Jason unlocked!", 3f);
					Preferences.Instance.bullUnlocked = true;
				} else {
					GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("Purchase failed: " + result.Error.FullMessage, 3f);
				}
			});			
		}
	}

	/// <summary>
	/// Follows the same owned-product check as Jason; success sets licencePurchased in memory.
	/// </summary>
	public void purchaseFullLicence() {
		if (!AN_Billing.Inventory.IsProdcutPurchased ("full_version")) {
			//1) Make a purchase
			GetComponent<MenuControl>().afficheInfo("Purchasing Full Version on the play store...");
			AN_Billing.Purchase(AN_Billing.Inventory.GetProductById("full_version"), (AN_BillingPurchaseResult result) => {

				AN_Logger.Log("Purchase result.IsSucceeded: " + result.IsSucceeded);

				//2) Check if purchase succeeded
				if(result.IsSucceeded) {
					GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("Full version acive!", 3f);
					Preferences.Instance.licencePurchased = true;
				} else {
					GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("Purchase failed: " + result.Error.FullMessage, 3f);
				}
			});
		}
	}			

	/// <summary>
	/// Consumable pass: the 183 days from add6MonthsMultiPass are added only when consuming
	/// succeeds.
	/// </summary>
	public void purchase6MMulti() {
		//STANDARD ANDROID WORKFLOW

		//1) Make a purchase
		GetComponent<MenuControl>().afficheInfo("Purchasing 6 months multiplayer pass on the play store...");
		AN_Billing.Purchase(AN_Billing.Inventory.GetProductById("multiplayer_6months_pass"), (AN_BillingPurchaseResult result) => {

			AN_Logger.Log("Purchase result.IsSucceeded: " + result.IsSucceeded);

			//2) Check if purchase succeeded
			if(result.IsSucceeded) {
				//3) Consume a purchase
				AN_Billing.Consume(AN_Billing.Inventory.GetPurchaseByProductId("multiplayer_6months_pass"), (SA_Result result1) => {
					if(result1.IsSucceeded) {
						GameObject.Find("Interface").GetComponent<NiveauGoogle>().add6MonthsMultiPass();
					}
					GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("6 months multiplayer have been added", 3f);


				});
			} else {
				GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("Purchase failed: " + result.Error.FullMessage, 3f);
			}
		});
	}

	/// <summary>
	/// Same consume-then-grant flow, adding 366 days through add1YearMultiPass.
	/// </summary>
	public void purchase1YMulti() {
		//STANDARD ANDROID WORKFLOW

		//1) Make a purchase
		GetComponent<MenuControl>().afficheInfo("Purchasing 1 year multiplayer pass on the play store...");
		AN_Billing.Purchase(AN_Billing.Inventory.GetProductById("multiplayer_year_pass"), (AN_BillingPurchaseResult result) => {

			AN_Logger.Log("Purchase result.IsSucceeded: " + result.IsSucceeded);

			//2) Check if purchase succeeded
			if(result.IsSucceeded) {
				//3) Consume a purchase
				AN_Billing.Consume(AN_Billing.Inventory.GetPurchaseByProductId("multiplayer_year_pass"), (SA_Result result1) => {
					if(result1.IsSucceeded) {
						GameObject.Find("Interface").GetComponent<NiveauGoogle>().add1YearMultiPass();
					}
					GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("1 year multiplayer added", 3f);


				});
			} else {
				GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("Purchase failed: " + result.Error.FullMessage, 3f);
			}
		});
	}		

	/// <summary>
	/// The subscription is not offered again while the inventory owns it; success sets
	/// abonnementMultiplayerEnCours.
	/// </summary>
	public void wantToSubscribeMultiAbo() {
		//STANDARD ANDROID WORKFLOW
		if (!AN_Billing.Inventory.IsProdcutPurchased ("multiplayer_month_abo")) {
			//1) Make a purchase
			GetComponent<MenuControl>().afficheInfo("Subscribing multiplayer on the playstore...");
			AN_Billing.Purchase(AN_Billing.Inventory.GetProductById("multiplayer_month_abo"), (AN_BillingPurchaseResult result) => {

				AN_Logger.Log("Purchase result.IsSucceeded: " + result.IsSucceeded);

				//2) Check if purchase succeeded
				if(result.IsSucceeded) {
					Preferences.Instance.abonnementMultiplayerEnCours = true;
					GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("Multiplayer subscription active!", 3f);


				} else {
					GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("Purchase failed: " + result.Error.FullMessage, 3f);
				}
			});
		}
	}



	/// <summary>
	/// Shared by the three PRO subscription buttons, which differ only in product id. An
	/// already-owned product shows a message instead of purchasing.
	/// </summary>
	public void wantToSubscribePRO(string produit) {
		//STANDARD ANDROID WORKFLOW
		if (!AN_Billing.Inventory.IsProdcutPurchased (produit)) {
			//1) Make a purchase
			GetComponent<MenuControl>().afficheInfo("Subscribing PRO on the playstore...");
			AN_Billing.Purchase(AN_Billing.Inventory.GetProductById(produit), (AN_BillingPurchaseResult result) => {

				AN_Logger.Log("Purchase result.IsSucceeded: " + result.IsSucceeded);

				//2) Check if purchase succeeded
				if(result.IsSucceeded) {
					Preferences.Instance.proVersion = true;
					GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("PRO subscription active!", 3f);


				} else {
					GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("Purchase failed: " + result.Error.FullMessage, 3f);
				}
			});
		} else {
			GetComponent<MenuControl>().afficheInfo("Subscription already active!");
		}
	}

	public void wantToSubscribePRO2() {
		wantToSubscribePRO ("pro_2_subscription");
	}

	public void wantToSubscribePRO5() {
		wantToSubscribePRO ("pro_5_subscription");
	}

	public void wantToSubscribePRO10() {
		wantToSubscribePRO ("pro_10_subscription");
	}

	/// <summary>
	/// Shared by the three 3-month PRO passes; after the consume succeeds, addPROPass adds 92 days.
	/// </summary>
	public void purchase3MPRO(string produit) {
		//STANDARD ANDROID WORKFLOW

		//1) Make a purchase
		GetComponent<MenuControl>().afficheInfo("Purchasing 3 months PRO pass on the play store...");
		AN_Billing.Purchase(AN_Billing.Inventory.GetProductById(produit), (AN_BillingPurchaseResult result) => {

			AN_Logger.Log("Purchase result.IsSucceeded: " + result.IsSucceeded);

			//2) Check if purchase succeeded
			if(result.IsSucceeded) {
				//3) Consume a purchase
				AN_Billing.Consume(AN_Billing.Inventory.GetPurchaseByProductId(produit), (SA_Result result1) => {
					if(result1.IsSucceeded) {
						GameObject.Find("Interface").GetComponent<NiveauGoogle>().addPROPass();
					}
					GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("3 months PRO access have been added", 3f);


				});
			} else {
				GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("Purchase failed: " + result.Error.FullMessage, 3f);
			}
		});
	}

	public void purchase3MPRO_2() {
		purchase3MPRO ("pro_3months_pass_2");
	}

	public void purchase3MPRO_5() {
		purchase3MPRO ("pro_3months_pass_5");
	}

	public void purchase3MPRO_10() {
		purchase3MPRO ("pro_3months_pass_10");
	}


	#endregion
}
