/*
 * Reads workout sensor values and exposes them as public fields for the rest of the game. Values
 * come through Android Java plugin classes, or are copied from a SensorManager tagged "Sensor"
 * when the scene has one. Start picks a plugin from strideType in PlayerPrefs, creates its
 * singleton, gives it the current Unity activity and starts it. FixedUpdate then polls the
 * plugin's static fields each physics step, turns counter increases into PlayerExtras events,
 * triggers the race start through Niveau, and for types 8 and 9 sends slope-based trainer
 * resistance. Update only formats the fields into UI Text objects, and shutDownDevice stops the
 * device for the current strideType and releases the Java handles.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;

public class ANT_Mobile_Stride_HR : MonoBehaviour
{

    /// <summary>
    /// Java class handle whose static fields FixedUpdate polls. When it is null, FixedUpdate skips
    /// the plugin branch and setTrainerResistanceValue returns early.
    /// </summary>
    AndroidJavaClass jcReceveur;
    /// <summary>
    /// Plugin singleton, read from the class's "instance" static after createInstance, which
    /// receives the context and the start and stop calls.
    /// </summary>
    AndroidJavaObject receveur;
    /// <summary>
    /// Set only on the type 7 scan path in Start and released in shutDownDevice.
    /// </summary>
    AndroidJavaClass jcActivite;

    public int valeurHR = 0;
    public int valeurCad = 0;
    public int valeurSteps = 0;
    public int valeurDirection = 0;
    /// <summary>
    /// Counter totals from the previous step. FixedUpdate compares the new totals against these, so
    /// an event fires only when a total grows, and then overwrites them.
    /// </summary>
    public int valeurMoonRunJump = 0;
    public int valeurMoonRunSquats = 0;
    public int valeurMoonRunRTurn = 0;
    public int valeurMoonRunLTurn = 0;
    public bool moonRunTrouve = false;
    /// <summary>
    /// Stays false for the first step after the belt is found, so counts gathered before that step
    /// only get recorded and fire no events.
    /// </summary>
    public bool moonRunInitialise = false;
    /// <summary>
    /// Treated as metres per second: Update multiplies it by 3.6 to show km/h, and type 3 divides
    /// the plugin's value by 3.6 to get here.
    /// </summary>
    public float valeurSpeed = 0;
    public int valeurkcal = 0;
    /// <summary>
    /// Metres; Update divides by 1000 to show kilometres with two decimals.
    /// </summary>
    public float valeurdst = 0;
    /// <summary>
    /// Last jump and reverse counts seen, for type 3 and for mirroring a SensorManager.
    /// </summary>
    public int nbJump = 0;
    public int nbReverse = 0;
    AndroidJavaObject playerActivityContext = null;
    int id = 0;
    /// <summary>
    /// ANT id passed as the stride id for type 8. When a client is logged in, it is read from a key
    /// suffixed with the client id.
    /// </summary>
    public int numIDFEC = 0;
    public int numIdHR = 0;
    public int numIdStride = 0;

    /// <summary>
    /// Snapshot of the plugin's bandTrouve at the moment the type 7 scan starts.
    /// </summary>
    public int strideTrouve = 0;

    public int strideType = 0; //0 -> ANT+ , 1 -> xiaomi , 2 -> xiaomi2 , 3 -> garmin, 4->btle , 5-> ANT FE trainer, 6 -> bt power trainer, 7 -> recherche bt general, 8 -> fec over ble, 9 -> ftms bike, 10 -> ftms treadmill, 11 -> sans capteur
    public Text textHR;
    public Text textCad;
    public Text textSpeed;
    public Text textDst;
    public Text textSteps;
    public Text textKcal;
    /// <summary>
    /// Device addresses loaded from PlayerPrefs in Start and passed to createInstance for their
    /// type.
    /// </summary>
    public string xiaomiMI1Adress;
    public string xiaomiMI2Adress;
    public string garminAdress;
    public string btleFootpodAdress;
    public string btlePowerAdress;
    public string btleGeneralAdress;
    public string btleFTMSBike;
    public string btleFTMSTreadmill;
    /// <summary>
    /// ANT id passed as the stride id for type 5, read per client in the same way as numIDFEC.
    /// </summary>
    public int ANTPowerId = 0;
    /// <summary>
    /// Race-start flags. While either is false, the start block in FixedUpdate is evaluated again
    /// every step.
    /// </summary>
    public bool razDepartEffectue = false;

    /// <summary>
    /// True while a type 7 scan is running. FixedUpdate starts the service when the plugin reports
    /// a device and clears this flag, so that happens once.
    /// </summary>
    bool searchingStride = false;
    string macAdress;
    /// <summary>
    /// Keeps the type 7 scan from being launched a second time.
    /// </summary>
    bool appLancee = false;
    public bool strideConnected = false;
    public bool ordreSynchroDepartEnvoye = false;
    /// <summary>
    /// Ensures the upside-down belt message is shown only once.
    /// </summary>
    public bool infoMoonRunUpsideDownDone = false;
    /// <summary>
    /// Decided once in Start. When true, no plugin is created and every value is mirrored from the
    /// SensorManager.
    /// </summary>
    public bool otherSensorExist = false;
    public SensorManager sensor = null;
    public string wcommentaire;
    public int wstate = 0;
    /// <summary>
    /// New resistance is sent only after more than one second of accumulated step time.
    /// </summary>
    float periodForResistanceUpdate = 1;
    float timeSinceLastResistance = 0;
    MoveOnPath3 mop = null;
    /// <summary>
    /// Trainer resistance bounds, replaced in Start by PlayerPrefs values before they are used.
    /// </summary>
    float defaultResitanceTrainer = 0;
    float defaultMaxResitanceTrainer = 80;
    float defaultMinResitanceTrainer = 0;
	/// <summary>
	/// Set on the first step where strideType is not 7, so the AI speed adjustment is applied at
	/// most once and only after a type 7 scan resolves.
	/// </summary>
	bool moonRunSpeedAdjusted = false;

    public void playWithoutSensor()
    {
        // Releases any plugin objects, so no sensor value overwrites the fixed speed afterwards.
        // It runs before strideType becomes 11, so shutDownDevice still stops the device in use.
        shutDownDevice();
        strideType = 11;
        strideConnected = true;
        // With 2.777 m/s, Update shows Round(2.777*36)/10 = 10. Because the speed is above zero,
        // FixedUpdate's start block can fire.
        valeurSpeed = 2.777f;
    }
    /// <summary>
    /// f is an offset added to the stored default resistance, and the sum is clamped to 0..100.
    /// With a default of 50, f = -20 sends 30 and f = 60 sends 100. Nothing is sent when a
    /// SensorManager is present or no plugin exists.
    /// </summary>
    public void setTrainerResistanceValue(float f)
    {
        if (otherSensorExist) return;
        if (jcReceveur == null) return; //android only

        float v = Mathf.Min(100, Mathf.Max(0, PlayerPrefs.GetFloat("defaultResistanceTrainer", 50) + f));
        jcReceveur.CallStatic("setTrainerValue", v);
    }

    /// <summary>
    /// Passes the stored default itself as the offset, so a default of 30 requests 60, capped at
    /// 100.
    /// </summary>
    IEnumerator startBLEBikeTrainer()
    {
        setTrainerResistanceValue(PlayerPrefs.GetFloat("defaultResistanceTrainer", 50));
        yield return new WaitForSeconds(0.1f);
    }

    /// <summary>
    /// Runs once. It either builds the plugin for the stored strideType or switches to mirroring a
    /// SensorManager, and then binds the UI texts in both cases.
    /// </summary>
    void Start()
    {
        // Decides the mode for the component's whole life.
        otherSensorExist = GameObject.FindGameObjectWithTag("Sensor") != null;

        mop = GetComponent<MoveOnPath3>();
        defaultResitanceTrainer = PlayerPrefs.GetFloat("defaultResistanceTrainer", 20);
        defaultMaxResitanceTrainer = PlayerPrefs.GetFloat("defaultMaxResistanceTrainer", 60);

        // When max equals the default, min is set to the default, so downhill slopes give a zero
        // offset: (pente/30)*(default-min) = 0. Otherwise downhill scales toward zero. Example:
        // default 20, max 60, pente -15 gives -10, and 10 is requested.
        if (defaultMaxResitanceTrainer == defaultResitanceTrainer)
        {
            defaultMinResitanceTrainer = defaultResitanceTrainer;
        }
        else
        {
            defaultMinResitanceTrainer = 0;
        }
        if (!otherSensorExist)
        {
            moonRunTrouve = false;
            moonRunInitialise = false;
            numIdHR = 0;
            numIdStride = 0;
            try
            {
                // Falls back to 7, the general scan type, when no type is stored.
                strideType = PlayerPrefs.GetInt("strideType", 7);
            }
            catch
            {
                strideType = 7;
            }
            try
            {
                xiaomiMI1Adress = PlayerPrefs.GetString("xiaomiMI1Adress");
            }
            catch
            {
                xiaomiMI1Adress = "";
            }

            try
            {
                xiaomiMI2Adress = PlayerPrefs.GetString("xiaomiMI2Adress");
            }
            catch
            {
                xiaomiMI2Adress = "";
            }
            try
            {
                garminAdress = PlayerPrefs.GetString("garminAdress");
            }
            catch
            {
                garminAdress = "";
            }
            try
            {
                btleFootpodAdress = PlayerPrefs.GetString("btleFootpodAdress");
            }
            catch
            {
                btleFootpodAdress = "";
            }
            try
            {
                // When a client is logged in, the key is "ANTPowerId" followed by the client id,
                // so each client keeps its own id.
                if (Preferences.Instance.windowsClientLoggedIn)
                    ANTPowerId = PlayerPrefs.GetInt("ANTPowerId" + Preferences.Instance.tordalorClientId, 0);
                else
                    ANTPowerId = PlayerPrefs.GetInt("ANTPowerId", 0);
            }
            catch
            {
                ANTPowerId = 0;
            }
            try
            {
                btlePowerAdress = PlayerPrefs.GetString("btlePowerAdress");
            }
            catch
            {
                btlePowerAdress = "";
            }
            btleFTMSBike = PlayerPrefs.GetString("btleFTMSBikeAdress", "");
            btleFTMSTreadmill = PlayerPrefs.GetString("btleFTMSTreadmillAdress", "");
            if (Preferences.Instance.windowsClientLoggedIn)
                numIDFEC = PlayerPrefs.GetInt("ANTFECId" + Preferences.Instance.tordalorClientId, 0);
            else
                numIDFEC = PlayerPrefs.GetInt("ANTFECId", 0);
            btleGeneralAdress = PlayerPrefs.GetString("btleGeneralAdress", "");
            // A plugin is created only when none is held yet.
            if (receveur == null)
            {
                
            // The using block releases only the UnityPlayer class handle. The activity object is
            // kept and passed to setContext, and shutDownDevice releases it.
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
                    playerActivityContext = jc.GetStatic<AndroidJavaObject>("currentActivity");
                }
                // Types 0, 5 and 8 share ANTHrReceiver and differ in the id given to setStrideId
                // and the value given to setType. Types 1, 2, 4, 6, 7, 9 and 10 use
                // SmartBandManager with the type number as the first createInstance argument.
                switch (strideType)
                {
                    case 0:
                        jcReceveur = new AndroidJavaClass("bike.tordalor.hrservice.ANTHrReceiver");
                        // numIdHR and numIdStride were set to zero above, so the strings here are
                        // "0" and "0".
                        jcReceveur.CallStatic("createInstance", new object[] { numIdHR.ToString(),numIdStride.ToString() });
                        receveur = jcReceveur.GetStatic<AndroidJavaObject>("instance");
                        receveur.Call("setContext", new object[] { playerActivityContext });
                        receveur.Call("setStrideId", new object[] { PlayerPrefs.GetInt("strideId", 0) });
                        receveur.Call("setHRId", new object[] { PlayerPrefs.GetInt("HRId", 0) });
                        jcReceveur.CallStatic("setType", 0);
                        receveur.Call("demarrerStride");
                        // The HR channel starts only when the HRActive preference is 1.
                        if (PlayerPrefs.GetInt("HRActive", 0) == 1)
                        {
                            receveur.Call("demarrerHR");
                        }
                        break;
                    case 1:
                        jcReceveur = new AndroidJavaClass("com.tordalor.running.xiaomimiband.SmartBandManager");
                        jcReceveur.CallStatic("createInstance", new object[] { 1, xiaomiMI1Adress });
                        receveur = jcReceveur.GetStatic<AndroidJavaObject>("instance");
                        receveur.Call("setContext", new object[] { playerActivityContext });
                        jcReceveur.CallStatic("resetDst");
                        receveur.Call("startBandService");

                        break;
                    case 2:
                        jcReceveur = new AndroidJavaClass("com.tordalor.running.xiaomimiband.SmartBandManager");
                        jcReceveur.CallStatic("createInstance", new object[] { 2, xiaomiMI2Adress });
                        receveur = jcReceveur.GetStatic<AndroidJavaObject>("instance");
                        receveur.Call("setContext", new object[] { playerActivityContext });
                        jcReceveur.CallStatic("resetDst");
                        receveur.Call("startBandService");

                        break;
                    case 3:
                        // This plugin takes no address; createInstance is called without
                        // arguments.
                        jcReceveur = new AndroidJavaClass("com.tordalor.running.garminconnectiqviewer.GarminStepsManager");
                        jcReceveur.CallStatic("createInstance");
                        receveur = jcReceveur.GetStatic<AndroidJavaObject>("instance");
                        receveur.Call("setContext", new object[] { playerActivityContext });
                        jcReceveur.CallStatic("resetDst");
                        receveur.CallStatic("startBandService");
                        break;
                    case 4:
                        jcReceveur = new AndroidJavaClass("com.tordalor.running.xiaomimiband.SmartBandManager");
                        jcReceveur.CallStatic("createInstance", new object[] { 4, btleFootpodAdress });
                        receveur = jcReceveur.GetStatic<AndroidJavaObject>("instance");
                        receveur.Call("setContext", new object[] { playerActivityContext });
                        jcReceveur.CallStatic("resetDst");
                        receveur.Call("startBandService");
                        break;
                    case 5:
                        jcReceveur = new AndroidJavaClass("bike.tordalor.hrservice.ANTHrReceiver");
                        jcReceveur.CallStatic("createInstance", new object[] { numIdHR.ToString(), numIdStride.ToString() });
                        receveur = jcReceveur.GetStatic<AndroidJavaObject>("instance");
                        receveur.Call("setContext", new object[] { playerActivityContext });
                        receveur.Call("setStrideId", new object[] { ANTPowerId });
                        receveur.Call("setHRId", new object[] { PlayerPrefs.GetInt("HRId", 0) });
                        jcReceveur.CallStatic("setType", 5);
                        receveur.Call("demarrerStride");
                        if (PlayerPrefs.GetInt("HRActive", 0) == 1)
                        {
                            receveur.Call("demarrerHR");
                        }
                        break;
                    case 6:
                        jcReceveur = new AndroidJavaClass("com.tordalor.running.xiaomimiband.SmartBandManager");
                        jcReceveur.CallStatic("createInstance", new object[] { 6, btlePowerAdress });
                        receveur = jcReceveur.GetStatic<AndroidJavaObject>("instance");
                        receveur.Call("setContext", new object[] { playerActivityContext });
                        jcReceveur.CallStatic("resetDst");
                        receveur.Call("startBandService");
                        break;
                    case 7:
                        // A stored valid MAC connects directly. Otherwise a scan starts, and
                        // FixedUpdate completes the connection once the plugin reports a device.
                        if (!appLancee)
                        {
                            if (SettingsScript.IsMAC(btleGeneralAdress))
                            {
                                searchingStride = false;
                                jcReceveur = new AndroidJavaClass("com.tordalor.running.xiaomimiband.SmartBandManager");
                                jcReceveur.CallStatic("createInstance", new object[] { 7, btleGeneralAdress });
                                receveur = jcReceveur.GetStatic<AndroidJavaObject>("instance");
                                receveur.Call("setContext", new object[] { playerActivityContext });
                                jcReceveur.CallStatic("resetDst");
                                receveur.Call("startBandService");
                            }
                            else
                            {
                                jcActivite = new AndroidJavaClass("com.tordalor.running.xiaomimiband.DeviceScanActivity");
                                jcReceveur = new AndroidJavaClass("com.tordalor.running.xiaomimiband.SmartBandManager");
                                jcReceveur.CallStatic("createInstance", new object[] { 7, btleGeneralAdress });
                                receveur = jcReceveur.GetStatic<AndroidJavaObject>("instance");
                                receveur.Call("setContext", new object[] { playerActivityContext });
                                strideTrouve = jcReceveur.GetStatic<int>("bandTrouve");
                                searchingStride = true;
                                jcReceveur.CallStatic("scannerBand");
                                appLancee = true;
                            }
                        }
                        break;
                    case 8:
                        jcReceveur = new AndroidJavaClass("bike.tordalor.hrservice.ANTHrReceiver");
                        jcReceveur.CallStatic("createInstance", new object[] { numIdHR.ToString(), numIdStride.ToString() });
                        receveur = jcReceveur.GetStatic<AndroidJavaObject>("instance");
                        receveur.Call("setContext", new object[] { playerActivityContext });
                        receveur.Call("setStrideId", new object[] { numIDFEC });
                        receveur.Call("setHRId", new object[] { PlayerPrefs.GetInt("HRId", 0) });
                        jcReceveur.CallStatic("setType", 8);
                        // Sends the stored default resistance before the trainer starts, so it
                        // begins at that level.
                        jcReceveur.CallStatic("setTrainerValue", PlayerPrefs.GetFloat("defaultResistanceTrainer", 50));
                        receveur.Call("demarrerStride");
                        if (PlayerPrefs.GetInt("HRActive", 0) == 1) receveur.Call("demarrerHR");
                        break;
                    case 9:
                        jcReceveur = new AndroidJavaClass("com.tordalor.running.xiaomimiband.SmartBandManager");
                        jcReceveur.CallStatic("createInstance", new object[] { 9, btleFTMSBike });
                        receveur = jcReceveur.GetStatic<AndroidJavaObject>("instance");
                        receveur.Call("setContext", new object[] { playerActivityContext });
                        jcReceveur.CallStatic("resetDst");
                        receveur.Call("startBandService");
                        break;
                    case 10:
                        jcReceveur = new AndroidJavaClass("com.tordalor.running.xiaomimiband.SmartBandManager");
                        jcReceveur.CallStatic("createInstance", new object[] { 10, btleFTMSTreadmill });
                        receveur = jcReceveur.GetStatic<AndroidJavaObject>("instance");
                        receveur.Call("setContext", new object[] { playerActivityContext });
                        jcReceveur.CallStatic("resetDst");
                        receveur.Call("startBandService");
                        break;
                    case 11:
                        // Follows the same path as the menu's play-without-sensor button.
                        MainMenuControl mmc = GameObject.Find("Interface").GetComponent<MainMenuControl>();
                        mmc.playWithoutSensorButtonClick();
                        break;
                }

            }
        }
        else
        {
            // In mirror mode, jcReceveur stays null, so FixedUpdate's plugin branch never runs and
            // only the mirror branch applies.
            sensor = GameObject.FindGameObjectWithTag("Sensor").GetComponent<SensorManager>();
            moonRunTrouve = sensor.moonRunTrouve;
            numIdHR = sensor.numIdHR;
            numIdStride = sensor.numIdStride;
            strideType = sensor.strideType;
        }
        // Update writes into these each frame and skips any that are null.
        textHR = GameObject.Find("HRjl").GetComponent<Text>();
        textSpeed = GameObject.Find("Speedjl").GetComponent<Text>();
        textCad = GameObject.Find("Cadjl").GetComponent<Text>();
        textDst = GameObject.Find("Dstjl").GetComponent<Text>();
        textKcal = GameObject.Find("Kcaltxtjl").GetComponent<Text>();
        textSteps = GameObject.Find("Stepsttxtjl").GetComponent<Text>();
    }

    /// <summary>
    /// True for every type except 0, 3, 5 and 8, so type 11 also counts here.
    /// </summary>
    public bool estBLE()
    {
        return strideType != 0 && strideType != 3 && strideType != 5 && strideType != 8;
    }
    /// <summary>
    /// Polls the plugin or the SensorManager, fires gameplay events, handles the race start, sends
    /// resistance, and integrates distance.
    /// </summary>
    void FixedUpdate()
    {
        if (jcReceveur != null && !otherSensorExist)
        {
            // The scan type is replaced by the type the plugin reports, so later checks in this
            // step and in later steps treat the device by its real type.
            if (strideType == 7)
                strideType = jcReceveur.GetStatic<int>("type");
            // Belt counters are read only for types 4 and 7.
            if (strideType == 4 || strideType == 7)
            {
                if (moonRunTrouve)
                {
                    if (moonRunInitialise)
                    {
                        // One event fires per step however much the total grew: for example, 4 to
                        // 6 jumps calls onJump once.
                        if (jcReceveur.GetStatic<int>("jumps") > valeurMoonRunJump && gameObject.tag.Equals("Player"))
                        {
                            GetComponent<PlayerExtras>().onJump();
                        }
                        if (jcReceveur.GetStatic<int>("squats") > valeurMoonRunSquats && gameObject.tag.Equals("Player"))
                        {
                            GetComponent<PlayerExtras>().onPetard();
                        }
                        if (jcReceveur.GetStatic<int>("rturn") > valeurMoonRunRTurn || jcReceveur.GetStatic<int>("lturn") > valeurMoonRunLTurn)
                        {
                            // A turn fires only if a stored turn count was already above zero, so
                            // going from 0 to 1 only records it. Level 9 and a MoonRunTurns
                            // preference of 0 also suppress it.
                            if (valeurMoonRunLTurn > 0 || valeurMoonRunRTurn > 0)
                            {
                                if ((gameObject.tag.Equals("Player") && GameObject.Find("Parametres").GetComponent<Niveau>().numero != 9 && PlayerPrefs.GetInt("MoonRunTurns", 1) == 1))
                                {
                                    GetComponent<PlayerExtras>().onDemiTour();
                                }
                            }
                        }
                        // valeurDirection still holds the previous step's value here.
                        if (valeurDirection != 0 && !infoMoonRunUpsideDownDone)
                        {
                            GameObject.Find("Interface").GetComponent<MainMenuControl>().afficherInGameInfo("Your MoonRun belt seems to be upside down !", 5);
                            infoMoonRunUpsideDownDone = true;
                        }
                    }
                    // Totals are stored after the comparisons so that the next step compares
                    // against them.
                    valeurDirection = jcReceveur.GetStatic<int>("direction");
                    valeurMoonRunJump = jcReceveur.GetStatic<int>("jumps");
                    valeurMoonRunSquats = jcReceveur.GetStatic<int>("squats");
                    valeurMoonRunRTurn = jcReceveur.GetStatic<int>("rturn");
                    valeurMoonRunLTurn = jcReceveur.GetStatic<int>("lturn");
                    moonRunInitialise = true;
                }
                else
                {
                    // Until the belt is found, only the flag is polled.
                    moonRunTrouve = jcReceveur.GetStatic<int>("moonRunTrouve") == 1;
                }
            }
            // estBLE plus types 0, 5 and 8 leaves out only type 3, whose strideConnected is not
            // updated here.
            if (estBLE() || strideType == 5 || strideType == 6 || strideType == 8 || strideType == 0) strideConnected = jcReceveur.GetStatic<int>("connected") == 1;
            if (strideType == 2 || strideType == 1 || strideType == 4 || strideType == 6 || strideType == 7 || strideType == 9 || strideType == 10)
            {
                // A third failed connection attempt makes the game quit through quitterJeuLocal.
                if (jcReceveur.GetStatic<int>("nbConnexionFail") > 2)
                {
                    GameObject.Find("Interface").GetComponent<MainMenuControl>().quitterJeuLocal();
                }
                // Completes the type 7 scan: the found MAC is passed back, the instance is
                // re-read, and the service starts.
                if (jcReceveur.GetStatic<int>("bandTrouve") > 0 && searchingStride)
                {
                    macAdress = jcReceveur.GetStatic<string>("macAdress");
                    jcReceveur.CallStatic("setMacAdress", macAdress);
                    searchingStride = false;
                    receveur = jcReceveur.GetStatic<AndroidJavaObject>("instance");
                    receveur.Call("setContext", new object[] { playerActivityContext });
                    jcReceveur.CallStatic("resetDst");
                    receveur.Call("startBandService");

                }
            }

            valeurCad = jcReceveur.GetStatic<int>("cadence");

            // Non-BLE types take any speed. BLE types take it only while connected or when it is
            // below 1. For example, a disconnected device reporting 3.2 keeps the previous speed.
            if (!estBLE() || strideConnected || jcReceveur.GetStatic<float>("speed") < 1)
            {
                valeurSpeed = jcReceveur.GetStatic<float>("speed");
                // This plugin reports km/h, so 10.8 becomes 3 m/s.
                if (strideType == 3) valeurSpeed = valeurSpeed / 3.6f;
            }
            // Trainer types report no distance, so theirs is built from speed times frame time at
            // the end of FixedUpdate. The others take the plugin's total.
            if (strideType != 5 && strideType != 6 && strideType != 8)
            {
                valeurdst = jcReceveur.GetStatic<int>("distance");
            }
                

            valeurSteps = jcReceveur.GetStatic<int>("nbpas");
            // HR and kcal are read only for the ANT types and type 3. The other types keep their
            // previous values.
            if (strideType == 0 || strideType == 5 || strideType == 8)
            {
                valeurHR = jcReceveur.GetStatic<int>("hr");
                valeurkcal = jcReceveur.GetStatic<int>("kcal");
            }
            if (strideType == 3)
            {
                valeurHR = jcReceveur.GetStatic<int>("hr");
                int n = jcReceveur.GetStatic<int>("nbJump");
                // Each increase fires one jump. A drop, such as 5 to 0 after the device resets,
                // lowers the stored count so that later increases fire again.
                if (n > nbJump)
                {
                    if (gameObject.tag.Equals("Player"))
                    {
                        GetComponent<PlayerExtras>().onJump();
                    }
                    nbJump = n;
                }
                if (n < nbJump)
                {
                    nbJump = n;
                }
                n = jcReceveur.GetStatic<int>("nbReverse");

                if (n > nbReverse)
                {
                    // Same level 9 exclusion as the belt turns.
                    if (gameObject.tag.Equals("Player") && mop._niveau.numero != 9)
                    {
                        GetComponent<PlayerExtras>().onDemiTour();
                    }
                    nbReverse = n;
                }
                if (n < nbReverse)
                {
                    nbReverse = n;
                }
            }
        }
        // Fires events by comparing the SensorManager's values with this component's last copies,
        // then overwrites the copies. There is no first-step gate here, so the first comparison is
        // against the initial zeros.
        if (otherSensorExist)
        {
            if (sensor.moonRunTrouve)
            {
                if (sensor.valeurMoonRunJump > valeurMoonRunJump && gameObject.tag.Equals("Player"))
                {
                    GetComponent<PlayerExtras>().onJump();
                }
                if (sensor.valeurMoonRunSquats > valeurMoonRunSquats && gameObject.tag.Equals("Player"))
                {
                    GetComponent<PlayerExtras>().onPetard();
                }
                if (sensor.valeurMoonRunRTurn > valeurMoonRunRTurn || sensor.valeurMoonRunLTurn > valeurMoonRunLTurn)
                {
                    if (valeurMoonRunRTurn > 0 || valeurMoonRunLTurn > 0)
                    {
                        if ((gameObject.tag.Equals("Player") && GameObject.Find("Parametres").GetComponent<Niveau>().numero != 9 && PlayerPrefs.GetInt("MoonRunTurns", 1) == 1))
                        {
                            GetComponent<PlayerExtras>().onDemiTour();
                        }
                    }
                }
            }
            valeurDirection = sensor.valeurDirection;
            valeurMoonRunJump = sensor.valeurMoonRunJump;
            valeurMoonRunSquats = sensor.valeurMoonRunSquats;
            valeurMoonRunRTurn = sensor.valeurMoonRunRTurn;
            valeurMoonRunLTurn = sensor.valeurMoonRunLTurn;
            strideConnected = sensor.strideConnected;
            valeurCad = sensor.valeurCad;
            valeurHR = sensor.valeurHR;
            valeurSteps = sensor.valeurSteps;
            valeurSpeed = sensor.valeurSpeed;
            valeurkcal = sensor.valeurkcal;
            strideType = sensor.strideType;
            // Trainer types keep the distance integrated at the end of this method.
            if (strideType != 5 && strideType != 6 && strideType != 8)
            {
                valeurdst = sensor.valeurdst;
            }
            // Decreases need no handling here because the counts are copied after the comparison.
            if (sensor.nbJump > nbJump)
            {
                if (gameObject.tag.Equals("Player"))
                {
                    GetComponent<PlayerExtras>().onJump();
                }
            }
            if (sensor.nbReverse > nbReverse)
            {
                if (gameObject.tag.Equals("Player"))
                {
                    GetComponent<PlayerExtras>().onDemiTour();
                }
            }
            nbJump = sensor.nbJump;
            nbReverse = sensor.nbReverse;
        }
        // Single player: the first step with speed above zero sets both flags and calls
        // onFootpodConnected once. Multiplayer: the master sends it once and only sets
        // ordreSynchroDepartEnvoye. Other clients start only through a forced start while no
        // footpod is connected.
        if (!razDepartEffectue || !ordreSynchroDepartEnvoye)
        {
            if ((valeurSpeed > 0 && (PhotonNetwork.isMasterClient || !RetainedUserPicksScript.Instance.multiplayerGame)) || (GameObject.Find("Parametres").GetComponent<Niveau>().force_depart && !GameObject.Find("Parametres").GetComponent<Niveau>().footpodConnected))
            {
                if (RetainedUserPicksScript.Instance.multiplayerGame && PhotonNetwork.isMasterClient && !ordreSynchroDepartEnvoye)
                {
                    ordreSynchroDepartEnvoye = true;
                    GameObject.Find("Parametres").GetComponent<Niveau>().onFootpodConnected();
                }
                if (!RetainedUserPicksScript.Instance.multiplayerGame || (GameObject.Find("Parametres").GetComponent<Niveau>().force_depart && !GameObject.Find("Parametres").GetComponent<Niveau>().footpodConnected))
                {
                    razDepartEffectue = true;
                    ordreSynchroDepartEnvoye = true;
                    GameObject.Find("Parametres").GetComponent<Niveau>().onFootpodConnected();
                }

            }
        }
        // Resistance follows the slope only for types 8 and 9 and only while connected.
        if ((strideType == 8 || strideType == 9) && strideConnected)
        {
            float resValue = 0;
            timeSinceLastResistance += Time.deltaTime;
            if (timeSinceLastResistance > periodForResistanceUpdate)
            {
                timeSinceLastResistance = 0;
                if (mop.pente >= 0)
                {
                    // A slope of 30 maps to the full range. Example: default 20, max 60, pente 15
                    // gives 0.5*40 = 20, and setTrainerResistanceValue then requests 40.
                    resValue = (mop.pente / 30) * (defaultMaxResitanceTrainer - defaultResitanceTrainer);
                }
                else
                {
                    resValue = (mop.pente / 30) * (defaultResitanceTrainer - defaultMinResitanceTrainer);
                }
                // Keeps the offset within [-default, max-default], so the request stays within
                // 0..max before the 0..100 clamp. With the values above, pente 45 gives 60 and is
                // clamped to 40.
                resValue = Mathf.Clamp(resValue, -defaultResitanceTrainer, defaultMaxResitanceTrainer - defaultResitanceTrainer);
                setTrainerResistanceValue(resValue);
            }
        }
		// The one-time AI speed adjustment waits until a type 7 scan has resolved. Types other
		// than 4 just set the flag.
		if(!moonRunSpeedAdjusted && strideType!=7){
			moonRunSpeedAdjusted=true;
			if(strideType==4){
				//running case
				if(mop._niveau.distanceTour<2000f&&mop._niveau.distanceTour>1000f){
				   mop._niveau.reduceAISpeed(1.1857144f);
		   		}
		   		if(mop._niveau.distanceTour<500f){
					//1205m/723m
				   mop._niveau.reduceAISpeed(1205f/723f);
		   		}
		   		if(mop._niveau.distanceTour<4000f&&mop._niveau.distanceTour>2000f){
				   mop._niveau.reduceAISpeed(1.1076922f);
		   		}			
				Debug.Log("Running AI speed adjusted");
			}
		}
		// In FixedUpdate, Time.deltaTime is the fixed step. At 4 m/s and 0.02 s, each step adds
		// 0.08 m, or 0.2 m in riding mode.
		if(Preferences.Instance.ridingMode){
			valeurdst += valeurSpeed*2.5f*Time.deltaTime;
		}else{
			valeurdst += valeurSpeed*Time.deltaTime;
		}
    }
    /// <summary>
    /// Display only: it formats the fields filled by FixedUpdate.
    /// </summary>
    void Update()
    {
        if (textHR != null)
        {
            textHR.text = valeurHR.ToString();
        }
        if (textCad != null)
        {
            textCad.text = valeurCad.ToString();
        }
        if (textSpeed != null)
        {
            // Trainer types 5, 6, 8 and 9, and type 11 in riding mode, show power from
            // Preferences.speedToPower instead of km/h.
            if (strideType != 5 && strideType != 6 && strideType != 8 && strideType != 9 && (strideType!=11 || !Preferences.Instance.ridingMode))
            {
                // For example, 3.47 m/s becomes Round(124.92)/10 = 12.5. Strings longer than four
                // characters keep their first four, so 100.4 shows as "100.".
                float r = Mathf.Round(valeurSpeed * 36) / 10;
                if (r.ToString().Length > 4) textSpeed.text = r.ToString().Substring(0, 4);
                else textSpeed.text = r.ToString();
            }
            else
            {
                float pw = Preferences.speedToPower(valeurSpeed);
                textSpeed.text = Mathf.RoundToInt(pw).ToString();
            }
        }
        if (textDst != null)
        {
            // For example, 12340 m shows as "12.34". Hundredths below 10 get a leading zero so
            // they are not read as tenths.
            textDst.text = Mathf.Floor(valeurdst / 1000) + "." + (Mathf.Floor(100 * (valeurdst / 1000 - Mathf.Floor(valeurdst / 1000))) < 10 ? "0" : "") + Mathf.Floor(100 * (valeurdst / 1000 - Mathf.Floor(valeurdst / 1000)));
        }
        // The kcal text is written only once the value is positive, so it keeps its scene text
        // until then.
        if (textKcal != null && valeurkcal > 0)
        {
            textKcal.text = valeurkcal.ToString();
        }
        if (textSteps != null)
        {
            textSteps.text = valeurSteps.ToString();
        }
    }

    /// <summary>
    /// Type 3 stops through its instance, and the SmartBandManager types stop through the static
    /// stopBandService. Type 11 and any other type make no stop call but still reach the release
    /// steps below.
    /// </summary>
    public void shutDownDevice()
    {
        if (jcReceveur != null && receveur != null)
        {
            switch (strideType)
            {
                case 0:
                    receveur.Call("stopperHR");
                    receveur.Call("stopperStride");
                    break;
                case 1:
                    jcReceveur.CallStatic("stopBandService");
                    break;
                case 2:
                    jcReceveur.CallStatic("stopBandService");
                    break;
                case 3:
                    receveur.Call("stopBandService");
                    break;
                case 4:
                    jcReceveur.CallStatic("stopBandService");
                    break;
                case 5:
                    receveur.Call("stopperHR");
                    receveur.Call("stopperStride");
                    break;
                case 6:
                    jcReceveur.CallStatic("stopBandService");
                    break;
                case 7:
                    jcReceveur.CallStatic("stopBandService");
                    break;
                case 8:
                    receveur.Call("stopperHR");
                    receveur.Call("stopperStride");
                    break;
                case 9:
                    jcReceveur.CallStatic("stopBandService");
                    break;
                case 10:
                    jcReceveur.CallStatic("stopBandService");
                    break;
            }
        }
        if (playerActivityContext != null) playerActivityContext.Dispose();
        if (receveur != null) receveur.Dispose();
        if (jcReceveur != null) jcReceveur.Dispose();
        if (jcActivite != null) jcActivite.Dispose();
        // Clearing these makes FixedUpdate skip the plugin branch, makes setTrainerResistanceValue
        // return early, and makes a later call skip the stop calls.
        receveur = null;
        jcReceveur = null;
    }

    /// <summary>
    /// Stops the device when the component is destroyed.
    /// </summary>
    public void OnDestroy()
    {
        shutDownDevice();
    }

    public void Init1()
    {
    }
}
