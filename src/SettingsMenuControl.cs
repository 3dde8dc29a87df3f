/*
 * Drives a settings screen of four panels, each shown or hidden by flipping the Visible bool on
 * its Animator, with selectedPanel recording which one is open (0 for none). Show methods first
 * close the current panel through hideAllPanels, then toggle the new one, turn its tab text white
 * and, after a short real-time delay, move UI selection to its default control. The sensor
 * dropdown drives majTextSensor, which swaps the help text and shows or hides garminBox and the
 * watch app button. Showing garminBox or the HR panel queries the Android package manager and
 * stores install flags in PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System.Collections;

public class SettingsMenuControl: MonoBehaviour {
    /// <summary>
    /// Hashed once so the Animator calls take an int instead of a string; every panel Animator
    /// needs a bool parameter named Visible.
    /// </summary>
    private static int visibleVariable = Animator.StringToHash("Visible");
    private static int notifyVariable = Animator.StringToHash("Notify");

    public GameObject sensorPanel;
    public GameObject hrflicPanel;
    public GameObject uploadPanel;
    public GameObject garminBox;
    public GameObject garminWatchAppButton;
    public GameObject usersPanel;

    public Text sensorButtonText;
    public Text usersButtonText;
    public Text hrFlicButtonText;
    public Text uploadButtonText;

    public Text antRadioTextStatus;
    public Text antUSBTextStatus;
    public Text antPluginTextStatus;
    public Text flicAppTextStatus;
    public Text garminBoxText;
    public Dropdown sensorTypeDropDown;

    /// <summary>
    /// Which panel is open: 0 means none, otherwise one of the four constants below. The hide
    /// methods trust this value, so it must match the Animator states; if it does not, TogglePanel
    /// opens a panel instead of closing it.
    /// </summary>
    public int selectedPanel = 0;
    public const int SENSOR_PANEL = 1;
    public const int HR_FLIC_PANEL = 2;
    public const int UPLOAD_PANEL = 3;
    public const int USERS_PANEL = 4;

    public bool isShowingGarminBox = false;

    public const string ANT_TEXTE_SENSOR = "You need to install additional dependencies to be able to use ANT+ devices.\nOn all Android devices : ANT Radio Service & ANT+ Plugin Service.\nIf your phone / tablet is not ANT+ native compatible : ANT USB Service.\nIn this case, you need to use an additional ANT USB stick with USB OTG cable.";
    public const string GENERAL_BLUETOOTH_TEXTE_SENSOR = "You will be able to select your device on every level start.\nBluetooth compatible sensors in general mode are : Bluetooth Smart foot pods, Xiaomi Mi 1 and Mi 2 smartbands, and Bluetooth Smart powermeters and bike trainers. BT connection can take up to several minutes at start up with some devices, please start workout and wait unitl your sensor has been detected.";
    public const string GARMIN_TEXTE_SENSOR = "Use your Garmin watch to play Arcade Fitness.\nYou need to have Garmin Connect installed on your ANdroid device and Arcade Running Speed Transmitter on your watch. Use your watch's buttons or touch screen (depending on your watch model) to do in game action such as jumping.\nThere is a new Arcade Fitness - watch communication protocol since middle of November 2017, please don't forget to update your watch app.";
    public const string SPEED_CADENCE_BLUETOOTH_SENSOR = "You can use any device implementing the standard Bluetooth Smart 'Running Speed and Cadence' profile. Milestone pod (be sure to get the latest firmware) or TreadTracker sensor are for example compatible with Arcade Fitness. Other apps such as Treadmill Speed Transmitter are compatible too if you don't want to buy a sensor.\nClick on the 'Search' icon and select your device with its MAC address.";
    public const string XIAOMI_MI_SENSOR = "Use your Xiaomi MI smartband 1A, 1S or 2 to run on a treadmill and play Arcade Fitness.\nYou need to have the MiFit application installed on your Android device to be able to use your band.";
    public const string BT_POWER_SENSOR = "You can use any device implementing the standard Bluetooth Smart 'Cycling Power' profile. Devices from major bike trainer and powermeter manufacturers are compatible.\nClick on the 'Search' icon, select your device with its MAC address and Save. Your device will be paired with Arcade Fitness and you won't have to select your device each time you start your level.";

    public bool isSelectingAnotherPanel = false;

    public Selectable sensorDefaultSelectable;
    public Selectable usersDefaultSelectable;
    public Selectable HRFlicDefaultSelectable;
    public Selectable UploadDefaultSelectable;

    public GameObject[] aCacherAndroidTV;

    /// <summary>
    /// Tab text colour for panels that are not open; the open panel's tab is white.
    /// </summary>
    public Color grisTexte = new Color(0.5f, 0.5f, 0.5f);

    /// <summary>
    /// Opens the sensor panel only when no panel is open, and leaves an already open panel as it
    /// is.
    /// </summary>
    public void onLoadSettingsMenu() {
        if(selectedPanel < 1) {
            showSensorPanel();
        }
    }

    /// <summary>
    /// The watch app button starts hidden; within this class only case 3 of majTextSensor shows it.
    /// </summary>
    void Start () {
        garminWatchAppButton.SetActive(false);
    }

    void Update () {
    }

    /// <summary>
    /// Status label styling for the install checks: green OK when the package info was found.
    /// </summary>
    public void setAppOk (Text text) {
        text.text = "OK";
        text.color = Color.green;
    }

    public void setAppNotInstalled(Text text) {
        text.text = "Not installed";
        text.color = Color.red;
    }

    /// <summary>
    /// Waits 0.8 s of unscaled time, so it still completes when Time.timeScale is 0, then gives
    /// keyboard or controller focus to s.
    /// </summary>
    public IEnumerator selectSelectable(Selectable s){
        yield return new WaitForSecondsRealtime(0.8f);
        s.Select();
    }

    /// <summary>
    /// Closes only the panel selectedPanel names, since toggling a closed panel would open it. It
    /// then greys all four tab texts and resets selectedPanel to 0. With selectedPanel already 0,
    /// the switch matches nothing and only the colours and the reset apply.
    /// </summary>
    public void hideAllPanels() {
        switch(selectedPanel) {
            case SENSOR_PANEL:
                hideSensorPanel();
                break;
            case HR_FLIC_PANEL:
                hideHRFlicPanel();
                break;
            case UPLOAD_PANEL:
                hideUploadPanel();
                break;
            case USERS_PANEL:
                hideUsersPanel();
                break;
        }

        sensorButtonText.color = grisTexte;
        hrFlicButtonText.color = grisTexte;
        uploadButtonText.color = grisTexte;
        usersButtonText.color = grisTexte;

        selectedPanel = 0;
    }

    public void showUsersPanel() {
        // Skipped when this panel is already open, because TogglePanel would otherwise close it.
        // hideAllPanels must run before selectedPanel is set, since it dispatches on the old value
        // and then zeroes it.
        if(selectedPanel != USERS_PANEL) {
            hideAllPanels();
            TogglePanel(usersPanel.GetComponent<Animator>());
            usersButtonText.color = Color.white;
            selectedPanel = USERS_PANEL;
            StartCoroutine(selectSelectable(usersDefaultSelectable));
        }
    }

    public void hideUsersPanel() {
        // Does nothing unless this panel is open; hideAllPanels calls it before resetting
        // selectedPanel.
        if(selectedPanel == USERS_PANEL) {
            TogglePanel(usersPanel.GetComponent<Animator>());
            usersButtonText.color = grisTexte;
        }
    }

    public void showSensorPanel() {
        // Same guard and order as showUsersPanel.
        if(selectedPanel != SENSOR_PANEL) {
            hideAllPanels();
            TogglePanel(sensorPanel.GetComponent<Animator>());
            sensorButtonText.color = Color.white;
            selectedPanel = SENSOR_PANEL;
            StartCoroutine(selectSelectable(sensorDefaultSelectable));
        }

        // Runs on every call, even when the panel was already open. It looks up the object named
        // Interface and, on Android TV, deactivates every object in aCacherAndroidTV; nothing here
        // reactivates them.
        if(GameObject.Find("Interface").GetComponent<NavigationMenuPrincipal>().estSurAndroidTV()) {
            for(int i = 0; i < aCacherAndroidTV.Length; i ++) {
                aCacherAndroidTV[i].SetActive(false);
            }
        }
    }
    
    public void hideSensorPanel() {
        if(selectedPanel == SENSOR_PANEL) {
            TogglePanel(sensorPanel.GetComponent<Animator>());
            sensorButtonText.color = grisTexte;
        }
    }

    public void showHRFlicPanel() {
        // Same guard and order as showUsersPanel.
        if(selectedPanel != HR_FLIC_PANEL) {
            hideAllPanels();
            TogglePanel(hrflicPanel.GetComponent<Animator>());
            hrFlicButtonText.color = Color.white;
            selectedPanel = HR_FLIC_PANEL;
            StartCoroutine(selectSelectable(HRFlicDefaultSelectable));
            // Refreshes the PACKAGE_FLIC install label and flag each time this panel opens.
            updateFlicStatus();
        }
    }

    public void hideHRFlicPanel() {
        if(selectedPanel == HR_FLIC_PANEL) {
            TogglePanel(hrflicPanel.GetComponent<Animator>());
            hrFlicButtonText.color = grisTexte;
        }
    }

    public void showUploadPanel() {
        // Same guard and order as showUsersPanel.
        if(selectedPanel != UPLOAD_PANEL) {
            hideAllPanels();
            TogglePanel(uploadPanel.GetComponent<Animator>());
            uploadButtonText.color = Color.white;
            selectedPanel = UPLOAD_PANEL;
            StartCoroutine(selectSelectable(UploadDefaultSelectable));
        }
    }

    public void hideUploadPanel() {
        if(selectedPanel == UPLOAD_PANEL) {
            TogglePanel(uploadPanel.GetComponent<Animator>());
            uploadButtonText.color = grisTexte;
        }
    }

    /// <summary>
    /// Flips the Visible bool rather than setting it, so the result depends on the current state:
    /// two calls restore the panel. Callers rely on selectedPanel to know which way it goes.
    /// </summary>
    public void TogglePanel (Animator panelAnimator) {
        panelAnimator.SetBool(visibleVariable, !panelAnimator.GetBool(visibleVariable));
    }

    public void buyFlicMount() {
        Application.OpenURL("https://store.example/flic-mount");
    }

    public void buyFlic() {
        Application.OpenURL("https://flic.io");
    }

    public void getFlicApp() {
        Application.OpenURL("https://play.google.com/store/apps/details?id=io.flic.app");
    }

    public void getANTRadio() {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.dsi.ant.service.socket");
    }

    public void getANTPlugin() {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.dsi.ant.plugins.antplus");
    }

    public void getANTUSB() {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.dsi.ant.usbservice");
    }
    
    /// <summary>
    /// Asks the Android package manager for each of three packages in turn; a non-null package info
    /// counts as installed. Each result is written to PlayerPrefs as 1 or 0 under its own key and
    /// shown on its own status label.
    /// </summary>
    public void updateANTstatus() {
        SA.Android.Content.Pm.AN_PackageManager pm = SA.Android.App.AN_MainActivity.Instance.GetPackageManager();
        SA.Android.Content.Pm.AN_PackageInfo antRadio =  pm.GetPackageInfo(Preferences.PACKAGE_ANTRADIO, SA.Android.Content.Pm.AN_PackageManager.GET_ACTIVITIES);
        if(antRadio != null) {
            Debug.Log("ANT Radio installed");
            PlayerPrefs.SetInt("ArcadeANTRadioInstalled", 1);
            setAppOk(antRadioTextStatus);
        } else {
            PlayerPrefs.SetInt("ArcadeANTRadioInstalled", 0);
            setAppNotInstalled(antRadioTextStatus);
        }

        SA.Android.Content.Pm.AN_PackageInfo antUSB =  pm.GetPackageInfo(Preferences.PACKAGE_ANTUSB, SA.Android.Content.Pm.AN_PackageManager.GET_ACTIVITIES);
        if(antUSB != null) {
            Debug.Log("ANT USB installed");
            setAppOk(antUSBTextStatus);
            PlayerPrefs.SetInt("ArcadeANTUSBInstalled", 1);
        } else {
            PlayerPrefs.SetInt("ArcadeANTUSBInstalled", 0);

            setAppNotInstalled(antUSBTextStatus);
        }

        SA.Android.Content.Pm.AN_PackageInfo antPlugin =  pm.GetPackageInfo(Preferences.PACKAGE_ANTPLUGIN_SERVICE, SA.Android.Content.Pm.AN_PackageManager.GET_ACTIVITIES);
        if(antPlugin != null) {
            Debug.Log("ANT Plugin installed");
            PlayerPrefs.SetInt("ArcadeANTPluginInstalled", 1);
            
            setAppOk(antPluginTextStatus);
        } else {
            PlayerPrefs.SetInt("ArcadeANTPluginInstalled", 0);
            setAppNotInstalled(antPluginTextStatus);
        }
    }

    /// <summary>
    /// Same check as updateANTstatus for the single PACKAGE_FLIC package, storing the result under
    /// ArcadeFlicInstalled.
    /// </summary>
    public void updateFlicStatus() {
        SA.Android.Content.Pm.AN_PackageManager pm = SA.Android.App.AN_MainActivity.Instance.GetPackageManager();
        SA.Android.Content.Pm.AN_PackageInfo flicApp =  pm.GetPackageInfo(Preferences.PACKAGE_FLIC, SA.Android.Content.Pm.AN_PackageManager.GET_ACTIVITIES);
        if(flicApp != null) {
            PlayerPrefs.SetInt("ArcadeFlicInstalled", 1);
            
            setAppOk(flicAppTextStatus);
        } else {
            PlayerPrefs.SetInt("ArcadeFlicInstalled", 0);
            setAppNotInstalled(flicAppTextStatus);
        }
    }

    /// <summary>
    /// Maps the sensor dropdown index to a help text and to the visibility of garminBox and the
    /// watch app button. Indexes 0, 5 and 8 show garminBox, which also reruns updateANTstatus;
    /// index 3 alone shows the watch app button. The text is set even when garminBox ends up
    /// hidden. For example, index 4 sets the speed and cadence text, hides garminBox and hides the
    /// button. An index outside 0 to 8 changes nothing.
    /// </summary>
    public void majTextSensor() {
        switch(sensorTypeDropDown.value) {
            case 0: // ANT
                garminBoxText.text = ANT_TEXTE_SENSOR;
                showGarminBox();
                hideGarminWatchAppButton();
                break;
            case 1: // Xiaomi
                garminBoxText.text = XIAOMI_MI_SENSOR;
                hideGarminBox();
                hideGarminWatchAppButton();
                break;
            case 2: // Xiaomi
                garminBoxText.text = XIAOMI_MI_SENSOR;
                hideGarminBox();
                hideGarminWatchAppButton();
                break;
            case 3: // Garmin RunningSpeedCadence
                garminBoxText.text = GARMIN_TEXTE_SENSOR;
                hideGarminBox();
                showGarminWatchAppButton();
                break;
            case 4: // BluetoothRunningSpeedCadence
                garminBoxText.text = SPEED_CADENCE_BLUETOOTH_SENSOR;
                hideGarminBox();
                hideGarminWatchAppButton();
                break;
            case 5: // Cadence ANT
                garminBoxText.text = ANT_TEXTE_SENSOR;
                showGarminBox();
                hideGarminWatchAppButton();
                break;
            case 6: // BT Power
                garminBoxText.text = BT_POWER_SENSOR;
                hideGarminBox();
                break;
            case 7: // General Bluetooth Text
                garminBoxText.text = GENERAL_BLUETOOTH_TEXTE_SENSOR;
                hideGarminBox();
                hideGarminWatchAppButton();
                break;
            case 8: // ANT
                garminBoxText.text = ANT_TEXTE_SENSOR;
                showGarminBox();
                hideGarminWatchAppButton();
                break;
        }
    }

    public void hideGarminBox() {
        garminBox.gameObject.SetActive(false);
    }

    /// <summary>
    /// Showing the box also refreshes the three ANT install labels and their PlayerPrefs flags, so
    /// each switch to an ANT sensor type queries the package manager again.
    /// </summary>
    public void showGarminBox() {
        garminBox.gameObject.SetActive(true);
        updateANTstatus();
    }

    public void showGarminWatchAppButton() {
        garminWatchAppButton.SetActive(true);
    }

    public void hideGarminWatchAppButton() {
        garminWatchAppButton.SetActive(false);
    }

    public void GetGarminWatchApp() {
        Application.OpenURL("https://apps.garmin.com/us-US/apps/5dac2183-eedc-4a42-9814-01f59bca31a2");
    }
}
