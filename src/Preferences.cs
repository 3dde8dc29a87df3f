/*
 * Holds the game's shared settings and session state in one lazily created Preferences object,
 * together with constant identifiers and static helpers that read that object. The pace helpers
 * combine several inputs into an equivalent power: the level type, the distance string, the chosen
 * character and the run time. niveauJoueurEquivalent turns that power back into a speed and clamps
 * it to a level from 1 to 23. Other lookups map level numbers (1 to 40, eight distances per
 * environment) to leaderboard ids and display names, map character numbers to names, coefficients
 * and unlock state, and map sensor type codes to capability flags. Access to multiplayer and pro
 * content is decided by flags and by comparing stored expiry values with the current clock in
 * milliseconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A plain class rather than a MonoBehaviour, so it belongs to no scene and its values persist for
/// as long as the static _instance holds the object.
/// </summary>
public class Preferences
{

    /// <summary>
    /// Backing field for Instance. It is null until the first read, and that same object is reused
    /// for the rest of the run.
    /// </summary>
    private static Preferences _instance;

    // Bluetooth sensor types that only StrideConnexionColor names, numbered after the stride types 0-11.
    public enum typeStrideConnect { zwiftBluetooth = 12, stravaBluetooth = 13, fitshowBluetooth = 14 }

    public int niveauChoisi;
    /// <summary>
    /// The chosen character index, which P_equivalente passes to joeurToCoef. joeurToCoef
    /// distinguishes 0 to 13, and any other value counts as a coefficient of 1.
    /// </summary>
    public int joueurChoisi;

    public bool googleConnected;

    public const float VERSION = 5.0F;

    /// <summary>
    /// The DateTime tick count of the Unix epoch. Subtracting it from a DateTime.Ticks value gives
    /// 100 ns units counted from that epoch.
    /// </summary>
    public const Int64 DT1970 = 621355968000000000L;

    /// <summary>
    /// Leaderboard ids, eight per environment, each group ordered 100, 400, 1000, 2000, 5000,
    /// 10000, 21097 and 42195. numNiveauToLeaderboardId maps level numbers 1 to 40 to these in that
    /// order. TOTALPOINTS, FITNESSLEVEL and MOONRUN400 have no level number there.
    /// </summary>
    public const String LEADERBOARD_TRACK100 = "YOUR_LEADERBOARD_TRACK100_ID";
    public const String LEADERBOARD_TRACK400 = "YOUR_LEADERBOARD_TRACK400_ID";
    public const String LEADERBOARD_TRACK1000 = "YOUR_LEADERBOARD_TRACK1000_ID";
    public const String LEADERBOARD_TRACK2000 = "YOUR_LEADERBOARD_TRACK2000_ID";
    public const String LEADERBOARD_TRACK5000 = "YOUR_LEADERBOARD_TRACK5000_ID";
    public const String LEADERBOARD_TRACK10000 = "YOUR_LEADERBOARD_TRACK10000_ID";
    public const String LEADERBOARD_TRACK21097 = "YOUR_LEADERBOARD_TRACK21097_ID";
    public const String LEADERBOARD_TRACK42195 = "YOUR_LEADERBOARD_TRACK42195_ID";
    public const String LEADERBOARD_STEEPLE100 = "YOUR_LEADERBOARD_STEEPLE100_ID";
    public const String LEADERBOARD_STEEPLE400 = "YOUR_LEADERBOARD_STEEPLE400_ID";
    public const String LEADERBOARD_STEEPLE1000 = "YOUR_LEADERBOARD_STEEPLE1000_ID";
    public const String LEADERBOARD_STEEPLE2000 = "YOUR_LEADERBOARD_STEEPLE2000_ID";
    public const String LEADERBOARD_STEEPLE5000 = "YOUR_LEADERBOARD_STEEPLE5000_ID";
    public const String LEADERBOARD_STEEPLE10000 = "YOUR_LEADERBOARD_STEEPLE10000_ID";
    public const String LEADERBOARD_STEEPLE21097 = "YOUR_LEADERBOARD_STEEPLE21097_ID";
    public const String LEADERBOARD_STEEPLE42195 = "YOUR_LEADERBOARD_STEEPLE42195_ID";
    public const String LEADERBOARD_TRAIL100 = "YOUR_LEADERBOARD_TRAIL100_ID";
    public const String LEADERBOARD_TRAIL400 = "YOUR_LEADERBOARD_TRAIL400_ID";
    public const String LEADERBOARD_TRAIL1000 = "YOUR_LEADERBOARD_TRAIL1000_ID";
    public const String LEADERBOARD_TRAIL2000 = "YOUR_LEADERBOARD_TRAIL2000_ID";
    public const String LEADERBOARD_TRAIL5000 = "YOUR_LEADERBOARD_TRAIL5000_ID";
    public const String LEADERBOARD_TRAIL10000 = "YOUR_LEADERBOARD_TRAIL10000_ID";
    public const String LEADERBOARD_TRAIL21097 = "YOUR_LEADERBOARD_TRAIL21097_ID";
    public const String LEADERBOARD_TRAIL42195 = "YOUR_LEADERBOARD_TRAIL42195_ID";
    public const String LEADERBOARD_CASTLE100 = "YOUR_LEADERBOARD_CASTLE100_ID";
    public const String LEADERBOARD_CASTLE400 = "YOUR_LEADERBOARD_CASTLE400_ID";
    public const String LEADERBOARD_CASTLE1000 = "YOUR_LEADERBOARD_CASTLE1000_ID";
    public const String LEADERBOARD_CASTLE2000 = "YOUR_LEADERBOARD_CASTLE2000_ID";
    public const String LEADERBOARD_CASTLE5000 = "YOUR_LEADERBOARD_CASTLE5000_ID";
    public const String LEADERBOARD_CASTLE10000 = "YOUR_LEADERBOARD_CASTLE10000_ID";
    public const String LEADERBOARD_CASTLE21097 = "YOUR_LEADERBOARD_CASTLE21097_ID";
    public const String LEADERBOARD_CASTLE42195 = "YOUR_LEADERBOARD_CASTLE42195_ID";
    public const String LEADERBOARD_SPACE100 = "YOUR_LEADERBOARD_SPACE100_ID";
    public const String LEADERBOARD_SPACE400 = "YOUR_LEADERBOARD_SPACE400_ID";
    public const String LEADERBOARD_SPACE1000 = "YOUR_LEADERBOARD_SPACE1000_ID";
    public const String LEADERBOARD_SPACE2000 = "YOUR_LEADERBOARD_SPACE2000_ID";
    public const String LEADERBOARD_SPACE5000 = "YOUR_LEADERBOARD_SPACE5000_ID";
    public const String LEADERBOARD_SPACE10000 = "YOUR_LEADERBOARD_SPACE10000_ID";
    public const String LEADERBOARD_SPACE21097 = "YOUR_LEADERBOARD_SPACE21097_ID";
    public const String LEADERBOARD_SPACE42195 = "YOUR_LEADERBOARD_SPACE42195_ID";
    public const String LEADERBOARD_TOTALPOINTS = "YOUR_LEADERBOARD_TOTALPOINTS_ID";
    public const String LEADERBOARD_FITNESSLEVEL = "YOUR_LEADERBOARD_FITNESSLEVEL_ID";
    public const String LEADERBOARD_MOONRUN400 = "YOUR_LEADERBOARD_MOONRUN400_ID";
    public const String ACHIEVMENT_1K = "YOUR_ACHIEVMENT_1K_ID";
    public const String ACHIEVMENT_5K = "YOUR_ACHIEVMENT_5K_ID";
    public const String ACHIEVMENT_10K = "YOUR_ACHIEVMENT_10K_ID";
    public const String ACHIEVMENT_20K = "YOUR_ACHIEVMENT_20K_ID";
    public const String ACHIEVMENT_42K = "YOUR_ACHIEVMENT_42K_ID";
    public const String ACHIEVMENT_MARATHON = "YOUR_ACHIEVMENT_MARATHON_ID";
    public const String ACHIEVMENT_1KTRAIL = "YOUR_ACHIEVMENT_1KTRAIL_ID";
    public const String ACHIEVMENT_1KTRACK = "YOUR_ACHIEVMENT_1KTRACK_ID";
    public const String ACHIEVMENT_SHORTCUT = "YOUR_ACHIEVMENT_SHORTCUT_ID";
    public const String ACHIEVMENT_MOONRUN_JUMP = "YOUR_ACHIEVMENT_MOONRUN_JUMP_ID";

    public const String ENCRYPTION_KEY = "YOUR_ENCRYPTION_KEY";
    /// <summary>
    /// Distance divisors read by coefDistance. Longer races get smaller values, with 10000 at
    /// exactly 1, so the equivalent power from a short race is divided by a larger number.
    /// </summary>
    public const float TRAINING_INDICATOR_100 = 2.71f;
    public const float TRAINING_INDICATOR_400 = 1.66f;
    public const float TRAINING_INDICATOR_1000 = 1.44f;
    public const float TRAINING_INDICATOR_2000 = 1.25f;
    public const float TRAINING_INDICATOR_5000 = 1.08f;
    public const float TRAINING_INDICATOR_10000 = 1f;
    public const float TRAINING_INDICATOR_21 = 0.94f;
    public const float TRAINING_INDICATOR_42 = 0.81f;

    // ------------------------- Billing
    public bool billingInitCompleted;

    // API
    public const string API_ADDRESS = "http://tordalor.example/api";

    // La chaine identifiant le produit 
    public const string SKU_PACK50 = "bomb_pack_50";
    public const string SKU_JASON = "bull_jason";
    public const string SKU_FULL_VERSION = "full_version";
    public const string SKU_MULTI_ABO = "multiplayer_month_abo";
    public const string SKU_6M_MULTI = "multiplayer_6months_pass";
    public const string SKU_1Y_MULTI = "multiplayer_year_pass";
    public const string SKU_PRO2_SUB = "pro_2_subscription";
    public const string SKU_PRO5_SUB = "pro_5_subscription";
    public const string SKU_PRO10_SUB = "pro_10_subscription";
    public const string SKU_PRO2_PASS = "pro_3months_pass_2";
    public const string SKU_PRO5_PASS = "pro_3months_pass_5";
    public const string SKU_PRO10_PASS = "pro_3months_pass_10";

    // ---- RADIO MODE ---
    public const string PACKAGE_ANTRADIO = "com.dsi.ant.service.socket";
    public const string PACKAGE_ANTPLUGIN_SERVICE = "com.dsi.ant.plugins.antplus";
    public const string PACKAGE_ANTUSB = "com.dsi.ant.usbservice";
    public const string PACKAGE_FLIC = "io.flic.app";

    // GooglePlay indicator
    public const string SAVED_GAME = "ArcadeRunningSavedGame";

    // --------------
    public const Int32 BOMB_PACK_PRICE = 200;
    public const Int32 TEN_DAYS_MULTI_PRICE = 100;
    public const Int32 BOMB_PRICE = 20;

    public String playerName;
    /// <summary>
    /// Level type and distance as strings. Until something else sets them, coefEnvironement,
    /// coefDistance and P_equivalente read the constructor defaults "Steeple" and "400".
    /// levelDistance must parse with float.Parse, or P_equivalente throws.
    /// </summary>
    public String levelType;
    public String levelDistance;
    public int nbBombes;
    public int nbPieces;
    public String niveauSelectionne;
    public bool savedGameLoading;
    public bool savedGameLoaded;
    /// <summary>
    /// multiplayerOk and PROOk compare this and validitePRO against DateTime.Now.Ticks / 10000,
    /// which is local time in milliseconds counted from DateTime.MinValue, not from the Unix epoch.
    /// The constructor default of 0 is always smaller than that, so it grants nothing.
    /// </summary>
    public long validiteMultiplayer;
    public long timePlayed;
    public long validitePRO;
    public double dstParcourue;
    public bool horseUnlocked;
    public bool bullUnlocked;
    public bool frogUnlocked;
    public bool pigUnlocked;
    public bool licencePurchased;
    /// <summary>
    /// Set from PlayerPrefs in the constructor. It switches numNiveauToNom to the riding labels and
    /// lets sensor type 11 count in estAvecPuissance.
    /// </summary>
    public bool ridingMode;
    public int nbCharacters;
    public bool firstJumpDone;
    public bool redemarrer;
    public int entrainementChoisi;
	public bool abonnementMultiplayerEnCours;
	public int multiplayerSensorStatus;

	public const int SENSOR_CHECKED = 2;

	public bool sensorChecked;

	public int tordalorUserId;
	public int tordalorClientId;
	public int tordalorLevelId;
	public bool proVersion;
	/// <summary>
	/// When true, selectedPlayerToNom reads a per-client name key for player slot 1.
	/// </summary>
	public bool windowsClientLoggedIn;
	public bool userLoggedIn;
	public string tordalorUserToken;
	public string tordalorClientToken;
	public string tordalorUserName;
	public string tordalorClientName;
	public string tordalorClientCompany;

	public int nbPiecesOld;
	public int nbBombesOld;
	public double dstParcourueOld;
	public long timePlayedOld;
	public bool horseUnlockedOld;
	public bool frogUnlockedOld;
	public bool pigUnlockedOld;
	public bool playerUpdatedAndroid;
	public int nbUserCreatedAndroid;
	public bool versionUpToDate;

    // Available colors (RGB float)
    public Color CouleurBleu = new Color(0.089324616f, 0.35947713f, 0.47930282f);
    public Color CouleurGris = new Color(0.596f, 0.596f, 0.596f);
    public Color CouleurGrisLocked = new Color(0.82f, 0.82f, 0.82f);

    /// <summary>
    /// The constructor is private, so Instance is the only way to get an object. Because it reads
    /// two PlayerPrefs keys, the first access to Instance touches PlayerPrefs.
    /// </summary>
    Preferences()
    {
        niveauChoisi = 0;
        joueurChoisi = 0;
        googleConnected = false;
        nbBombes = 0;
        nbPieces = 0;
        savedGameLoading = false;
        savedGameLoaded = false;
        validiteMultiplayer = 0;
        validitePRO = 0;
        horseUnlocked = false;
        bullUnlocked = false;
        frogUnlocked = false;
        pigUnlocked = false;
        dstParcourue = 0;
        timePlayed = 0;
        levelType = "Steeple";
        levelDistance = "400";
        licencePurchased = false;
        abonnementMultiplayerEnCours = false;
        // Stored as an int. Only 1 means riding mode, and a missing key reads as 0.
        ridingMode = PlayerPrefs.GetInt("playingMode", 0) == 1;
        // Matches the seven names that numJoueurToNom returns for indexes 0 to 6.
        nbCharacters = 7;
        firstJumpDone = PlayerPrefs.GetInt("firstJumpDone", 0) == 1;
        entrainementChoisi = 0;
        tordalorUserId = 0;
        tordalorClientId = 0;
        tordalorLevelId = 0;

        tordalorUserToken = null;
        tordalorClientToken = null;
        proVersion = false;
        windowsClientLoggedIn = false;
        versionUpToDate = true;
        userLoggedIn = false;
        tordalorClientCompany = string.Empty;
    }




    public static bool estAvecPuissance(int type)
    {
		// True for types 5, 6, 8 and 9 in every mode, and for type 11 only while ridingMode is on.
		// Reading Instance here may create the singleton. Types 6 and 9 also return true from
		// sensorUtiliseBle.
		return (type == 5) || (type == 6) || (type == 8) || (type == 9) || ((type == 11) && Instance.ridingMode);
	}

	public static bool sensorUtiliseBle ()
	{
		// When "strideType" was never stored it defaults to 7, which the overload below accepts,
		// so a fresh install returns true.
		int sens = PlayerPrefs.GetInt ("strideType", 7);
		return Preferences.sensorUtiliseBle (sens);
	}

    public static bool sensorUtiliseBle(int type)
    {
		// True only for types 1 to 4, 6, 7, 9 and 10. Types 0, 5, 8 and 11, the 12 to 14 of
		// typeStrideConnect, and every other value return false.
		return ((type == 1) || (type == 2) || (type == 3) || (type == 4) || (type == 6) || (type == 7) || (type == 10) || (type == 9));
    }

    /// <summary>
    /// A linear map from power to speed using a fixed mass of 70: (0.01141 * P + 0.435) * 1000 /
    /// (3.5 * 70). For P = 160: 1.8256 + 0.435 = 2.2606, and 2260.6 / 245 is about 9.23. It is the
    /// inverse of speedToPower after that method's * 3.6, so the result is in speedToPower's input
    /// unit times 3.6.
    /// </summary>
    public static float powerToSpeed(float valeurPuissance)
    {
		float poids = 70.0f;
        float maVitesse = ((0.01141f*valeurPuissance)+0.435f)*1000.0f/(3.5f*poids);
        return maVitesse;
    }

    /// <summary>
    /// Inverts powerToSpeed after multiplying the input by 3.6. For an input of 2.5: 2.5 * 3.6 = 9,
    /// then 9 * 3.5 / 1000 * 70 = 2.205, minus 0.435 gives 1.77, and 1.77 / 0.01141 is about 155.1.
    /// </summary>
    public static float speedToPower(float valeurSpeed)
    {
		float poids = 70.0f;
        float maPuissance;

        // At or below 1.7 after scaling, the result is set to 0, because the formula gives a
        // negative power there.
        if(valeurSpeed*3.6f > 1.7f)
        {
			maPuissance = ((valeurSpeed*3.6f*3.5f/1000.0f*poids - 0.435f)/0.01141f);
        }
        else
        {
            maPuissance = 0;
        }

        return maPuissance;

    }

    /// <summary>
    /// The Authorization header of a log-in: the identifier and the password (or the session token
    /// that an auto log-in keeps in its place) in an HTTP Basic header, not in the URL.
    /// </summary>
    public static string authentificationBasic(string identifiant, string secret)
    {
        // The identifier and secret are joined by a colon, UTF-8 encoded, then Base64 encoded. For
        // example, "ab" and "cd" become "ab:cd", and the header is "Basic YWI6Y2Q=".
        return "Basic " + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(identifiant + ":" + secret));
    }

    public static String selectedPlayerToNom(int selectedPlayer)
    {
        // Only slot 1 has a per-client key. With windowsClientLoggedIn set and tordalorClientId 42
        // it reads "Player1Name42", otherwise "Player1Name". Slots 2 to 4 use one fixed key each.
        // Any other slot, or a key that was never stored, yields "Create Player".
        String s = "";

        switch (selectedPlayer)
        {
            case 1:
                if (Preferences.Instance.windowsClientLoggedIn) {
					s = PlayerPrefs.GetString ("Player1Name" + Preferences.Instance.tordalorClientId.ToString(), "Create Player");
                }
                else {
					s = PlayerPrefs.GetString ("Player1Name", "Create Player");
                }
                break;
            case 2:
                s = PlayerPrefs.GetString("Player2Name", "Create Player");
                break;
            case 3:
                s = PlayerPrefs.GetString("Player3Name", "Create Player");
                break;
            case 4:
                s = PlayerPrefs.GetString("Player4Name", "Create Player");
                break;
            default:
                s = "Create Player";
                break;
        }

        return s;
    }

    public static bool PROOk()
    {
		// True for the pro version, or while validitePRO is at least the current local time in
		// milliseconds from DateTime.MinValue. An expiry stored on any other scale or epoch would
		// not line up with this comparison.
		return Preferences.Instance.proVersion || ((Preferences.Instance.validitePRO >= (System.DateTime.Now.Ticks/10000)));
    }

    public static bool multiplayerOk()
    {
		// Any one of three conditions is enough: the subscription flag, an unexpired
		// validiteMultiplayer on the same millisecond scale as PROOk, or proVersion. An unexpired
		// validitePRO alone does not count here.
		return (Preferences.Instance.abonnementMultiplayerEnCours || (Preferences.Instance.validiteMultiplayer >= (System.DateTime.Now.Ticks/10000)) || Preferences.Instance.proVersion);
    }

    /* -------------------------------------------
          Liste des joueurs 
    ---------------------------------------------- */
    public static float joeurToCoef(int joueur)
    {
        // Per-character speed coefficient. Indexes 7 to 13 repeat the values of 0 to 6 in the same
        // order, and any other index gives 1. P_equivalente divides the run's speed by it, so with
        // 1.15 the same raw speed yields less power than with 1.0.
        float coef = 1f;
        switch (joueur)
        {
            case 0:
                coef = 1.00f;
                break;
            case 1:
                coef = 1.15f;
                break;
            case 2:
                coef = 1.01f;
                break;
            case 3:
                coef = 1.04f;
                break;
            case 4:
                coef = 0.98f;
                break;
            case 5:
                coef = 0.90f;
                break;
            case 6:
                coef = 1.07f;
                break;
            case 7:
                coef = 1.0f;
                break;
            case 8:
                coef = 1.15f;
                break;
            case 9:
                coef = 1.01f;
                break;
            case 10:
                coef = 1.04f;
                break;
            case 11:
                coef = 0.98f;
                break;
            case 12:
                coef = 0.90f;
                break;
            case 13:
                coef = 1.07f;
                break;
            default:
                coef = 1.0f;
                break;
        }
        return coef;
    }

    public static float coefEnvironement()
    {
        // Case-sensitive match on levelType: Steeple and Trail give 1.02, Castle 1.06, Space 1.07.
        // Track, null and any other string keep 1.0. P_equivalente multiplies speed by it, so
        // harder settings credit more power for the same time.
        String niveauChoisi = Preferences.Instance.levelType;
        float coefficient = 1.0f;

        if (niveauChoisi != null)
        {
            if (niveauChoisi.Equals("Steeple"))
            {
                coefficient = 1.02f;
            }
            else if (niveauChoisi.Equals("Castle"))
            {
                coefficient = 1.06f;
            }
            else if (niveauChoisi.Equals("Space"))
            {
                coefficient = 1.07f;
            }
            else if (niveauChoisi.Equals("Trail"))
            {
                coefficient = 1.02f;
            }
        }
        return coefficient;
    }


    /* ------------------------------------------
     * Coef distance endurance
     * prend en compte le fait que pour les courses longues c'est différent
     * ------------------------------------------
    */
    public static float coefDistanceEndurance(float distance)
    {
        // The bounds are exclusive, so 20000 itself gives 0.9 and 3000 gives 1. Distances 21097
        // and 42195 give 0.8, and 5000 or 10000 give 0.9. P_equivalente divides speed by this
        // value, which raises the credited speed of long races.
        if(distance > 20000)
        {
            return 0.80f;
        }
        else if(distance > 3000)
        {
            return 0.9f;
        }
        else
        {
            return 1f;
        }
    }

    public static float coefDistance()
    {
        // Maps the distance string to a switch index. Only these eight exact spellings match, so
        // "400.0" or " 400" fall through and the method returns 1.
        Dictionary<string, int> options = new Dictionary<string,int>(8)
        {
            {"100", 0},
            {"400", 1},
            {"1000", 2},
            {"2000", 3},
            {"5000", 4},
            {"10000", 5},
            {"21097", 6},
            {"42195", 7}
        };

        float outp = 1f;

        string stringdist = Preferences.Instance.levelDistance;
        // A null levelDistance also returns 1, whereas P_equivalente would throw on the same
        // value.
        if (stringdist != null)
        {
            int dist;
            if (options.TryGetValue(stringdist, out dist))
            {
                switch (dist)
                {
                    // "100" maps to the literal 2.5, while the other distances read their
                    // TRAINING_INDICATOR constant; for example, "400" gives 1.66.
                    case 0:
                        outp = 2.5f;
                        break;
                    case 1:
                        outp = Preferences.TRAINING_INDICATOR_400;
                        break;
                    case 2:
                        outp = Preferences.TRAINING_INDICATOR_1000;
                        break;
                    case 3:
                        outp = Preferences.TRAINING_INDICATOR_2000;
                        break;
                    case 4:
                        outp = Preferences.TRAINING_INDICATOR_5000;
                        break;
                    case 5:
                        outp = Preferences.TRAINING_INDICATOR_10000;
                        break;
                    case 6:
                        outp = Preferences.TRAINING_INDICATOR_21;
                        break;
                    case 7:
                        outp = Preferences.TRAINING_INDICATOR_42;
                        break;
                    default:
                        break;
                }
            }
        }


        return outp;
    }


    public static int num2MultiplayerPosition(int num)
    {
        // A fixed reordering: 0 to 2, 1 to 3, 2 to 4, 3 to 1, 4 to 5, 5 to 0. Any other number
        // also returns 0, so a result of 0 cannot tell index 5 apart from an out-of-range input.
        switch (num)
        {
            case 0:
                return 2;
            case 1:
                return 3;
            case 2:
                return 4;
            case 3:
                return 1;
            case 4:
                return 5;
            case 5:
                return 0;
            default:
                return 0;
        }
    }

    // ---------------------------------------------
    // Run equivalent
    // 
    // Calcule à quelle puissance il a couru ce parcours
    // ---------------------------------------------
    public static float P_equivalente(float temps)
    {
        // float.Parse throws on a null, empty or non-numeric levelDistance, so a level distance
        // must be set before this is called.
        float distance = float.Parse(Preferences.Instance.levelDistance);

        // Trace with Steeple, "400", character 0 and temps 100: 1.02 * 400 / 100 = 4.08, divided
        // by 1 and by 1 stays 4.08. speedToPower(4.08) is about 277.26, and dividing by
        // coefDistance's 1.66 gives about 167.02. A temps of 0 makes the speed and the power
        // infinite.
        return Preferences.speedToPower(Preferences.coefEnvironement()* distance / temps / Preferences.joeurToCoef(Preferences.Instance.joueurChoisi) / Preferences.coefDistanceEndurance(distance)) / Preferences.coefDistance();
    }

    public static int niveauJoueurEquivalent(float temps)
    {
        // Continuing the trace, powerToSpeed(167.02) = (1.9057 + 0.435) * 1000 / 245, about 9.55,
        // which rounds to level 10. An infinite power from temps 0 clamps to 23. A zero power
        // still maps to about 1.78, so it rounds to 2.
        float niv = Preferences.powerToSpeed(P_equivalente(temps));

        return Mathf.RoundToInt(Mathf.Min(Mathf.Max(1, niv), 23));

    }

    public static Preferences Instance
    {
        get
        {


            // Built on first read and then kept. Helpers here that read state go through this
            // property, so calling any of them can run the constructor and its PlayerPrefs reads.
            if (_instance == null)
            {
                _instance = new Preferences();
            }
            return _instance;
        }


    }

    public static String numNiveauToLeaderboardId(int num)
    {
        // Level numbers follow env = (num - 1) / 8 in the order Track, Steeple, Trail, Castle,
        // Space, and distance = (num - 1) % 8 in the leaderboard order. For example, 27 gives env
        // 3 and distance index 2, which is CASTLE1000. Numbers outside 1 to 40 give an empty
        // string.
        switch (num)
        {
            case 1:
                return Preferences.LEADERBOARD_TRACK100;
            case 2:
                return Preferences.LEADERBOARD_TRACK400;
            case 3:
                return Preferences.LEADERBOARD_TRACK1000;
            case 4:
                return Preferences.LEADERBOARD_TRACK2000;
            case 5:
                return Preferences.LEADERBOARD_TRACK5000;
            case 6:
                return Preferences.LEADERBOARD_TRACK10000;
            case 7:
                return Preferences.LEADERBOARD_TRACK21097;
            case 8:
                return Preferences.LEADERBOARD_TRACK42195;
            case 9:
                return Preferences.LEADERBOARD_STEEPLE100;
            case 10:
                return Preferences.LEADERBOARD_STEEPLE400;
            case 11:
                return Preferences.LEADERBOARD_STEEPLE1000;
            case 12:
                return Preferences.LEADERBOARD_STEEPLE2000;
            case 13:
                return Preferences.LEADERBOARD_STEEPLE5000;
            case 14:
                return Preferences.LEADERBOARD_STEEPLE10000;
            case 15:
                return Preferences.LEADERBOARD_STEEPLE21097;
            case 16:
                return Preferences.LEADERBOARD_STEEPLE42195;
            case 17:
                return Preferences.LEADERBOARD_TRAIL100;
            case 18:
                return Preferences.LEADERBOARD_TRAIL400;
            case 19:
                return Preferences.LEADERBOARD_TRAIL1000;
            case 20:
                return Preferences.LEADERBOARD_TRAIL2000;
            case 21:
                return Preferences.LEADERBOARD_TRAIL5000;
            case 22:
                return Preferences.LEADERBOARD_TRAIL10000;
            case 23:
                return Preferences.LEADERBOARD_TRAIL21097;
            case 24:
                return Preferences.LEADERBOARD_TRAIL42195;
            case 25:
                return Preferences.LEADERBOARD_CASTLE100;
            case 26:
                return Preferences.LEADERBOARD_CASTLE400;
            case 27:
                return Preferences.LEADERBOARD_CASTLE1000;
            case 28:
                return Preferences.LEADERBOARD_CASTLE2000;
            case 29:
                return Preferences.LEADERBOARD_CASTLE5000;
            case 30:
                return Preferences.LEADERBOARD_CASTLE10000;
            case 31:
                return Preferences.LEADERBOARD_CASTLE21097;
            case 32:
                return Preferences.LEADERBOARD_CASTLE42195;
            case 33:
                return Preferences.LEADERBOARD_SPACE100;
            case 34:
                return Preferences.LEADERBOARD_SPACE400;
            case 35:
                return Preferences.LEADERBOARD_SPACE1000;
            case 36:
                return Preferences.LEADERBOARD_SPACE2000;
            case 37:
                return Preferences.LEADERBOARD_SPACE5000;
            case 38:
                return Preferences.LEADERBOARD_SPACE10000;
            case 39:
                return Preferences.LEADERBOARD_SPACE21097;
            case 40:
                return Preferences.LEADERBOARD_SPACE42195;

            default:
                return "";

        }
    }

    public static String numNiveauToNom(int num)
    {

        // Uses the same 1 to 40 numbering as numNiveauToLeaderboardId. Running labels end with
        // Semi Marathon and Marathon. Riding labels show 2.5 times each running distance (100
        // becomes 250m, 10000 becomes 25k), with 53k and 106k for the last two. Numbers outside 1
        // to 40 give an empty string in both modes.
        if (!Preferences.Instance.ridingMode)
        {
            switch (num)
            {
                case 1:
                    return "Track 100m";
                case 2:
                    return "Track 400m";
                case 3:
                    return "Track 1000m";
                case 4:
                    return "Track 2000m";
                case 5:
                    return "Track 5000m";
                case 6:
                    return "Track 10000m";
                case 7:
                    return "Track Semi Marathon";
                case 8:
                    return "Track Marathon";
                case 9:
                    return "Steeple 100m";
                case 10:
                    return "Steeple 400m";
                case 11:
                    return "Steeple 1000m";
                case 12:
                    return "Steeple 2000m";
                case 13:
                    return "Steeple 5000m";
                case 14:
                    return "Steeple 10000m";
                case 15:
                    return "Steeple Semi Marathon";
                case 16:
                    return "Steeple Marathon";
                case 17:
                    return "Trail 100m";
                case 18:
                    return "Trail 400m";
                case 19:
                    return "Trail 1000m";
                case 20:
                    return "Trail 2000m";
                case 21:
                    return "Trail 5000m";
                case 22:
                    return "Trail 10000m";
                case 23:
                    return "Trail Semi Marathon";
                case 24:
                    return "Trail Marathon";
                case 25:
                    return "Castle 100m";
                case 26:
                    return "Castle 400m";
                case 27:
                    return "Castle 1000m";
                case 28:
                    return "Castle 2000m";
                case 29:
                    return "Castle 5000m";
                case 30:
                    return "Castle 10000m";
                case 31:
                    return "Castle Semi Marathon";
                case 32:
                    return "Castle Marathon";
                case 33:
                    return "Space 100m";
                case 34:
                    return "Space 400m";
                case 35:
                    return "Space 1000m";
                case 36:
                    return "Space 2000m";
                case 37:
                    return "Space 5000m";
                case 38:
                    return "Space 10000m";
                case 39:
                    return "Space Semi Marathon";
                case 40:
                    return "Space Marathon";
                default:
                    return "";
            }
        }
        else
        {
            switch (num)
            {
                case 1:
                    return "Track 250m";
                case 2:
                    return "Track 1000m";
                case 3:
                    return "Track 2500m";
                case 4:
                    return "Track 5k";
                case 5:
                    return "Track 12.5k";
                case 6:
                    return "Track 25k";
                case 7:
                    return "Track 53k";
                case 8:
                    return "Track 106k";
                case 9:
                    return "Steeple 250m";
                case 10:
                    return "Steeple 1000m";
                case 11:
                    return "Steeple 2500m";
                case 12:
                    return "Steeple 5k";
                case 13:
                    return "Steeple 12.5k";
                case 14:
                    return "Steeple 25k";
                case 15:
                    return "Steeple 53k";
                case 16:
                    return "Steeple 106k";
                case 17:
                    return "Trail 250m";
                case 18:
                    return "Trail 1km";
                case 19:
                    return "Trail 2500m";
                case 20:
                    return "Trail 5k";
                case 21:
                    return "Trail 12.5k";
                case 22:
                    return "Trail 25k";
                case 23:
                    return "Trail 53k";
                case 24:
                    return "Trail 106k";
                case 25:
                    return "Castle 250m";
                case 26:
                    return "Castle 1000m";
                case 27:
                    return "Castle 2500m";
                case 28:
                    return "Castle 5k";
                case 29:
                    return "Castle 12.5k";
                case 30:
                    return "Castle 25k";
                case 31:
                    return "Castle 53k";
                case 32:
                    return "Castle 106k";
                case 33:
                    return "Space 250m";
                case 34:
                    return "Space 1000m";
                case 35:
                    return "Space 2500m";
                case 36:
                    return "Space 5k";
                case 37:
                    return "Space 12.5k";
                case 38:
                    return "Space 25k";
                case 39:
                    return "Space 53k";
                case 40:
                    return "Space 106k";
                default:
                    return "";
            }
        }
    }

	/// <summary>
	/// Default for the FTP value. It is a static field rather than a const, so any assignment
	/// changes it for every later reader.
	/// </summary>
	public static float FTPDefaultValue = 160.0f;

    public static String numJoueurToNom(int num)
    {
        // Names only indexes 0 to 6, matching nbCharacters. Indexes 7 to 13, which joeurToCoef
        // still weighs, return an empty string like any other number.
        switch (num)
        {
            case 0:
                return "Bob";
            case 1:
                return "Jason";
            case 2:
                return "Betty";
            case 3:
                return "Efia";
            case 4:
                return "Assane";
            case 5:
                return "Youri";
            case 6:
                return "Anna";
            default:
                return "";
        }
    }

    public static bool joueurUnlocked(int num)
    {
        // Characters 0, 2 and 5 are always available. Characters 1, 3, 4 and 6 depend on the bull,
        // horse, pig and frog flags respectively, and any other index is locked.
        switch (num)
        {
            case 0:
                return true;
            case 1:
                return Preferences.Instance.bullUnlocked;
            case 2:
                return true;
            case 3:
                return Preferences.Instance.horseUnlocked;
            case 4:
                return Preferences.Instance.pigUnlocked;
            case 5:
                return true;
            case 6:
                return Preferences.Instance.frogUnlocked;
            default:
                return false;
        }
    }

    /// <summary>
    /// The key is the level type joined directly to the distance, as in "Castle400". Matching is
    /// case-sensitive, and a null s throws at the first Equals.
    /// </summary>
    public static bool levelUnlocked(String s)
    {

        // Outside a multiplayer game the first branch is always taken. proVersion already
        // satisfies multiplayerOk on its own.
        if ((Preferences.multiplayerOk() || !RetainedUserPicksScript.Instance.multiplayerGame) || Preferences.Instance.proVersion)
        {
            // A purchased licence adds these ten longer or harder levels on top of the free list
            // below.
            if (Preferences.Instance.licencePurchased)
            {
                if (s.Equals("Track5000") || s.Equals("Track10000")
                    || s.Equals("Steeple2000") || s.Equals("Steeple5000") || s.Equals("Steeple10000")
                    || s.Equals("Trail1000") || s.Equals("Trail2000") || s.Equals("Trail5000")
                    || s.Equals("Castle1000") || s.Equals("Space1000"))
                {
                    return true;
                }
            }

            // everything except camps and ridings
            if (s.Equals("Track100"))
                return true;
            if (s.Equals("Track400"))
                return true;
            if (s.Equals("Track1000"))
                return true;
            if (s.Equals("Track2000"))
                return true;
            if (s.Equals("Steeple100"))
                return true;
            if (s.Equals("Steeple400"))
                return true;
            if (s.Equals("Steeple1000"))
                return true;
            // Without the licence, Steeple2000 is explicitly refused here. The licence branch
            // above unlocks it.
            if (s.Equals("Steeple2000"))
                return false;
            if (s.Equals("Trail100"))
                return true;
            if (s.Equals("Trail400"))
                return true;
            if (s.Equals("Trail1000"))
                return true;
            if (s.Equals("Castle100"))
                return true;
            if (s.Equals("Castle400"))
                return true;
            if (s.Equals("Space100"))
                return true;
            if (s.Equals("Space400"))
                return true;
            return false;
        }
        else
        {
            // In a multiplayer game without multiplayer rights, only Track100 stays open.
            if (s.Equals("Track100"))
                return true;
            return false;
        }
    }
}
