/*
 * Connects the game to an Android sensor plugin through Unity's Java interop and copies its
 * readings into public fields. The connect path is searchSensor → waitAndScan → searchSensorAfter
 * → resetValues → scanner. resetValues must run before scanner, because scanner uses the type and
 * addresses that resetValues loads. scanner picks a Java class by strideType, creates its instance
 * with the activity context and starts it; deconnexion stops the plugin and disposes those
 * handles. Each physics step, FixedUpdate reads the plugin's static fields, ends the scan, passes
 * counter rises to PlayerExtras and, for types 8 and 9, turns the player's slope into trainer
 * resistance. Update writes speed or power to the tagged indicator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SensorManager : MonoBehaviour
{
    /// <summary>
    /// Java class handle of the active plugin. Every reading in FixedUpdate is a static field read
    /// through it, and a null value skips all polling.
    /// </summary>
    public AndroidJavaClass jcReceveur;
    /// <summary>
    /// Instance taken from the class's static "instance" field. scanner builds a new plugin only
    /// while this is null, so a disconnected state is needed before a fresh connection.
    /// </summary>
    AndroidJavaObject receveur;
    public int valeurHR;
    public int valeurCad;
    public int valeurDirection;
    /// <summary>
    /// Last jump, squat and turn counts read from the plugin. The next step compares against them
    /// to see whether a counter has risen.
    /// </summary>
    public int valeurMoonRunJump;
    public int valeurMoonRunSquats;
    public int valeurMoonRunRTurn;
    public int valeurMoonRunLTurn;
    public bool moonRunTrouve;
    public bool moonRunInitialise;
    public int valeurkcal;
    /// <summary>
    /// Types 5, 6 and 8 build this by summing speed over time. Every other type copies the plugin's
    /// "distance" field.
    /// </summary>
    public float valeurdst;
    public int valeurSteps;
    /// <summary>
    /// Read from the plugin's "speed" field. Update multiplies it by 3.6 for display, so it is used
    /// as metres per second.
    /// </summary>
    public float valeurSpeed;
    /// <summary>
    /// Activity context passed to each plugin through setContext. scanner fetches it only when it
    /// builds a receiver.
    /// </summary>
    AndroidJavaObject playerActivityContext = null;

    private int id;

    /// <summary>
    /// Seconds between two resistance sends in FixedUpdate.
    /// </summary>
    float periodForResistanceUpdate = 1;
    /// <summary>
    /// Field initialisers only. scanner replaces this value and the maximum below with the stored
    /// preferences before any resistance is computed.
    /// </summary>
    float defaultResitanceTrainer = 20;
    float defaultMaxResitanceTrainer = 60;

    /// <summary>
    /// Waits six seconds, then sends the stored default resistance as the offset to
    /// setTrainerResistanceValue.
    /// </summary>
    IEnumerator startBLEBikeTrainer()
    {
        yield return new WaitForSeconds(6);
        setTrainerResistanceValue(PlayerPrefs.GetFloat("defaultResistanceTrainer", 50));
    }

    public void setTrainerResistanceValue(float f)
    {
        if (jcReceveur != null)
        {
            // The offset is added to the stored default and the sum is clamped to 0–100. With 50
            // stored: f = 12 gives 62, f = 70 gives 100, and f = −60 gives 0.
            float resistanceValue = Mathf.Min(100, Mathf.Max(0, PlayerPrefs.GetFloat("defaultResistanceTrainer", 50) + f));
            jcReceveur.CallStatic("setTrainerValue", resistanceValue);
        }
    }

    /// <summary>
    /// False only for types 0, 3, 5 and 8. It is true for 1, 2, 4, 6, 7, 9, 10 and for any other
    /// value.
    /// </summary>
    public bool estBLE() {
        return this.strideType != 0 && this.strideType != 3 && this.strideType != 5 && this.strideType != 8;
    }

    /// <summary>
    /// Lower bound used for downhill resistance. It is set in scanner from the stored default and
    /// maximum.
    /// </summary>
    float defaultMinResitanceTrainer;
    public void scanner()
    {
        scanning = true;
        this.defaultResitanceTrainer = PlayerPrefs.GetFloat("defaultResistanceTrainer", 20);
        this.defaultMaxResitanceTrainer = PlayerPrefs.GetFloat("defaultMaxResistanceTrainer", 60);
        // When maximum equals default, the minimum is raised to the same value, so downhill
        // variation becomes zero. Otherwise the minimum is 0. Example: default 20 with maximum 60
        // gives minimum 0.
        if (this.defaultMaxResitanceTrainer == this.defaultResitanceTrainer)
        {
            this.defaultMinResitanceTrainer = this.defaultResitanceTrainer;
        } else
        {
            this.defaultMinResitanceTrainer = 0;
        }
        
        // An existing receiver is kept as is. Only types 0, 5 and 8 are disconnected first in
        // searchSensor.
        if (receveur == null)
        {
            // The using block disposes only the helper class handle. The activity object read from
            // it is kept for setContext.
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                playerActivityContext = jc.GetStatic<AndroidJavaObject>("currentActivity");
            }
            // Each case creates the plugin instance, gives it the context and starts it. Types 0,
            // 5 and 8 use one receiver class; types 1, 2, 4, 6, 7, 9 and 10 use one shared manager
            // class that receives the type number and that type's stored address.
            switch (this.strideType)
            {
                case 0:
                    this.jcReceveur = new AndroidJavaClass("bike.tordalor.hrservice.ANTHrReceiver");
                    // numIdHR and numIdStride are reset to 0 by resetValues, so these arguments
                    // are "0" on this path.
                    this.jcReceveur.CallStatic("createInstance", this.numIdHR.ToString(), this.numIdStride.ToString());
                    receveur = this.jcReceveur.GetStatic<AndroidJavaObject>("instance");
                    receveur.Call("setContext", playerActivityContext);
                    receveur.Call("setStrideId", PlayerPrefs.GetInt("strideId", 0));
                    receveur.Call("setHRId", PlayerPrefs.GetInt("HRId", 0));
                    this.jcReceveur.CallStatic("setType", 0);

                    receveur.Call("demarrerStride");
                    // The heart-rate channel starts only when the stored HRActive flag is 1. The
                    // stride channel always starts.
                    if (PlayerPrefs.GetInt("HRActive", 0) == 1)
                    {
                        receveur.Call("demarrerHR");
                    }
                    break;
                case 1:
                    this.jcReceveur = new AndroidJavaClass("com.tordalor.running.xiaomimiband.SmartBandManager");
                    this.jcReceveur.CallStatic("createInstance", 1, this.xiaomiMI1Adress);
                    receveur = this.jcReceveur.GetStatic<AndroidJavaObject>("instance");
                    receveur.Call("setContext", playerActivityContext);
                    this.jcReceveur.CallStatic("resetDst");
                    receveur.Call("startBandService");
                    break;
                case 2:
                    this.jcReceveur = new AndroidJavaClass("com.tordalor.running.xiaomimiband.SmartBandManager");
                    this.jcReceveur.CallStatic("createInstance", 2, this.xiaomiMI2Adress);
                    receveur = this.jcReceveur.GetStatic<AndroidJavaObject>("instance");
                    receveur.Call("setContext", playerActivityContext);
                    this.jcReceveur.CallStatic("resetDst");

                    receveur.Call("startBandService");
                    break;
                // Type 3 creates its instance without an address. The stored garminAdress is
                // loaded by resetValues but not passed here.
                case 3:
                    this.jcReceveur = new AndroidJavaClass("com.tordalor.running.garminconnectiqviewer.GarminStepsManager");
                    this.jcReceveur.CallStatic("createInstance");
                    receveur = this.jcReceveur.GetStatic<AndroidJavaObject>("instance");
                    receveur.Call("setContext", playerActivityContext);
                    this.jcReceveur.CallStatic("resetDst");
                    receveur.CallStatic("startBandService");
                    break;
                case 4:
                    this.jcReceveur = new AndroidJavaClass("com.tordalor.running.xiaomimiband.SmartBandManager");
                    this.jcReceveur.CallStatic("createInstance", 4, this.btleFootpodAdress);
                    receveur = this.jcReceveur.GetStatic<AndroidJavaObject>("instance");
                    receveur.Call("setContext", playerActivityContext);
                    this.jcReceveur.CallStatic("resetDst");
                    receveur.Call("startBandService");
                    break;
                case 5:
                    this.jcReceveur = new AndroidJavaClass("bike.tordalor.hrservice.ANTHrReceiver");
                    this.jcReceveur.CallStatic("createInstance", this.numIdHR.ToString(), this.numIdStride.ToString());
                    receveur = this.jcReceveur.GetStatic<AndroidJavaObject>("instance");
                    receveur.Call("setContext", playerActivityContext);
                    // Type 5 differs from type 0 only in the stride id, which comes from
                    // ANTPowerId as loaded by resetValues.
                    receveur.Call("setStrideId", this.ANTPowerId);
                    receveur.Call("setHRId", PlayerPrefs.GetInt("HRId", 0));
                    this.jcReceveur.CallStatic("setType", 5);

                    receveur.Call("demarrerStride");
                    if (PlayerPrefs.GetInt("HRActive", 0) == 1)
                    {
                        receveur.Call("demarrerHR");
                    }
                    break;
                case 6:
                    this.jcReceveur = new AndroidJavaClass("com.tordalor.running.xiaomimiband.SmartBandManager");
                    this.jcReceveur.CallStatic("createInstance", 6, this.btlePowerAdress);
                    receveur = this.jcReceveur.GetStatic<AndroidJavaObject>("instance");
                    receveur.Call("setContext", playerActivityContext);
                    this.jcReceveur.CallStatic("resetDst");
                    receveur.Call("startBandService");
                    break;
                case 7:
                    // A stored address that passes SettingsScript.IsMAC is connected to directly,
                    // and no search is started.
                    if (SettingsScript.IsMAC(btleGeneralAdress))
                    {
                        this.searchingStride = false;
                        this.jcReceveur = new AndroidJavaClass("com.tordalor.running.xiaomimiband.SmartBandManager");
                        this.jcReceveur.CallStatic("createInstance", 7, this.btleGeneralAdress);
                        receveur = this.jcReceveur.GetStatic<AndroidJavaObject>("instance");
                        receveur.Call("setContext", playerActivityContext);

                        this.jcReceveur.CallStatic("resetDst");
                        this.jcReceveur.CallStatic("setMultiplayer");
                        receveur.Call("startBandService");
                    }
                    else
                    {
                        this.jcActivite = new AndroidJavaClass("com.tordalor.running.xiaomimiband.DeviceScanActivity");
                        this.jcReceveur = new AndroidJavaClass("com.tordalor.running.xiaomimiband.SmartBandManager");
                        this.jcReceveur.CallStatic("createInstance", 7, this.btleGeneralAdress);
                        receveur = this.jcReceveur.GetStatic<AndroidJavaObject>("instance");
                        receveur.Call("setContext", playerActivityContext);

                        this.strideTrouve = this.jcReceveur.GetStatic<int>("bandTrouve");
                        this.searchingStride = true;
                        this.jcReceveur.CallStatic("setMultiplayer");
                        this.jcReceveur.CallStatic("scannerBand");
                    }
                    break;
                case 8:
                    this.jcReceveur = new AndroidJavaClass("bike.tordalor.hrservice.ANTHrReceiver");
                    this.jcReceveur.CallStatic("createInstance", this.numIdHR.ToString(), this.numIdStride.ToString());
                    receveur = this.jcReceveur.GetStatic<AndroidJavaObject>("instance");
                    receveur.Call("setContext", playerActivityContext);
                    // When a Windows client is logged in, the preference key gets the client id as
                    // a suffix, so each client keeps its own id.
                    receveur.Call("setStrideId", PlayerPrefs.GetInt("ANTFECId" + (Preferences.Instance.windowsClientLoggedIn ? Preferences.Instance.tordalorClientId.ToString() : ""), 0));
                    receveur.Call("setHRId", PlayerPrefs.GetInt("HRId", 0));
                    this.jcReceveur.CallStatic("setType", 8);
                    // Sends the stored default resistance (50 if unset) as the trainer's starting
                    // value before the stride channel starts.
                    jcReceveur.CallStatic("setTrainerValue", PlayerPrefs.GetFloat("defaultResistanceTrainer", 50));
                    receveur.Call("demarrerStride");
                    if (PlayerPrefs.GetInt("HRActive", 0) == 1)
                    {
                        receveur.Call("demarrerHR");
                    }
                    break;
                case 9:
                    this.jcReceveur = new AndroidJavaClass("com.tordalor.running.xiaomimiband.SmartBandManager");
                    // Types 9 and 10 follow the same manager path as type 6, each with its own
                    // stored address.
                    this.jcReceveur.CallStatic("createInstance", 9, this.btleFTMSBike);
                    receveur = this.jcReceveur.GetStatic<AndroidJavaObject>("instance");
                    receveur.Call("setContext", playerActivityContext);
                    this.jcReceveur.CallStatic("resetDst");
                    receveur.Call("startBandService");
                    break;
                case 10:
                    this.jcReceveur = new AndroidJavaClass("com.tordalor.running.xiaomimiband.SmartBandManager");
                    this.jcReceveur.CallStatic("createInstance", 10, this.btleFTMSTreadmill);
                    receveur = this.jcReceveur.GetStatic<AndroidJavaObject>("instance");
                    receveur.Call("setContext", playerActivityContext);
                    this.jcReceveur.CallStatic("resetDst");
                    receveur.Call("startBandService");
                    break;
            }
        }
    }

    private IEnumerator checkBLED112Device()
    {
        yield return new WaitForSeconds(5);
        
    }

    /// <summary>
    /// Reloads type and addresses from PlayerPrefs and clears detection flags. Each read is wrapped
    /// in try/catch, so a failed read falls back to type 7, an empty string or 0.
    /// </summary>
    void resetValues()
    {
        this.strideTrouve = 0;
        this.moonRunTrouve = false;
        this.moonRunInitialise = false;
        this.numIdHR = 0;
        this.numIdStride = 0;
        try
        {
            // Type 7 is the default when nothing is stored.
            this.strideType = PlayerPrefs.GetInt("strideType", 7);
        }
        catch
        {
            this.strideType = 7;
        }
        try
        {
            this.xiaomiMI1Adress = PlayerPrefs.GetString("xiaomiMI1Adress");
        }
        catch
        {
            this.xiaomiMI1Adress = string.Empty;
        }

        try
        {
            this.xiaomiMI2Adress = PlayerPrefs.GetString("xiaomiMI2Adress");
        }
        catch
        {
            this.xiaomiMI2Adress = string.Empty;
        }

        try
        {
            this.garminAdress = PlayerPrefs.GetString("garminAdress");
        }
        catch
        {
            this.garminAdress = string.Empty;
        }

        try
        {
            this.btleFootpodAdress = PlayerPrefs.GetString("btleFootpodAdress");
        }
        catch
        {
            this.btleFootpodAdress = string.Empty;
        }
        try
        {
            // Same per-client key suffix as case 8 in scanner, so the power id is read for the
            // logged-in client.
            if (Preferences.Instance.windowsClientLoggedIn)
            {
                this.ANTPowerId = PlayerPrefs.GetInt("ANTPowerId" + Preferences.Instance.tordalorClientId.ToString());
            }else{
                this.ANTPowerId = PlayerPrefs.GetInt("ANTPowerId");
            }
        }
        catch
        {
            this.ANTPowerId = 0;
        }

        try
        {
            this.btlePowerAdress = PlayerPrefs.GetString("btlePowerAdress");
        }
        catch
        {
            this.btlePowerAdress = string.Empty;
        }
        // These three reads pass an explicit empty default instead of using try/catch.
        this.btleGeneralAdress = PlayerPrefs.GetString("btleGeneralAdress", string.Empty);
        this.btleFTMSBike = PlayerPrefs.GetString("btleFTMSBikeAdress", string.Empty);
        this.btleFTMSTreadmill = PlayerPrefs.GetString("btleFTMSTreadmillAdress", string.Empty);
    }

    /// <summary>
    /// Last jump and reverse counts seen for type 3. Used to spot increases.
    /// </summary>
    public int nbJump;
    public int nbReverse;

    /// <summary>
    /// Sets status to 0, then stops the plugin. Types 0, 5 and 8 stop both HR and stride channels
    /// on the instance; type 3 stops through the instance; the other types stop through the class.
    /// </summary>
    public void deconnexion()
    {
        Preferences.Instance.multiplayerSensorStatus = 0;
        if (jcReceveur != null && receveur != null)
        {
            switch (this.strideType)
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

        // Releases every Java handle held. Only receveur and jcReceveur are reset to null
        // afterwards, which stops FixedUpdate polling and lets scanner rebuild.
        if (playerActivityContext != null)
        {
            this.playerActivityContext.Dispose();
        }
        if (this.receveur != null)
        {
            this.receveur.Dispose();
        }
        if (this.jcReceveur != null)
        {
            this.jcReceveur.Dispose();
        }
        if (this.jcActivite != null)
        {
            this.jcActivite.Dispose();
        }
        
        this.receveur = null;
        this.jcReceveur = null;
    }

    /// <summary>
    /// For types 0, 5 and 8 this disconnects first, so scanner recreates their receiver. For other
    /// types an existing receiver stays in place and scanner only resets settings and flags.
    /// </summary>
    public void searchSensor()
    {
        if(this.strideType == 0 || this.strideType == 5 || this.strideType == 8)
        {
            deconnexion();
        }
        // Started by name, so StopCoroutine("waitAndScan") can cancel it. The one-second delay
        // comes before the rescan.
        StartCoroutine("waitAndScan");
    }

    IEnumerator waitAndScan()
    {
        yield return new WaitForSeconds(1);
        searchSensorAfter();
    }

    public float scanStartTime;

    public void searchSensorAfter()
    {
        // Uses unscaled real time, so the 30-second timeout in FixedUpdate still runs when
        // timeScale is 0.
        scanStartTime = Time.realtimeSinceStartup;
        resetValues();
        // Marks the search as in progress before the panel refreshes, so the panel shows the new
        // status.
        Preferences.Instance.multiplayerSensorStatus = 3;
        if (GameObject.Find("Interface").GetComponent<MenuControl>() != null) GameObject.Find("Interface").GetComponent<MenuControl>().majSensorCheckInfo();
        scanner();
    }

    /// <summary>
    /// Stops the search, hides the check panel, restores settings from storage, then opens the
    /// settings menu on its sensor page. Restore happens before the panel is shown.
    /// </summary>
    public void stopAndHideGoToSettings()
    {
        this.stopSearchSensor();
        GameObject.Find("Interface").GetComponent<MenuControl>().hideSensorCheckPanel();
        GameObject.Find("Interface").GetComponent<MenuControl>().settingsPanel.GetComponent<SettingsScript>().Restaurer();
        GameObject.Find("Interface").GetComponent<MenuControl>().showToggleSettingsPanel();
        GameObject.Find("Interface").GetComponent<MenuControl>().settingsPanel.GetComponent<SettingsMenuControl>().showSensorPanel();
    }

    /// <summary>
    /// Marks the search stopped, then disconnects: deconnexion stops the active plugin (band types
    /// through the class, the others through the instance). After a scan that timed out the plugin
    /// is already released, so there is nothing to stop.
    /// </summary>
    public void stopSearchSensor()
    {
        Preferences.Instance.multiplayerSensorStatus = 1;
        if (GameObject.Find("Interface").GetComponent<MenuControl>() != null) GameObject.Find("Interface").GetComponent<MenuControl>().majSensorCheckInfo();
        this.deconnexion();
    }

    /// <summary>
    /// Called once from FixedUpdate when the scan succeeds. Sets the checked status and writes
    /// type, address and "Connected" into the check panel.
    /// </summary>
    public void capteurTrouve()
    {
        Preferences.Instance.multiplayerSensorStatus = Preferences.SENSOR_CHECKED;
        if (GameObject.Find("Interface").GetComponent<MenuControl>() != null) GameObject.Find("Interface").GetComponent<MenuControl>().majSensorCheckInfo();
        GameObject interfaceG = GameObject.Find("Interface");
        if (interfaceG != null)
        {
            interfaceG.GetComponent<MenuControl>().sensorCheckType.text = "" + this.strideType;
            // macAdress is only set when FixedUpdate completes a scan, so it stays null after a
            // direct connection by address.
            if (this.macAdress != null) interfaceG.GetComponent<MenuControl>().sensorCheckId.text = "" + this.macAdress;
            interfaceG.GetComponent<MenuControl>().sensorCheckStatus.text = "Connected";
        }
    }

    public int ANTPowerId;
    public int numIdHR;
    public int numIdStride;
    /// <summary>
    /// Read once from the plugin when a type 7 scan starts. When it equals 1, FixedUpdate also
    /// writes speed to speedMenuDisplay.
    /// </summary>
    public int strideTrouve;
    public int strideType;
    public string xiaomiMI1Adress;
    public string xiaomiMI2Adress;
    public string garminAdress;
    public string btleFootpodAdress;
    public string btlePowerAdress;
    public string btleGeneralAdress;
    public string btleFTMSBike;
    public string btleFTMSTreadmill;
    private string macAdress;
    /// <summary>
    /// True while a type 7 scan waits for the plugin to report a device.
    /// </summary>
    private bool searchingStride = false;
    public bool strideConnected = false;
    public bool scanning = false;

    public Text speedMenuDisplay;

    /// <summary>
    /// Created only by the type 7 scan path and disposed in deconnexion.
    /// </summary>
    private AndroidJavaClass jcActivite;

    /// <summary>
    /// Polls the plugin each physics step. Scan success or timeout is decided first, then readings
    /// are copied. Slope-driven resistance runs after, outside the plugin check.
    /// </summary>
    void FixedUpdate()
    {
        if (this.jcReceveur != null)
        {
            if (scanning)
            {
                // Either a reported connection or any positive speed counts as success.
                // DontDestroyOnLoad then keeps this object across scene loads.
                if (strideConnected || this.valeurSpeed > 0)
                {
                    scanning = false;
                    if(GameObject.Find("Interface") != null) GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("Sensor found!", 2);
                    DontDestroyOnLoad(this.gameObject);
                    this.capteurTrouve();
                    GameObject.Find("Interface").GetComponent<NavigationMenuPrincipal>().OnMultiplayerSensorChecked();
                }
            }

            // Timeout check. Only reached if the success branch above did not already clear
            // scanning on this step.
            if (scanning)
            {
                if (Time.realtimeSinceStartup - scanStartTime > 30)
                {
                    scanning = false;
                    this.stopSearchSensor();
                    if (GameObject.Find("Interface") != null) GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("Sensor not found, please try again", 3);
                    // stopSearchSensor has released the plugin (jcReceveur is null): nothing more to read.
                    return;
                }
            }

            if(this.strideTrouve == 1 && this.speedMenuDisplay != null)
            {
                this.speedMenuDisplay.text = this.valeurSpeed.ToString();
            }

            // While the type is 7, the plugin's "type" field replaces it. After that it stays on
            // the type the plugin reports, which can change which branches below run.
            if (this.strideType == 7)
                this.strideType = this.jcReceveur.GetStatic<int>("type");
            if (this.strideType == 4 || this.strideType == 7)
            {
                if (this.moonRunTrouve)
                {
                    // The first step after moonRunTrouve only stores the counters, because
                    // moonRunInitialise is false. Events fire from the next step on, when a
                    // counter exceeds its stored value.
                    if (this.moonRunInitialise)
                    {
                        if (this.jcReceveur.GetStatic<int>("jumps") > this.valeurMoonRunJump)
                        {
                            UnityEngine.Debug.Log("MoonRun Jump detected");
                            if (this.gameObject.tag.Equals("Player")) this.GetComponent<PlayerExtras>().onJump();
                        }
                        if (this.jcReceveur.GetStatic<int>("squats") > this.valeurMoonRunSquats)
                        {
                            UnityEngine.Debug.Log("MoonRun Squat detected");
                            if (this.gameObject.tag.Equals("Player")) this.GetComponent<PlayerExtras>().onPetard();
                        }
                        if (this.jcReceveur.GetStatic<int>("rturn") > this.valeurMoonRunRTurn || this.jcReceveur.GetStatic<int>("lturn") > this.valeurMoonRunLTurn)
                        {
                            // A turn fires only once either stored turn count is above zero. A
                            // rise from 0/0 only updates the stored counts.
                            if (this.valeurMoonRunLTurn > 0 || this.valeurMoonRunRTurn > 0)
                            {
                                UnityEngine.Debug.Log("MoonRun Turn detected");
                                if (this.gameObject.tag.Equals("Player")) this.GetComponent<PlayerExtras>().onDemiTour();
                            }
                        }
                    }
                    this.valeurDirection = this.jcReceveur.GetStatic<int>("direction");
                    this.valeurMoonRunJump = this.jcReceveur.GetStatic<int>("jumps");
                    this.valeurMoonRunSquats = this.jcReceveur.GetStatic<int>("squats");
                    this.valeurMoonRunRTurn = this.jcReceveur.GetStatic<int>("rturn");
                    this.valeurMoonRunLTurn = this.jcReceveur.GetStatic<int>("lturn");
                    this.moonRunInitialise = true;
                }
                else
                {
                    // Until the plugin reports this flag as 1, only the flag is read and no
                    // counters are stored.
                    this.moonRunTrouve = this.jcReceveur.GetStatic<int>("moonRunTrouve") == 1;
                }
            }

            // Every type except 3 reads "connected" here. The flag then gates speed updates and
            // resistance.
            if (estBLE() || this.strideType == 5 || this.strideType == 6 || this.strideType == 8 || this.strideType == 0
                || this.strideType == 9 || this.strideType == 10)
            {
                this.strideConnected = this.jcReceveur.GetStatic<int>("connected") == 1;
                // Set after a type 7 scan completes. It is cleared on the next step, and
                // resistance variation is activated only if the type has by then become 9.
                if(waitingForResistanceVariationActivation)
                {
                    waitingForResistanceVariationActivation = false;
                    if(this.strideType == 9)
                    {
                        this.jcReceveur.CallStatic("activateResistanceVariation");
                    }
                }
            }

            if(this.strideType == 2 || this.strideType == 1 || this.strideType == 4 || this.strideType == 6 || this.strideType == 7 || this.strideType == 9
                || this.strideType == 10
            )
            {
                if(this.jcReceveur.GetStatic<int>("nbConnexionFail") > 2)
                {
                }
                // Completes a type 7 scan: takes the plugin's reported address, starts its service
                // and stops searching, so this block runs once per scan.
                if(this.jcReceveur.GetStatic<int>("bandTrouve") > 0 && this.searchingStride)
                {
                    this.macAdress = this.jcReceveur.GetStatic<string>("macAdress");
                    this.jcReceveur.CallStatic("setMacAdress", this.macAdress);
                    this.searchingStride = false;
                    receveur = this.jcReceveur.GetStatic<AndroidJavaObject>("instance");
                    receveur.Call("setContext", playerActivityContext);
                    this.jcReceveur.CallStatic("resetDst");
                    this.jcReceveur.CallStatic("setMultiplayer");
                    receveur.Call("startBandService");
                    waitingForResistanceVariationActivation = true;
                }
            }
            
            this.valeurCad = this.jcReceveur.GetStatic<int>("cadence");
            // For BLE types a new speed is taken only when connected or when the plugin's value is
            // below 1. Otherwise the previous speed is kept. Non-BLE types always take it.
            if (!estBLE() || this.strideConnected || this.jcReceveur.GetStatic<float>("speed") < 1) { 
                this.valeurSpeed = this.jcReceveur.GetStatic<float>("speed");
                if (this.strideType == 3)
                {
                    // Divides type 3's reading by 3.6 to put it on the same scale as the others.
                    // Example: 18 becomes 5.
                    this.valeurSpeed = this.valeurSpeed / 3.6f;
                }
            }

            if (this.strideType == 5 || this.strideType == 6 || this.strideType == 8) {
                // Sums speed times step duration. At 5 per second with 0.02-second steps, distance
                // grows by 0.1 each step.
                this.valeurdst += this.valeurSpeed * Time.deltaTime;
            } else {
                this.valeurdst = this.jcReceveur.GetStatic<int>("distance");
            }
            
            this.valeurSteps = this.jcReceveur.GetStatic<int>("nbpas");
            // Heart rate and calories are read for types 0, 5 and 8. Type 3 reads heart rate below
            // but not calories.
            if (this.strideType == 0 || this.strideType == 5 || this.strideType == 8)
            {
                this.valeurHR = this.jcReceveur.GetStatic<int>("hr");
                this.valeurkcal = this.jcReceveur.GetStatic<int>("kcal");
            }

            if (this.strideType == 3)
            {
                this.valeurHR = this.jcReceveur.GetStatic<int>("hr");
                int compteur = this.jcReceveur.GetStatic<int>("nbJump");
                // A rise in the count triggers one jump and stores the new count. A drop, as after
                // a plugin reset, only resynchronises without triggering. The reverse count below
                // follows the same rule.
                if (compteur > this.nbJump)
                {
                    if (this.gameObject.tag.Equals("Player")) this.GetComponent<PlayerExtras>().onJump();
                    this.nbJump = compteur;
                }
                if (compteur < this.nbJump)
                {
                    this.nbJump = compteur;
                }

                compteur = this.jcReceveur.GetStatic<int>("nbReverse");
                if (compteur > this.nbReverse)
                {
                    if (this.gameObject.tag.Equals("Player")) this.GetComponent<PlayerExtras>().onDemiTour();
                    this.nbReverse = compteur;
                }
                if (compteur < this.nbReverse)
                {
                    this.nbReverse = compteur;
                }

            }
        }
        // Looks up the player's MoveOnPath3 until found. The first time it is found, resistance
        // variation is activated on the plugin. Slope counts as 0 until then.
        if (this.mop == null)
        {
            if (GameObject.FindGameObjectWithTag("Player") != null)
            {
                this.mop = GameObject.FindGameObjectWithTag("Player").GetComponent<MoveOnPath3>();   
                if (this.jcReceveur != null) this.jcReceveur.CallStatic("activateResistanceVariation");
            }
            this.pente = 0f;
        } else
        {
            this.pente = this.mop.pente;
        }

        // Resistance follows slope only for types 8 and 9 while connected, and is sent once per
        // period.
        if (this.strideType == 8 || this.strideType == 9)
        {
            if (this.strideConnected)
            {
                float variationResitanceFMTS = 0;
                timeSinceLastResistance += Time.deltaTime;
                if(timeSinceLastResistance > periodForResistanceUpdate)
                {
                    timeSinceLastResistance = 0;
                    if (pente >= 0)
                    {
                        // Slope is scaled so that 30 maps to the full range. With default 20, max
                        // 60 and min 0: slope 6 gives 6/30 × 40 = 8, slope −15 gives −15/30 × 20 =
                        // −10, and slope 45 gives 60, which the clamp below cuts to 40.
                        variationResitanceFMTS = (pente / 30) * (defaultMaxResitanceTrainer - defaultResitanceTrainer);
                    }
                    else
                    {
                        variationResitanceFMTS = (pente / 30) * (defaultResitanceTrainer - defaultMinResitanceTrainer);
                    }
                    // Bounds the offset to [−default, max − default] before
                    // setTrainerResistanceValue adds it to the stored default and clamps the
                    // result to 0–100.
                    variationResitanceFMTS = Mathf.Clamp(variationResitanceFMTS, -defaultResitanceTrainer, defaultMaxResitanceTrainer - defaultResitanceTrainer);
                    this.setTrainerResistanceValue(variationResitanceFMTS);
                }
            }
        }

    }

    /// <summary>
    /// Seconds gathered since the last resistance send. Reset to 0 each time a value is sent.
    /// </summary>
    float timeSinceLastResistance = 0;

    /// <summary>
    /// Player path mover that supplies the slope. Found lazily in FixedUpdate.
    /// </summary>
    MoveOnPath3 mop;
    float pente;
    bool waitingForResistanceVariationActivation = false;

    /// <summary>
    /// The scene's duplicate that Start removes never ran scanner() (which fetches
    /// playerActivityContext first): it leaves the shared sensor and its status alone.
    /// </summary>
    public void OnDestroy()
    {
        if (playerActivityContext != null) deconnexion();
    }

    private void Start()
    {
        // Keeps a single sensor. Because a found sensor survives scene loads, a copy present in a
        // newly loaded scene sees two tagged objects in its own Start and removes this component.
        Debug.Log("Nb Sensor : " + GameObject.FindGameObjectsWithTag("Sensor").Length);
        if (GameObject.FindGameObjectsWithTag("Sensor").Length > 1)
        {
            Destroy(this);
        }
    }

    public string wcommentaire;
    public int wstate;

    /// <summary>
    /// Power types 5, 6, 8 and 9 show power from Preferences.speedToPower, rounded to an integer.
    /// All other types show km/h.
    /// </summary>
    void Update()
    {
        if (GameObject.FindGameObjectWithTag("SpeedIndicator") != null)
        {
            if (this.strideType != 5 && this.strideType != 6 && this.strideType != 8 && this.strideType != 9)
            {
                // Converts to km/h with one decimal. Example: 3.0 gives round(108) / 10 = 10.8.
                float vitesseKmh = Mathf.Round(36f * this.valeurSpeed) / 10f;
                // Text longer than four characters is cut to its first four. Example: 123.4 shows
                // as "123.".
                if (vitesseKmh.ToString().Length > 4)
                {
                    GameObject.FindGameObjectWithTag("SpeedIndicator").GetComponent<Text>().text = vitesseKmh.ToString().Substring(0, 4);
                }
                else
                {
                    GameObject.FindGameObjectWithTag("SpeedIndicator").GetComponent<Text>().text = "" + vitesseKmh;
                }
            }
            else
            {
                float currentPower = Preferences.speedToPower(this.valeurSpeed);
                GameObject.FindGameObjectWithTag("SpeedIndicator").GetComponent<Text>().text = "" + Mathf.RoundToInt(currentPower);
            }
        }
    }

    public void Init1()
    {
    }
}
