/*
 * Searches for a fitness sensor through Java manager classes loaded over JNI and records the
 * device it finds. A handler sets strideType, either from the dropdown or from one of the
 * androidScan methods. searchClic then checks location permission for the types that
 * Preferences.sensorUtiliseBle marks, and the two ANT install flags for types 0, 5 and 8.
 * initialisation loads the manager for that type and scanner starts its scan. FixedUpdate polls
 * that manager's static found flags every physics step, copies the found id or address into the
 * input fields and has the Java side save it.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using SA.Android.App;
using SA.Android.Content;
using SA.Android.Widget;
using SA.Android.Utilities;
using SA.Android.Manifest;
using SA.Android.Content.Pm;
using UnityEngine.UI;
using SA.Android.SupportV4.App;

public class ANT_Search : MonoBehaviour
{
    /// <summary>
    /// Java class of the loaded manager. Its static methods start scans and save devices, and its
    /// static fields carry the found flags, address and long id that FixedUpdate polls.
    /// </summary>
    AndroidJavaClass jcReceveur;
    /// <summary>
    /// The manager's static "instance", read right after createInstance. It receives the activity
    /// through setContext and holds the HR and stride ids that FixedUpdate reads.
    /// </summary>
    AndroidJavaObject receveur;
    AndroidJavaClass jcActivite;
    /// <summary>
    /// Current Unity activity, handed to each new manager through setContext.
    /// </summary>
    AndroidJavaObject playerActivityContext;


    int id;
    /// <summary>
    /// HR device number, read from the manager's "numId" field once a strap is found.
    /// initialisation passes it to the ANT createInstance as a decimal string, so 0 is sent as "0".
    /// </summary>
    public int numIdHR;
    /// <summary>
    /// Stride device number, read from the instance field "numIdStride" and passed the same way as
    /// numIdHR.
    /// </summary>
    public int numIdStride;
    /// <summary>
    /// Address string of a found band-type device (types 1, 2, 4, 6 and 7), copied into ifStride.
    /// </summary>
    public string macAdress;
    /// <summary>
    /// Shows whichever result the loaded type reports: the stride id, the band address or the long
    /// id of type 3.
    /// </summary>
    public InputField ifStride;
    /// <summary>
    /// Shows the HR id found by the ANT types 0, 5 and 8.
    /// </summary>
    public InputField ifHR;
    /// <summary>
    /// Copy of the manager's found flag, taken once in initialisation. FixedUpdate polls the Java
    /// static itself, not this copy.
    /// </summary>
    int strideTrouve = 0;
    int HRTrouve = 0;
    public long garminId = 0;
    /// <summary>
    /// Sensor family, from 0 to 8; every switch in this class handles these nine values and ignores
    /// any other. setType copies the dropdown index into it, so dropdown option n must stand for
    /// type n.
    /// </summary>
    public int strideType;
    // The type whose Java manager initialisation loaded: FixedUpdate reads that manager's flags,
    // even after a handler has changed strideType without loading another one.
    int typeInitialise = -1;
    public Dropdown dropdownmenu;
    /// <summary>
    /// Only androidScanLater writes to this field.
    /// </summary>
    public InputField strideIdInput;
    

    void Start()
    {
        // When multiplayerSensorStatus is SENSOR_CHECKED nothing is initialised, so receveur and
        // jcReceveur stay null and FixedUpdate and the scan calls do nothing until initialisation
        // runs.
        if (Preferences.Instance.multiplayerSensorStatus != Preferences.SENSOR_CHECKED)
        {
            // Both ids are reset to 0 before initialisation, so the ANT managers are created with
            // "0" for each.
            this.numIdHR = 0;
            this.numIdStride = 0;
            try
            {
                // PlayerPrefs.GetInt returns 0 for a missing key, so a first run starts on type 0.
                this.strideType = PlayerPrefs.GetInt("strideType"); //footpod
            }
            catch
            {
                // If reading the preference throws, type 0 is used.
                this.strideType = 0;
            }
                if (this.receveur == null)
                {
                    initialisation();
                }                
        }
    }

    /// <summary>
    /// Rebuilds the Java manager for the current strideType each time it is called, replacing the
    /// previous references without disposing them. An unlisted strideType leaves every reference
    /// unchanged, and FixedUpdate then reads none.
    /// </summary>
    public void initialisation()
    {
        this.typeInitialise = this.strideType;
        // The using block disposes only the UnityPlayer class wrapper; the activity object read
        // from it is kept in playerActivityContext.
        using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        this.playerActivityContext = playerClass.GetStatic<AndroidJavaObject>("currentActivity");

        // Types 0, 5 and 8 build the ANT receiver from the two ids, then call setType with their
        // own number. Types 1, 2, 4, 6 and 7 build the band manager from the type number and an
        // address kept in PlayerPrefs. Type 3 builds a manager with no arguments. In every case
        // createInstance must run before "instance" is read, and setContext is then called on that
        // instance.
        switch (this.strideType)
        {
            //"7" Bluetooth Device scanning
            case 7:
                this.jcActivite = new AndroidJavaClass("com.tordalor.running.xiaomimiband.DeviceScanActivity");
                this.jcReceveur = new AndroidJavaClass("com.tordalor.running.xiaomimiband.SmartBandManager");
                // PlayerPrefs.GetString gives an empty address when the key is missing. Each band
                // type reads its own key; for example, type 4 reads "btleFootpodAdress".
                this.jcReceveur.CallStatic("createInstance", 7, PlayerPrefs.GetString("btleGeneralAdress", string.Empty));                
                this.receveur = this.jcReceveur.GetStatic<AndroidJavaObject>("instance");
                this.receveur.Call("setContext", this.playerActivityContext);
                this.strideTrouve = this.jcReceveur.GetStatic<int>("bandTrouve");                
                break;

            //"0" ANT footpod scanning
            case 0:
                this.jcActivite = new AndroidJavaClass("bike.tordalor.hrservice.multidevicesearch.Activity_MultiDeviceSearchSampler");
                this.jcReceveur = new AndroidJavaClass("bike.tordalor.hrservice.ANTHrReceiver");
                this.jcReceveur.CallStatic("createInstance", this.numIdHR.ToString(), this.numIdStride.ToString());
                this.receveur = this.jcReceveur.GetStatic<AndroidJavaObject>("instance");
                this.receveur.Call("setContext", this.playerActivityContext);
                // One receiver class serves types 0, 5 and 8; only this setType argument, sent
                // after the context, tells them apart.
                this.jcReceveur.CallStatic("setType", 0);                
                this.strideTrouve = this.jcReceveur.GetStatic<int>("strideTrouve");
                // Only the ANT types read an HR flag here.
                this.HRTrouve = this.jcReceveur.GetStatic<int>("HRTrouve");                
                break;

            //"5" ANT Power Scanning
            case 5:
                this.jcActivite = new AndroidJavaClass("bike.tordalor.hrservice.multidevicesearch.Activity_MultiDeviceSearchSampler");
                this.jcReceveur = new AndroidJavaClass("bike.tordalor.hrservice.ANTHrReceiver");
                this.jcReceveur.CallStatic("createInstance", this.numIdHR.ToString(), this.numIdStride.ToString());
                this.receveur = this.jcReceveur.GetStatic<AndroidJavaObject>("instance");
                this.receveur.Call("setContext", this.playerActivityContext);
                this.jcReceveur.CallStatic("setType", 5);                
                this.strideTrouve = this.jcReceveur.GetStatic<int>("strideTrouve");
                this.HRTrouve = this.jcReceveur.GetStatic<int>("HRTrouve");                
                break;

            //"6" Bluetooth Power scanning
            case 6:
                this.jcActivite = new AndroidJavaClass("com.tordalor.running.xiaomimiband.DeviceScanActivity");
                this.jcReceveur = new AndroidJavaClass("com.tordalor.running.xiaomimiband.SmartBandManager");
                this.jcReceveur.CallStatic("createInstance", 6, PlayerPrefs.GetString("btlePowerAdress", string.Empty));
                this.receveur = this.jcReceveur.GetStatic<AndroidJavaObject>("instance");
                this.receveur.Call("setContext", this.playerActivityContext);
                this.strideTrouve = this.jcReceveur.GetStatic<int>("bandTrouve");                
                break;

            //"4" XIAOMI Footpod scanning
            case 4:
                this.jcActivite = new AndroidJavaClass("com.tordalor.running.xiaomimiband.DeviceScanActivity");
                this.jcReceveur = new AndroidJavaClass("com.tordalor.running.xiaomimiband.SmartBandManager");
                this.jcReceveur.CallStatic("createInstance", 4, PlayerPrefs.GetString("btleFootpodAdress", string.Empty));
                this.receveur = this.jcReceveur.GetStatic<AndroidJavaObject>("instance");
                this.receveur.Call("setContext", this.playerActivityContext);
                this.strideTrouve = this.jcReceveur.GetStatic<int>("bandTrouve");                
                break;

            //"3" Garmin Watch scanning
            case 3:
                this.jcReceveur = new AndroidJavaClass("com.tordalor.running.garminconnectiqviewer.GarminStepsManager");
                this.jcActivite = new AndroidJavaClass("com.tordalor.running.garminconnectiqviewer.MainActivity");
                // Type 3 takes no arguments and reports through "garminTrouve" and
                // "garminDeviceId" instead of the band fields.
                this.jcReceveur.CallStatic("createInstance");
                this.receveur = this.jcReceveur.GetStatic<AndroidJavaObject>("instance");
                this.receveur.Call("setContext", this.playerActivityContext);
                this.strideTrouve = this.jcReceveur.GetStatic<int>("garminTrouve");                
                break;

            //"2" Xiaomi MI 3/4 Scanning
            case 2:
                this.jcActivite = new AndroidJavaClass("com.tordalor.running.xiaomimiband.DeviceScanActivity");
                this.jcReceveur = new AndroidJavaClass("com.tordalor.running.xiaomimiband.SmartBandManager");
                this.jcReceveur.CallStatic("createInstance", 2, PlayerPrefs.GetString("xiaomiMI2Adress", string.Empty));
                this.receveur = this.jcReceveur.GetStatic<AndroidJavaObject>("instance");
                this.receveur.Call("setContext", this.playerActivityContext);                                
                this.strideTrouve = this.jcReceveur.GetStatic<int>("bandTrouve");                
                break;

            //"1" Xiaomi MI 1/2 Scanning
            case 1:
                this.jcActivite = new AndroidJavaClass("com.tordalor.running.xiaomimiband.DeviceScanActivity");                
                this.jcReceveur = new AndroidJavaClass("com.tordalor.running.xiaomimiband.SmartBandManager");
                this.jcReceveur.CallStatic("createInstance", 1, PlayerPrefs.GetString("xiaomiMI1Adress", string.Empty));
                this.receveur = this.jcReceveur.GetStatic<AndroidJavaObject>("instance");
                this.receveur.Call("setContext", this.playerActivityContext);                
                this.strideTrouve = this.jcReceveur.GetStatic<int>("bandTrouve");                
                break;

            //"8" Indoor Bike ANT Scanning
            case 8:
                this.jcActivite = new AndroidJavaClass("bike.tordalor.hrservice.multidevicesearch.Activity_MultiDeviceSearchSampler");
                this.jcReceveur = new AndroidJavaClass("bike.tordalor.hrservice.ANTHrReceiver");
                this.jcReceveur.CallStatic("createInstance", this.numIdHR.ToString(), this.numIdStride.ToString());
                this.receveur = this.jcReceveur.GetStatic<AndroidJavaObject>("instance");
                this.receveur.Call("setContext", this.playerActivityContext);
                this.jcReceveur.CallStatic("setType", 8);                
                this.strideTrouve = this.jcReceveur.GetStatic<int>("strideTrouve");
                this.HRTrouve = this.jcReceveur.GetStatic<int>("HRTrouve");                
                break;
        }
    }


    /// <summary>
    /// Starts the scan on the loaded Java class according to strideType. Band types call
    /// scannerBand, types 0, 5 and 8 call scannerStride, and type 3 calls scanGarminDevice. Nothing
    /// happens when no manager is loaded or the type is unlisted. Because this switches on
    /// strideType rather than typeInitialise, it must follow initialisation for the same type, as
    /// searchClic does.
    /// </summary>
    public void scannerStride()
    {
        if (this.jcReceveur != null)
        {
            switch (this.strideType)
            {
                case 7:
                    this.jcReceveur.CallStatic("scannerBand");
                    break;
                case 0:
                    this.jcReceveur.CallStatic("scannerStride");
                    break;
                case 5:
                    this.jcReceveur.CallStatic("scannerStride");
                    break;
                case 6:
                    this.jcReceveur.CallStatic("scannerBand");
                    break;
                case 4:
                    this.jcReceveur.CallStatic("scannerBand");
                    break;
                case 3:
                    this.jcReceveur.CallStatic("scanGarminDevice");
                    break;
                case 2:
                    this.jcReceveur.CallStatic("scannerBand");
                    break;
                case 1:
                    this.jcReceveur.CallStatic("scannerBand"); 
                    break;
                case 8:
                    this.jcReceveur.CallStatic("scannerStride");
                    break;
            }
        }
    }

    /// <summary>
    /// Routes types 1, 2, 4, 6 and 7 through scannerBand, and types 0, 3, 5 and 8 through
    /// scannerStride, which picks scanGarminDevice for type 3. Each type ends at the same Java call
    /// that scannerStride alone would make for it.
    /// </summary>
    public void scanner()
    {
        switch (this.strideType)
        {
            case 7:
                scannerBand(); 
                break;
            case 0:                
                scannerStride();                
                break;
            case 5:                
                scannerStride();                
                break;
            case 6:                
                scannerBand();                
                break;
            case 4:                
                scannerBand();                
                break;
            case 3:
                scannerStride();
                break;
            case 2:                
                scannerBand();
                break;
            case 1:                
                scannerBand();
                break;
            case 8:
                scannerStride();
                break;
        }
    }

    /// <summary>
    /// Opens the sensor-type panel of the MenuControl on the object named "Interface".
    /// GameObject.Find returns null if that object is absent, and the call then throws.
    /// </summary>
    public void wantToScan()
    {
        GameObject.Find("Interface").GetComponent<MenuControl>().showSensorTypeScanPanel();
    }

    public void searchClic()
    {
        // Location permission is checked only when Preferences.sensorUtiliseBle(strideType) is
        // true; for other types the search goes ahead without it.
        if (!Preferences.sensorUtiliseBle(strideType) || AN_ActivityCompat.CheckSelfPermission(AMM_ManifestPermission.ACCESS_FINE_LOCATION).Equals(AN_PackageManager.PermissionState.Granted))
        {
            // Types other than 0, 5 and 8 go straight to initialisation and scan. initialisation
            // must run first, because scanner calls the manager that initialisation has just
            // loaded for this type.
            if (this.strideType != 0 && this.strideType != 5 && this.strideType != 8)
            {
                this.initialisation();
                this.scanner();
            }
            else
            {
                // ANT types need both flags to equal 1, and a missing key reads as 0. The radio
                // flag is tested first, so with neither flag set only the radio message is shown.
                if (PlayerPrefs.GetInt("ArcadeANTRadioInstalled", 0) == 1)
                {
                    if (PlayerPrefs.GetInt("ArcadeANTPluginInstalled", 0) == 1)
                    {
                        this.initialisation();
                        this.scanner();
                    }
                    else
                    {
                        GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("You absolutely need to install: ANT+ Plugin Service if you want to use Arcade Fitness with any ANT+ device!");
                    }
                }
                else
                {
                    GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("You absolutely need to install: ANT RADIO Service if you want to use Arcade Fitness with any ANT+ device!");
                }
            }
        }
        else
        {
            // Without the permission, no manager is loaded and no scan starts.
            GameObject.Find("Interface").GetComponent<MenuControl>().showLocationPermissionPanel();
        }
    }

    /// <summary>
    /// Each androidScan handler sets the dropdown index and strideType to the same number, so a
    /// later setType keeps this choice. It then hides the type panel and runs searchClic.
    /// </summary>
    public void androidScanBluetooth()
    {
        dropdownmenu.value = 7;
        strideType = 7;
        GameObject.Find("Interface").GetComponent<MenuControl>().hideSensorTypeScanPanel();
        this.searchClic();
    }
    public void androidScanANTFootpod()
    {
        dropdownmenu.value = 0;
        strideType = 0;
        GameObject.Find("Interface").GetComponent<MenuControl>().hideSensorTypeScanPanel();
        this.searchClic();
    }
    public void androidScanANTPower()
    {
        dropdownmenu.value = 5;
        strideType = 5;
        GameObject.Find("Interface").GetComponent<MenuControl>().hideSensorTypeScanPanel();
        this.searchClic();
    }
    public void androidScanANTTrainer()
    {
        dropdownmenu.value = 8;
        strideType = 8;
        GameObject.Find("Interface").GetComponent<MenuControl>().hideSensorTypeScanPanel();
        this.searchClic();
    }
    public void androidScanGarmin()
    {
        dropdownmenu.value = 3;
        strideType = 3;
        GameObject.Find("Interface").GetComponent<MenuControl>().hideSensorTypeScanPanel();
        this.searchClic();
    }
    /// <summary>
    /// Chooses type 7 like androidScanBluetooth but starts no scan; the stride field shows a
    /// placeholder text instead of an address.
    /// </summary>
    public void androidScanLater()
    {
        dropdownmenu.value = 7;
        strideType = 7;
        strideIdInput.text = "Select later while playing";
        GameObject.Find("Interface").GetComponent<MenuControl>().hideSensorTypeScanPanel();
    }
    /// <summary>
    /// Copies the dropdown index as the type number; for example, option 5 gives type 5.
    /// </summary>
    public void setType()
    {
        strideType = dropdownmenu.value;
    }

    /// <summary>
    /// Reads the type from the dropdown first, so the dropdown choice wins over any other
    /// strideType value. HR scanning runs only for types 0, 5 and 8, after the same two install
    /// checks as searchClic, and the manager is reloaded before the static scannerHR is called.
    /// </summary>
    public void scannerHR()
    {
        setType();
        if (strideType != 0 && strideType != 5 && strideType != 8)
        {
            GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("Heart rate is only available with ANT+ : Footpod, Power or FEC trainer. With Garmin watches, HR will be automatically transmitted if a strap is paired with your watch.");
        }
        else
        {
            if (PlayerPrefs.GetInt("ArcadeANTRadioInstalled", 0) == 1)
            {
                if (PlayerPrefs.GetInt("ArcadeANTPluginInstalled", 0) == 1)
                {
                    // Loads the ANT receiver for the current type, so FixedUpdate then polls its
                    // HRTrouve flag.
                    this.initialisation();
                    
                    if (this.jcReceveur != null)
                    {
                        this.jcReceveur.CallStatic("scannerHR");
                    }
                }
                else
                {
                    GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("You absolutely need to install: ANT+ Plugin Service if you want to use Arcade Running with any ANT+ Heart Rate strap!");
                }
            }
            else
            {
                GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("You absolutely need to install: ANT RADIO Service if you want to use Arcade Running with any ANT+ Heart Rate strap!");
            }
        }        

    }
    /// <summary>
    /// Calls scannerBand on whichever class is loaded, whatever strideType is; scanner calls it
    /// only for band types.
    /// </summary>
    public void scannerBand()
    {
        if (this.jcReceveur != null)
        {
            this.jcReceveur.CallStatic("scannerBand");
        }
    }

    /// <summary>
    /// Polls the Java static flags of the manager that initialisation loaded every physics step. A
    /// found device is copied into the UI and saved through the matching enregistre call. Focus
    /// then moves to the default control for sensor or HR.
    /// </summary>
    void FixedUpdate()
    {
        //Enregistrement caractéristiques du stride ou band bluetooth
        if (this.jcReceveur != null && this.receveur != null)
        {
            // Switches on typeInitialise so that the flag names match the loaded class:
            // "bandTrouve" for band types, "HRTrouve" and "strideTrouve" for 0, 5 and 8, and
            // "garminTrouve" for 3.
            switch (this.typeInitialise)
            {
                case 7:
                    // This block runs again on every step in which the Java flag stays above 0.
                    // Each time, it re-copies the address, calls enregistreBand and starts another
                    // focus coroutine.
                    if (this.jcReceveur.GetStatic<int>("bandTrouve") > 0)
                    {
                        this.macAdress = this.jcReceveur.GetStatic<string>("macAdress");
                        this.ifStride.text = this.macAdress;
                        this.jcReceveur.CallStatic("enregistreBand");
                        // selectSelectable runs as a coroutine on this component and is given the
                        // settings panel's sensor default control; HR finds pass
                        // HRFlicDefaultSelectable instead.
                        this.StartCoroutine(GameObject.Find("Interface").GetComponent<MenuControl>().settingsPanel.GetComponent<SettingsMenuControl>().selectSelectable(GameObject.Find("Interface").GetComponent<MenuControl>().settingsPanel.GetComponent<SettingsMenuControl>().sensorDefaultSelectable));
                    }
                    break;
                case 0:
                    // The HR and stride flags are tested separately, so both can be handled in one
                    // step; the stride focus coroutine then starts after the HR one.
                    if (this.jcReceveur.GetStatic<int>("HRTrouve") > 0)
                    {
                        // The flags are static on the class, but the ids are instance fields of
                        // receveur, so both references must be set for this to work.
                        this.numIdHR = this.receveur.Get<int>("numId");
                        this.ifHR.text = this.numIdHR.ToString();
                        this.jcReceveur.CallStatic("enregistreHR");                        
                        this.StartCoroutine(GameObject.Find("Interface").GetComponent<MenuControl>().settingsPanel.GetComponent<SettingsMenuControl>().selectSelectable(GameObject.Find("Interface").GetComponent<MenuControl>().settingsPanel.GetComponent<SettingsMenuControl>().HRFlicDefaultSelectable));
                        Debug.Log("HR Strap found");
                    }
                    if (this.jcReceveur.GetStatic<int>("strideTrouve") > 0)
                    {
                        this.numIdStride = this.receveur.Get<int>("numIdStride");
                        this.ifStride.text = this.numIdStride.ToString();
                        this.jcReceveur.CallStatic("enregistreStride");                        
                        this.StartCoroutine(GameObject.Find("Interface").GetComponent<MenuControl>().settingsPanel.GetComponent<SettingsMenuControl>().selectSelectable(GameObject.Find("Interface").GetComponent<MenuControl>().settingsPanel.GetComponent<SettingsMenuControl>().sensorDefaultSelectable));
                        Debug.Log("Stride sensor found");
                    }
                    break;
                case 4:
                    if (this.jcReceveur.GetStatic<int>("bandTrouve") > 0)
                    {
                        this.macAdress = this.jcReceveur.GetStatic<string>("macAdress");
                        this.ifStride.text = this.macAdress;
                        this.jcReceveur.CallStatic("enregistreBand");                        
                        this.StartCoroutine(GameObject.Find("Interface").GetComponent<MenuControl>().settingsPanel.GetComponent<SettingsMenuControl>().selectSelectable(GameObject.Find("Interface").GetComponent<MenuControl>().settingsPanel.GetComponent<SettingsMenuControl>().sensorDefaultSelectable));
                    }
                    break;
                case 3:
                    if (this.jcReceveur.GetStatic<int>("garminTrouve") > 0)
                    {
                        // The type 3 id is a 64-bit long and is read with GetStatic<long>, not as
                        // an int.
                        this.garminId = this.jcReceveur.GetStatic<long>("garminDeviceId");
                        this.ifStride.text = this.garminId.ToString();
                        this.jcReceveur.CallStatic("enregistreGarmin");                        
                        this.StartCoroutine(GameObject.Find("Interface").GetComponent<MenuControl>().settingsPanel.GetComponent<SettingsMenuControl>().selectSelectable(GameObject.Find("Interface").GetComponent<MenuControl>().settingsPanel.GetComponent<SettingsMenuControl>().sensorDefaultSelectable));
                    }
                    break;
                case 2:
                    if (this.jcReceveur.GetStatic<int>("bandTrouve") > 0)
                    {
                        this.macAdress = this.jcReceveur.GetStatic<string>("macAdress");
                        this.ifStride.text = this.macAdress;
                        this.jcReceveur.CallStatic("enregistreBand");                        
                        this.StartCoroutine(GameObject.Find("Interface").GetComponent<MenuControl>().settingsPanel.GetComponent<SettingsMenuControl>().selectSelectable(GameObject.Find("Interface").GetComponent<MenuControl>().settingsPanel.GetComponent<SettingsMenuControl>().sensorDefaultSelectable));
                    }
                    break;
                case 1:
                    if (this.jcReceveur.GetStatic<int>("bandTrouve") > 0)
                    {
                        this.macAdress = this.jcReceveur.GetStatic<string>("macAdress");
                        this.ifStride.text = this.macAdress;
                        this.jcReceveur.CallStatic("enregistreBand");                        
                        this.StartCoroutine(GameObject.Find("Interface").GetComponent<MenuControl>().settingsPanel.GetComponent<SettingsMenuControl>().selectSelectable(GameObject.Find("Interface").GetComponent<MenuControl>().settingsPanel.GetComponent<SettingsMenuControl>().sensorDefaultSelectable));
                    }
                    break;
                // Handled the same way as type 0.
                case 8:
                    if (this.jcReceveur.GetStatic<int>("HRTrouve") > 0)
                    {
                        this.numIdHR = this.receveur.Get<int>("numId");
                        this.ifHR.text = this.numIdHR.ToString();
                        this.jcReceveur.CallStatic("enregistreHR");                        
                        this.StartCoroutine(GameObject.Find("Interface").GetComponent<MenuControl>().settingsPanel.GetComponent<SettingsMenuControl>().selectSelectable(GameObject.Find("Interface").GetComponent<MenuControl>().settingsPanel.GetComponent<SettingsMenuControl>().HRFlicDefaultSelectable));
                        Debug.Log("HR Strap found");
                    }
                    if (this.jcReceveur.GetStatic<int>("strideTrouve") > 0)
                    {
                        this.numIdStride = this.receveur.Get<int>("numIdStride");
                        this.ifStride.text = this.numIdStride.ToString();                        
                        this.jcReceveur.CallStatic("enregistreStride");                        
                        this.StartCoroutine(GameObject.Find("Interface").GetComponent<MenuControl>().settingsPanel.GetComponent<SettingsMenuControl>().selectSelectable(GameObject.Find("Interface").GetComponent<MenuControl>().settingsPanel.GetComponent<SettingsMenuControl>().sensorDefaultSelectable));
                        Debug.Log("Stride sensor found");
                    }
                    break;
                case 6:
                    if (this.jcReceveur.GetStatic<int>("bandTrouve") > 0)
                    {
                        this.macAdress = this.jcReceveur.GetStatic<string>("macAdress");
                        this.ifStride.text = this.macAdress;
                        this.jcReceveur.CallStatic("enregistreBand");                        
                        this.StartCoroutine(GameObject.Find("Interface").GetComponent<MenuControl>().settingsPanel.GetComponent<SettingsMenuControl>().selectSelectable(GameObject.Find("Interface").GetComponent<MenuControl>().settingsPanel.GetComponent<SettingsMenuControl>().sensorDefaultSelectable));
                    }
                    break;
                // Handled the same way as type 0.
                case 5:
                    if (this.jcReceveur.GetStatic<int>("HRTrouve") > 0)
                    {
                        this.numIdHR = this.receveur.Get<int>("numId");
                        this.ifHR.text = this.numIdHR.ToString();                        
                        this.jcReceveur.CallStatic("enregistreHR");                        
                        this.StartCoroutine(GameObject.Find("Interface").GetComponent<MenuControl>().settingsPanel.GetComponent<SettingsMenuControl>().selectSelectable(GameObject.Find("Interface").GetComponent<MenuControl>().settingsPanel.GetComponent<SettingsMenuControl>().HRFlicDefaultSelectable));
                        Debug.Log("HR Strap found");
                    }
                    if (this.jcReceveur.GetStatic<int>("strideTrouve") > 0)
                    {
                        this.numIdStride = this.receveur.Get<int>("numIdStride");
                        this.ifStride.text = this.numIdStride.ToString();                        
                        this.jcReceveur.CallStatic("enregistreStride");                        
                        this.StartCoroutine(GameObject.Find("Interface").GetComponent<MenuControl>().settingsPanel.GetComponent<SettingsMenuControl>().selectSelectable(GameObject.Find("Interface").GetComponent<MenuControl>().settingsPanel.GetComponent<SettingsMenuControl>().sensorDefaultSelectable));
                        Debug.Log("Stride sensor found");
                    }
                    break;
            }
        }
    }
    /// <summary>
    /// Each reference is checked because Start skips initialisation when multiplayerSensorStatus is
    /// SENSOR_CHECKED, which leaves them null. Dispose releases the JNI reference each wrapper
    /// holds.
    /// </summary>
    public void OnDestroy()
    {
        if (this.playerActivityContext != null)
        {
            this.playerActivityContext.Dispose();
        }
        if (this.receveur != null)
        {
            this.receveur.Dispose();
        }
        if (jcReceveur != null)
        {
            this.jcReceveur.Dispose();
        }
        if (this.jcActivite != null)
        {
            this.jcActivite.Dispose();
        }
    }
}
