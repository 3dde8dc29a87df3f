/*
 * Drives the menu screen's panels. Each panel is shown or hidden by flipping a "Visible" bool on
 * its Animator, and public isShowing flags record which panels are open, so show and hide calls do
 * not repeat and backToMenu can close whatever is open when cancel is pressed. Most show methods
 * move focus to a default Selectable after a short real-time delay, and most hide methods send it
 * back to the main menu button. Choices persist through PlayerPrefs keys that other components
 * also use: policy acceptance, the sensor type code, the playing mode, trainer resistance and an
 * optional password lock on the PRO settings. Opening the play selection passes through a chain of
 * gates before the panel opens.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SA.Android.Vending.Billing;

/// <summary>
/// Expects NavigationMenuPrincipal and PlayerManager on the same GameObject, which it reaches with
/// GetComponent. Several methods reach the MenuControl of the object named Interface through
/// GameObject.Find, so that object is assumed to carry this component.
/// </summary>
public class MenuControl : MonoBehaviour {

    /// <summary>
    /// Each panel object here must carry an Animator with a bool parameter named Visible, because
    /// its Toggle method passes that Animator to TogglePanel.
    /// </summary>
    public GameObject settingsPanel;
	public GameObject aboutPanel;
    public GameObject connectionPanel;
    public GameObject profilePanel;
    public GameObject connectingOrOfflinePanel;
    public GameObject bestTimePanel;
	public GameObject offlineLevelsPanel;
	public GameObject onlineLevelsPanel;
	public GameObject eraseRecordsPanel;
	public GameObject loadingGamePanel;
	public GameObject scanDevicePanel;
	public GameObject googleLoadingPanel;
	public GameObject infoPanel;
	public GameObject selectionPanel;
	public GameObject shoppingPanel;
    public GameObject ratePanel;
    public GameObject policyPanel;
    public GameObject strideTypePanel;
    public GameObject invalidMACPanel;
    public GameObject garminWatchPanel;
    public GameObject googleImpossiblePanel;
    public GameObject buyJasonPanel;
    public GameObject buyMultiplayerPanel;
    public GameObject locationPermissionPanel;
    public GameObject trainingSelectorPanel;
    public GameObject playerSelectorPanel;
    public GameObject playerCreatePanel;
    public GameObject multiplayerRoomsPanel;
    public GameObject multiplayerLobbyRoomPanel;
    public GameObject sensorCheckPanel;
    public GameObject multiBuyInvitePanel;
    public GameObject sensorIndicatorPanel;
    public GameObject trainerLevelPanel;
	public GameObject backGroundScanningPanel;
	public GameObject sensorTypeSelectScanPanel;
	public GameObject bluetoothScanningPannel;
    public GameObject quitterPanel;
    public GameObject proLogInPanel;
    public GameObject clientLogInPanel;
    public GameObject clientCreatePanel;
    public GameObject userInfoPanel;
    public GameObject downloadPanel;
    public GameObject shareMailPanel;
    public GameObject askForResistanceRangePanel;
    public GameObject PROBuyPanel;
    public GameObject withoutSensorAskPanel;
    public GameObject PROConfigurationLockPanel;
    public GameObject PROSettingsPassPanel;
    public GameObject PROLogoutPassPanel;

	/// <summary>
	/// Sprites for the two playing modes. Every method that changes the mode writes the same sprite
	/// to all three icon images.
	/// </summary>
	public Sprite running;
	public Sprite cycling;
	public Image iconePlayingMode;
    public Image iconePlayingMode2;
    public Image iconePlayingMode3;

    public Text google50bombspackText;
    public Text googleFullVersionText;
    public Text googleMultiButtonText;
    public Text googleJasonText;
    public Text googleMultiplayerSubscriptionText;
    public Text google6MonthsText;
    public Text google1YearText;
    public Text googleMultiTimeLeftText;

    public Text sensorCheckType;
    public Text sensorCheckId;
    public Text sensorCheckStatus;

    /// <summary>
    /// Check boxes for the playing mode, where running on means running mode. switchPlayingMode
    /// sets both from code so they match the new mode.
    /// </summary>
    public Toggle runningMenuSettings;
    public Toggle cyclingMenuSettings;

    public GameObject googleButton;
    public GameObject userButton;
    public GameObject garminScanButton;
    public GameObject generalBluetoothButton;
    public GameObject windowsGreySensorTypeSelectComment;

    /// <summary>
    /// Each LED shows redLed or greenLed; only the four setUser/setClient methods swap them.
    /// </summary>
    public GameObject userLed;
    public GameObject clientLed;
    public Sprite redLed;
    public Sprite greenLed;

    public Image multiplayerButton;
    public GameObject previousRoomsButton;
    public GameObject nextRoomsButton;

    public GameObject sensorCheckNextButton;

    /// <summary>
    /// Works as the visibility flag of the Google loading panel. showGoogleLoadingPanel and
    /// hideGoogleLoadingPanel check it so that repeated calls do not flip the panel twice.
    /// </summary>
    public bool googleLoadingOn;
    public Text notificationText;
    /// <summary>
    /// Colours for the sensor check Next button: bleu when the check is fine, grisBouton otherwise.
    /// </summary>
    public Color bleu;
    public Color grisBouton;
    public GameObject SpeedIndocator;
    /// <summary>
    /// Resistance values in percent. The step buttons keep them within 0 to 100, and the maximum
    /// never steps below the current resistance. They are saved under defaultResistanceTrainer and
    /// defaultMaxResistanceTrainer, with defaults of 20 and 80.
    /// </summary>
    public float trainerResistanceLevel;
    public float trainerMaxResistanceLevel;
    public Slider trainerResistanceSlider;
    public Slider trainerMaxResistanceSlider;
    public Text trainerResistanceText;
    public Text trainerMaxResistanceText;

    /// <summary>
    /// Flipped only by ToggleSensorIndicatorPanel. While true, opening or closing settings or
    /// starting solo play hides the indicator and disconnects the SensorManager.
    /// </summary>
    public bool SpeedIndicatorIsOn;
/// <summary>
/// The Animator parameter is hashed once for the class, so TogglePanel can use the int form of
/// GetBool and SetBool.
/// </summary>
private static int visibleVariable = Animator.StringToHash("Visible");
private static int notifyVariable = Animator.StringToHash("Notify");

    /// <summary>
    /// Visibility flags checked by the show and hide methods and by backToMenu. Some panels have
    /// two flags: the Toggle method flips one, and show and hide set the other. When only these
    /// methods move a panel, the two stay equal.
    /// </summary>
    public bool isShowingTrainerLevelPanel;
    public bool isShowingGarminWatchPanel;
    public bool isShowingStrideTypePanel;
    public bool isShowingUserPanel;
    public bool isShowingSensorPanel;
    public bool isShowingRoomsPanel;
    public bool isShowingSelectionPanel;
    public bool isShowingTrainingsPanel;
    public bool isShowingWaitingRoomPanel;
    public bool isShowingBacgroundScanningPanel;
    public bool isShowingPlayerSelectorPanel;
    public bool isShowingToggleSetiingsPanel;
    public bool isShowingJasonPanel;
	public bool isShowingBluetoothScanningPannel;
	public bool isShowingMultiplayerBuyInvitePanel;
	public bool isShowingSensorTypeScanPanel;
	public bool isShowingSensorCheckPanel;
	public bool isShowingTrainingSelectorPanel;
	public bool isShowingLocationPermissionPanel;
	public bool isShowingMultiplayerRoomsPanel;
	public bool isShowingShoppingsPanel;
	public bool isShowingMultiplayerBuyPanel;
	public bool isShowingMultiplayerLobbyRoomPanel;
    public bool isShowingRatePanel;
    public bool isShowingQuitterPanel;
    public bool isShowingPolicyPanel;
    public bool isShowingProLogInPanel;
    public bool isShowingClientLogInPanel;
    public bool isShowingClientCreatePanel;
    public bool isShowingUserInfoPanel;
    public bool isShowingDownloadPanel;
    public bool isShowingShareMailPanel;
    public bool isShowingGoogleImpossiblePanel;
    public bool isShowingLoadingGamePanel;
    public bool isShowingAskForResistanceRange;
    public bool isShowingPlayerCreatePanel;
    public bool isShowingInvalidMacAddressPanel;
    public bool isShowingPROBuyPanel;
    public bool isShowingWithoutSensorAskPanel;
    public bool isShowingPROConfigurationLockPanel;
    public bool isShowingPROSettingsPassPanel;
    public bool isShowingPROLogoutPassPanel;

    /// <summary>
    /// Focus targets for keyboard or remote navigation. Each is selected through selectSelectable
    /// about 0.8 s after the panel it belongs to changes.
    /// </summary>
    public Selectable trainingSelectorDefaultButton, trainerLevelDefaultButton, garminWatchDefaultButton, googleLoadingDefaultButton, strideTypePanelDefaultButton, playerSelectionSelectedButton, mainMenuSelectedButton,
    shoppingSelectedButton, playerSelectionDefaultButton, needLocationPermissionDefaultButton, sensorCheckDefaultButton, multiplayerRoomsDefaultButton, lobbyRoomDefaultButton, privacyPolicyDefaultButton,
    rateDefaultButton, trainerResistanceDefaultButton, playerCreateDefaultButton, bluetoothScanningDefaultButton, sensorTypeScanDefaultButton, backgroundScanningDefaultButton, jasonBuyDefaultButton,
    multiplayerBuyDefaultButton, defaultMultiplayerBuyInviteButton, quitterDefaultButton, clientLoginDefaultButton, clientCreateDefaultButton, downloadDefaultButton, playerLoginDefaultButton, shareMailDefaultButton,
    googleImpossibleDefaultButton, userLoginDefaultButtonAndroid, userCreateDefaultButtonAndroid, askForResistanceRangeDefaultButton, invalidMacAddressDefaultButton, PROBuyPanelDefaultButton,
    withoutSensorAskDefaultButton, PROConfigurationLockDefaultButton, PROSettingsPassDefaultButton, PROLogoutPassDefaultButton;

    /// <summary>
    /// Inputs of the PRO password panels. All three checks compare against the PROLockPassword
    /// PlayerPrefs string.
    /// </summary>
    public InputField PROConfigurationPassInput, PROConfigurationPassRepeat, PROSettingsPass, PROLogoutPass;
    public Toggle PROConfigurationToggle;

    /// <summary>
    /// Counts presses of the hidden reset control in the PRO version. It lives only in this
    /// instance and is zeroed in Start.
    /// </summary>
    private int nbClicResetPRO;

    public void savePROConfigurationLockSettings() {
        // Saving goes ahead only when both entries match and are non-empty. Otherwise both fields
        // are cleared and the lock panel stays open for another try.
        if (PROConfigurationPassInput.text.Equals(PROConfigurationPassRepeat.text) && PROConfigurationPassInput.text != string.Empty) {
            // With the toggle on, lock 0 is stored and the saved password is left as it was. With
            // it off, lock 1 and the new password are stored; PROCheckPreSettings and both
            // password checks read these.
            if (PROConfigurationToggle.isOn){
                PlayerPrefs.SetInt("PROConfigurationLock", 0);
            }else {
                PlayerPrefs.SetInt("PROConfigurationLock", 1);
                PlayerPrefs.SetString("PROLockPassword", PROConfigurationPassInput.text);
            }
            // PROLockAsked is set in both branches, so the question counts as answered either way.
            // resetPROConfigurationSettings is what clears it again.
            PlayerPrefs.SetInt("PROLockAsked", 1);
            hidePROConfigurationLockPanel();
        }else{
            afficheInfo("Both Passwords needs to be the same.");
            PROConfigurationPassInput.text = string.Empty;
            PROConfigurationPassRepeat.text = string.Empty;
        }
    }
    /// <summary>
    /// The password panel opens only when the lock is stored as 1 and the PRO version is active.
    /// Every other case opens settings directly, with the same three steps that PROSettingsPassSend
    /// and goToSettings use.
    /// </summary>
    public void PROCheckPreSettings(){
        if (PlayerPrefs.GetInt("PROConfigurationLock", 0) == 1){
            if (Preferences.Instance.proVersion){
                //On demande un mot de passe
                showPROSettingsPassPanel();
            }else {
                showToggleSettingsPanel();
                settingsPanel.GetComponent<SettingsScript>().Restaurer();
                settingsPanel.GetComponent<SettingsMenuControl>().showSensorPanel();
            }
        }else {
            showToggleSettingsPanel();
            settingsPanel.GetComponent<SettingsScript>().Restaurer();
            settingsPanel.GetComponent<SettingsMenuControl>().showSensorPanel();
        }
    }
    /// <summary>
    /// On a match the password panel closes before settings open. On a mismatch only the message is
    /// shown, and the entered text stays in the field.
    /// </summary>
    public void PROSettingsPassSend(){
        if (PROSettingsPass.text.Equals(PlayerPrefs.GetString("PROLockPassword", string.Empty))){
            hidePROSettingsPassPanel();
            showToggleSettingsPanel();
            settingsPanel.GetComponent<SettingsScript>().Restaurer();
            settingsPanel.GetComponent<SettingsMenuControl>().showSensorPanel();
        }else{
            afficheInfo("Wrong password");
        }
    }
    /// <summary>
    /// Sign-out through NavigationMenuPrincipal happens only after the text matches the stored
    /// password, the same one that guards the settings.
    /// </summary>
    public void PROLogoutPassSend()
    {
        if (PROLogoutPass.text.Equals(PlayerPrefs.GetString("PROLockPassword", string.Empty)))
        {
            hidePROLogoutPassPanel();
            GetComponent<NavigationMenuPrincipal>().onSignOut();
        }
        else
        {
            afficheInfo("Wrong password");
        }
    }
    /// <summary>
    /// Clicks count only in the PRO version, and the total must pass 20. The 21st click therefore
    /// clears the asked flag, the stored password and the lock, shows a 1.5 s message and starts
    /// counting again from 0.
    /// </summary>
    public void resetPROConfigurationSettings() {
        if (Preferences.Instance.proVersion)
        {
            nbClicResetPRO++;
            if (nbClicResetPRO > 20)
            {
                PlayerPrefs.SetInt("PROLockAsked", 0);
                PlayerPrefs.SetString("PROLockPassword", string.Empty);
                PlayerPrefs.SetInt("PROConfigurationLock", 0);
                nbClicResetPRO = 0;
                Debug.Log("Reseting PRO password...");
                afficheInfo("PRO password settings have been reset...", 1.5f);
            }
        }
    }

    /// <summary>
    /// Waits 0.8 s of unscaled time, so focus still moves while Time.timeScale is 0, and then
    /// selects s. Several of these can be pending at once, and each selects its own target when its
    /// wait ends.
    /// </summary>
    public IEnumerator selectSelectable(Selectable s){
        yield return new WaitForSecondsRealtime(0.8f);
        s.Select();
    }
    /// <summary>
    /// Uses scaled time, unlike selectSelectable, so a timeScale of 0 holds it. After half a second
    /// it opens solo play through the Interface object's MenuControl.
    /// </summary>
    public IEnumerator afficheMenuSelectionJeu(){
		yield return new WaitForSeconds(0.5f);
		GameObject.Find("Interface").GetComponent<MenuControl>().TogglePlaySoloPanel();
	}
   /// <summary>
   /// Besides swapping the sprite, starts PlayerManager's majPlayerText coroutine with the current
   /// player name.
   /// </summary>
   public void setUserGreenLed() {
        userLed.GetComponent<Image>().sprite = greenLed;
        StartCoroutine(GetComponent<PlayerManager>().majPlayerText("User : " + Preferences.Instance.playerName));
    }
    public void setUserRedLed() {
        userLed.GetComponent<Image>().sprite = redLed;
    }
    public void setClientGreenLed() {
        clientLed.GetComponent<Image>().sprite = greenLed;
    }
    public void setClientRedLed() {
        clientLed.GetComponent<Image>().sprite = redLed;
    }
    /// <summary>
    /// Handler for the running check box, where isOn means running. The SettingsScript conversion
    /// runs only when ridingMode actually changes, so a repeated event for the current mode only
    /// refreshes the icons, the stored playingMode and the level texts.
    /// </summary>
    public void switchPlayingModeForToggleCheckBox(){
        if (runningMenuSettings.isOn){
            if (Preferences.Instance.ridingMode) settingsPanel.GetComponent<SettingsScript>().passerDeCyclingARunning();
            Preferences.Instance.ridingMode = false;
            PlayerPrefs.SetInt("playingMode", 0);
            iconePlayingMode.sprite = running;
            iconePlayingMode2.sprite = running;
            iconePlayingMode3.sprite = running;
            GetComponent<NavigationMenuPrincipal>().majDistancesNiveau();
            GetComponent<NavigationMenuPrincipal>().majTxtNiveau();
        }else{
            if (!Preferences.Instance.ridingMode) settingsPanel.GetComponent<SettingsScript>().passerDeRunningACycling();
            Preferences.Instance.ridingMode = true;
            PlayerPrefs.SetInt("playingMode", 1);
            iconePlayingMode.sprite = cycling;
            iconePlayingMode2.sprite = cycling;
            iconePlayingMode3.sprite = cycling;
            GetComponent<NavigationMenuPrincipal>().majDistancesNiveau();
            GetComponent<NavigationMenuPrincipal>().majTxtNiveau();
        }
    }
	public void switchPlayingMode() {//toggle le playingMode du joueur entre running et cycling

		if(Preferences.Instance.ridingMode){ //currently cycling so need to go into running
		    Preferences.Instance.ridingMode = false;
            // playingMode 0 means running and 1 means cycling. majPlayingModeIcone reads this key
            // at startup.
            PlayerPrefs.SetInt("playingMode", 0);
            iconePlayingMode.sprite = running;
            iconePlayingMode2.sprite = running;
            iconePlayingMode3.sprite = running;
            // ridingMode has already changed here. If setting isOn reaches the check box handler,
            // its ridingMode guard sees no change and does not run the conversion a second time.
            runningMenuSettings.isOn = true;
            cyclingMenuSettings.isOn = false;
            settingsPanel.GetComponent<SettingsScript>().passerDeCyclingARunning();
            GetComponent<NavigationMenuPrincipal>().majDistancesNiveau();
            GetComponent<NavigationMenuPrincipal>().majTxtNiveau();
        }
		else { //currently running so need to go into Riding

            Preferences.Instance.ridingMode = true;
            PlayerPrefs.SetInt("playingMode", 1);
            iconePlayingMode.sprite = cycling;
            iconePlayingMode2.sprite = cycling;
            iconePlayingMode3.sprite = cycling;

            runningMenuSettings.isOn = false;
            cyclingMenuSettings.isOn = true;
            settingsPanel.GetComponent<SettingsScript>().passerDeRunningACycling();

            GetComponent<NavigationMenuPrincipal>().majDistancesNiveau();
            GetComponent<NavigationMenuPrincipal>().majTxtNiveau();
        }
	}

    /// <summary>
    /// Writes only the connected case; any other status leaves the text as it was, unlike
    /// majSensorCheckInfo.
    /// </summary>
    public void majStatusSensor() {
        if (Preferences.Instance.multiplayerSensorStatus == Preferences.SENSOR_CHECKED)
            sensorCheckStatus.text = "Connected";
    }
    /// <summary>
    /// Each locked hint stays for 4 seconds, but only when the info panel is idle; otherwise only
    /// the text is replaced.
    /// </summary>
    public void infoJunyLocked() {
        afficheInfo("Run a marathon in total distance to unlock Juny", 4f);
    }
    public void infoIngyLocked() {
        afficheInfo("Complete 1k trail level to unlock Ingy", 4f);
    }
    public void infoDanLocked() {
        afficheInfo("Complete 1k track in less than 4m30 to unlock Dan", 4f);
    }
    public void showPlayerCreatePanel() {
        if (!isShowingPlayerCreatePanel) {
            isShowingPlayerCreatePanel = true;
            TogglePlayerCreatePanel();
            StartCoroutine(selectSelectable(userCreateDefaultButtonAndroid));
        }
    }
    /// <summary>
    /// Focus returns to the login panel's button when the create panel was opened over an open
    /// login panel, and to the main menu otherwise.
    /// </summary>
    public void hidePlayerCreatePanel() {
        if (isShowingPlayerCreatePanel) {
            isShowingPlayerCreatePanel = false;
            TogglePlayerCreatePanel();
            if (isShowingProLogInPanel)
                StartCoroutine(selectSelectable(userLoginDefaultButtonAndroid));
            else
                StartCoroutine(selectSelectable(mainMenuSelectedButton));
        }
    }
    public void TogglePlayerCreatePanel() {
        TogglePanel(playerCreatePanel.GetComponent<Animator>());
    }
    public void showInvalidMacAddressPanel() {
        if (!isShowingInvalidMacAddressPanel) {
            ToggleInvalidMACPanel();
            isShowingInvalidMacAddressPanel = true;
            StartCoroutine(selectSelectable(invalidMacAddressDefaultButton));
        }
    }

    public void hideInvalidMacAddressPanel() {
        if (isShowingInvalidMacAddressPanel) {
            isShowingInvalidMacAddressPanel = false;
            ToggleInvalidMACPanel();
            StartCoroutine(selectSelectable(mainMenuSelectedButton));
        }
    }

    /// <summary>
    /// This method has no flag check, so each call flips the panel. Call it only while the panel is
    /// hidden, and pair it with hideBackgroundScanningPanel.
    /// </summary>
    public void showBackgroundScanningPanel() {
            ToggleBackgroundScanningPanel();
            isShowingBacgroundScanningPanel = true;
            StartCoroutine(selectSelectable(backgroundScanningDefaultButton));
    }

    /// <summary>
    /// Moves no focus, unlike most hide methods.
    /// </summary>
    public void hideBackgroundScanningPanel() {
            ToggleBackgroundScanningPanel();
            isShowingBacgroundScanningPanel = false;  
    }

    public void ToggleBackgroundScanningPanel() {
        TogglePanel(backGroundScanningPanel.GetComponent<Animator>());
    }

    /// <summary>
    /// Gated on isShowingUserPanel, which TogglePlayerSelectorPanel flips.
    /// isShowingPlayerSelectorPanel is set here and cleared by the hide method, so it follows the
    /// same state.
    /// </summary>
    public void showPlayerSelectorPanel() {
        if (!isShowingUserPanel) {
            TogglePlayerSelectorPanel();
            StartCoroutine(selectSelectable(playerSelectionDefaultButton));
            isShowingPlayerSelectorPanel = true;
        }
    }

    public void hidePlayerSelectorPanel() {
        if (isShowingUserPanel) {
            TogglePlayerSelectorPanel();
            StartCoroutine(selectSelectable(mainMenuSelectedButton));
            isShowingPlayerSelectorPanel = false;
        }
    }
    //afficher le panel de choix du joueur
    public void TogglePlayerSelectorPanel() {
        // The flag flips on every call, opening or closing, and the selector is refreshed both
        // times before the animator flips.
        isShowingUserPanel = !isShowingUserPanel;
        //mise à jour du selecteur pour montrer les joueurs
        settingsPanel.GetComponent<SettingsScript>().majPlayersSelector();
        TogglePanel(playerSelectorPanel.GetComponent<Animator>());
    }

	public void showDownloadPanel() {
		if (!isShowingDownloadPanel) {
			ToggleDownloadPanel();
			StartCoroutine(selectSelectable(downloadDefaultButton));
			isShowingDownloadPanel = true;
		}
	}

	public void hideDownloadPanel() {
		if (isShowingDownloadPanel) {
			ToggleDownloadPanel();
			StartCoroutine(selectSelectable(downloadDefaultButton));
			isShowingDownloadPanel = false;
		}
	}
	public void showShareMailPanel() {
		if (!isShowingShareMailPanel) {
			ToggleShareMailPanel();
			StartCoroutine(selectSelectable(shareMailDefaultButton));
			isShowingShareMailPanel = true;
		}
	}
	public void hideShareMailPanel() {
		if (isShowingShareMailPanel) {
			ToggleShareMailPanel();
			StartCoroutine(selectSelectable(mainMenuSelectedButton));
			isShowingShareMailPanel = false;
		}
	}
	public void ToggleShareMailPanel() {
		TogglePanel(shareMailPanel.GetComponent<Animator>());
	}
	public void ToggleDownloadPanel() {
		TogglePanel(downloadPanel.GetComponent<Animator>());
	}
    /// <summary>
    /// The user info panel moves no focus, either when opening or when closing.
    /// </summary>
    public void showUserInfoPanel() {
        if (!isShowingUserInfoPanel) {
            ToggleUserInfoPanel();
            isShowingUserInfoPanel = true;
        }
    }
    public void hideUserInfoPanel() {
        if (isShowingUserInfoPanel) {
            ToggleUserInfoPanel();
            isShowingUserInfoPanel = false;
        }
    }
    /// <summary>
    /// The two answers to the resistance question. Yes closes it and opens the trainer level panel,
    /// which takes focus. No closes it and sends focus to the main menu.
    /// </summary>
    public void ResistanceRangeShow()
    {
        hideToggleAskForResistanceRange();
        showTrainerLevelPanel();
    }
    public void noResistanceRangeShow()
    {
        hideToggleAskForResistanceRange();
        StartCoroutine(selectSelectable(mainMenuSelectedButton));
    }
    /// <summary>
    /// Moves no focus itself; its callers choose where focus goes next.
    /// </summary>
    public void hideToggleAskForResistanceRange()
    {
        if (isShowingAskForResistanceRange)
        {
            isShowingAskForResistanceRange = false;
            ToggleAskForResistanceRange();
        }
    }

    public void showToggleAskForResistanceRange()
    {
        if (!isShowingAskForResistanceRange)
        {
            isShowingAskForResistanceRange = true;
            ToggleAskForResistanceRange();
            StartCoroutine(selectSelectable(askForResistanceRangeDefaultButton));
         }
    }
    public void ToggleAskForResistanceRange()
    {
        TogglePanel(askForResistanceRangePanel.GetComponent<Animator>());
    }

    public void hidePROBuyPanel() {
        if (isShowingPROBuyPanel) {
            isShowingPROBuyPanel = false;
            TogglePROBuyPanel();
            StartCoroutine(selectSelectable(mainMenuSelectedButton));
        }
    }
    public void showPROBuyPanel() {
        if (!isShowingPROBuyPanel) {
            isShowingPROBuyPanel = true;
            TogglePROBuyPanel();
            StartCoroutine(selectSelectable(PROBuyPanelDefaultButton));
        }
    }
    public void TogglePROBuyPanel() {
        TogglePanel(PROBuyPanel.GetComponent<Animator>());
    }

    /// <summary>
    /// Runs after a successful save in savePROConfigurationLockSettings. backToMenu also calls it,
    /// which closes the panel without saving anything.
    /// </summary>
    public void hidePROConfigurationLockPanel()
    {
        if (isShowingPROConfigurationLockPanel)
        {
            isShowingPROConfigurationLockPanel = false;
            TogglePROConfigurationLockPanel();
            StartCoroutine(selectSelectable(mainMenuSelectedButton));
        }
    }
    public void showPROConfigurationLockPanel()
    {
        if (!isShowingPROConfigurationLockPanel)
        {
            isShowingPROConfigurationLockPanel = true;
            TogglePROConfigurationLockPanel();
            StartCoroutine(selectSelectable(PROConfigurationLockDefaultButton));
        }
    }
    public void TogglePROConfigurationLockPanel()
    {
        TogglePanel(PROConfigurationLockPanel.GetComponent<Animator>());
    }

    public void hidePROSettingsPassPanel()
    {
        if (isShowingPROSettingsPassPanel)
        {
            isShowingPROSettingsPassPanel = false;
            TogglePROSettingsPassPanel();
            StartCoroutine(selectSelectable(mainMenuSelectedButton));
        }
    }
    public void showPROSettingsPassPanel()
    {
        if (!isShowingPROSettingsPassPanel)
        {
            isShowingPROSettingsPassPanel = true;
            TogglePROSettingsPassPanel();
            StartCoroutine(selectSelectable(PROSettingsPassDefaultButton));
        }
    }
    public void TogglePROSettingsPassPanel()
    {
        TogglePanel(PROSettingsPassPanel.GetComponent<Animator>());
    }

    public void hidePROLogoutPassPanel()
    {
        if (isShowingPROLogoutPassPanel)
        {
            isShowingPROLogoutPassPanel = false;
            TogglePROLogoutPassPanel();
            StartCoroutine(selectSelectable(mainMenuSelectedButton));
        }
    }
    public void showPROLogoutPassPanel()
    {
        if (!isShowingPROLogoutPassPanel)
        {
            isShowingPROLogoutPassPanel = true;
            TogglePROLogoutPassPanel();
            StartCoroutine(selectSelectable(PROLogoutPassDefaultButton));
        }
    }
    public void TogglePROLogoutPassPanel()
    {
        TogglePanel(PROLogoutPassPanel.GetComponent<Animator>());
    }

    public void hideWithoutSensorAskPanel()
    {
        if (isShowingWithoutSensorAskPanel)
        {
            isShowingWithoutSensorAskPanel = false;
            ToggleWithoutSensorAskPanel();
        }
    }
    public void showWithoutSensorAskPanel()
    {
        if (!isShowingWithoutSensorAskPanel)
        {
            isShowingWithoutSensorAskPanel = true;
            ToggleWithoutSensorAskPanel();
            StartCoroutine(selectSelectable(withoutSensorAskDefaultButton));
        }
    }
    public void ToggleWithoutSensorAskPanel()
    {
        TogglePanel(withoutSensorAskPanel.GetComponent<Animator>());
    }
    public void ToggleUserInfoPanel() {
        TogglePanel(userInfoPanel.GetComponent<Animator>());
    }

    /// <summary>
    /// The 3-second display starts only when the info panel has an AfficheurPanel that is not
    /// already showing. Otherwise the text is replaced and the running display keeps its own
    /// timing.
    /// </summary>
    public void infoPlayerLocked() {
		setPlayerLockedInfo();
		if (infoPanel.GetComponent<AfficheurPanel> ()!= null && !infoPanel.GetComponent<AfficheurPanel> ().affichageEnCours) {
			infoPanel.GetComponent<AfficheurPanel> ().affiche (3);
		}
	}
	public void infoItemLocked(){
		setItemLockedInfo ();
		if (infoPanel.GetComponent<AfficheurPanel> ()!= null && !infoPanel.GetComponent<AfficheurPanel> ().affichageEnCours) {
			infoPanel.GetComponent<AfficheurPanel> ().affiche (3);
		}
	}
	/// <summary>
	/// Holds the last message passed to setInfo; Start resets it to empty.
	/// </summary>
	public string info=string.Empty;

	/// <summary>
	/// Shows the message for 4 seconds when the panel is idle. If a message is already on screen,
	/// only its text changes and its remaining time is kept.
	/// </summary>
	public void afficheInfo(string s){
		setInfo (s);
		if (infoPanel.GetComponent<AfficheurPanel> ()!= null && !infoPanel.GetComponent<AfficheurPanel> ().affichageEnCours ) {
			infoPanel.GetComponent<AfficheurPanel>().affiche (4);
		}
	}
	/// <summary>
	/// Unlike the one-argument form, this also writes temps_aff into tempsAffichage whenever the
	/// panel reports it is displaying. A message sent during another one therefore changes the
	/// duration of the display already running.
	/// </summary>
	public void afficheInfo(string s, float temps_aff){
		setInfo (s);
		if (infoPanel.GetComponent<AfficheurPanel> ()!= null && !infoPanel.GetComponent<AfficheurPanel> ().affichageEnCours) {
			infoPanel.GetComponent<AfficheurPanel> ().affiche (temps_aff);
		}
		if (infoPanel.GetComponent<AfficheurPanel>().affichageEnCours) {
			//on met juste a jour la fin, ce qui fait que ça repasse désactif en activé et on incrémente juste le timer courant
			infoPanel.GetComponent<AfficheurPanel> ().tempsAffichage = temps_aff;
		}

	}

	/// <summary>
	/// Writes to the first Text found under the info panel whether or not the panel is visible. The
	/// locked-item helpers rely on this to set text before deciding whether to show it.
	/// </summary>
	public void setInfo(string s){
		info=s.ToString ();
		infoPanel.GetComponentInChildren<Text> ().text = s.ToString ();
	}

	public void setPlayerLockedInfo(){
		string text = "This player is locked, if you want to unlock it, look on www.running-game.example how to do it...";
		setInfo (text);
	}

    /// <summary>
    /// An unset key reads as 0 and gives the running icon.
    /// </summary>
    public void majPlayingModeIcone() {
        if (PlayerPrefs.GetInt("playingMode", 0) == 1) {
            iconePlayingMode.sprite = cycling;
            iconePlayingMode2.sprite = cycling;
            iconePlayingMode3.sprite = cycling;
        }else {
            iconePlayingMode.sprite = running;
            iconePlayingMode2.sprite = running;
            iconePlayingMode3.sprite = running;
        }
    }

    public void setItemLockedInfo(){
		string text = "Item is locked, if you want to unlock it, you need to purchase full licence on the Google Play Store...";
		setInfo (text);
	}

    /// <summary>
    /// Moves in steps of 10 clamped to 0..100: 95 + 10 gives 100, and 5 - 10 gives 0. Raising the
    /// resistance does not move the maximum.
    /// </summary>
    public void increaseTrainerResistance() {
        trainerResistanceLevel = Mathf.Min(100, trainerResistanceLevel + 10);
        majTrainerResistanceSlider();
    }
    /// <summary>
    /// Takes the slider value as it is, with no rounding and no clamp against the maximum.
    /// majTrainerResistanceSlider then writes it back and refreshes the label.
    /// </summary>
    public void sliderTrainerResistanceOnValueChanged() {
        trainerResistanceLevel = trainerResistanceSlider.value;
        majTrainerResistanceSlider();
    }
    public void decreaseTrainerResistance() {
        trainerResistanceLevel = Mathf.Max(0, trainerResistanceLevel - 10);
        majTrainerResistanceSlider();
    }
    /// <summary>
    /// Raising the maximum is only capped at 100.
    /// </summary>
    public void increaseMaxTrainerResistance() {
        trainerMaxResistanceLevel = Mathf.Min(100, trainerMaxResistanceLevel + 10);
        majTrainerMaxResistanceSlider();
    }
    public void sliderMaxTrainerResistanceOnValueChanged() {
        trainerMaxResistanceLevel = trainerMaxResistanceSlider.value;
        majTrainerMaxResistanceSlider();
    }
    /// <summary>
    /// The maximum never goes below the current resistance. With resistance 40 and maximum 45, the
    /// new value 35 becomes 40.
    /// </summary>
    public void decreaseMaxTrainerResistance() {
        trainerMaxResistanceLevel = Mathf.Max(trainerResistanceLevel, trainerMaxResistanceLevel - 10);
        majTrainerMaxResistanceSlider();
    }
    /// <summary>
    /// Values reach PlayerPrefs before the panel hides, because ToggleTrainerLevelPanel reloads
    /// them on every flip. Closing the panel without this call drops any slider edits.
    /// </summary>
    public void saveTrainerResistance() {
        PlayerPrefs.SetFloat("defaultResistanceTrainer", trainerResistanceLevel);
        PlayerPrefs.SetFloat("defaultMaxResistanceTrainer", trainerMaxResistanceLevel);
        hideTrainerLevelPanel();
        StartCoroutine(selectSelectable(mainMenuSelectedButton));
    }
    /// <summary>
    /// The label is optional and skipped when null. Mathf.Round sends halves to the even integer,
    /// so 37.6 shows "38 % of trainer resistance" and 2.5 shows "2 %".
    /// </summary>
    public void majTrainerResistanceSlider() {
        trainerResistanceSlider.value = trainerResistanceLevel;
        if (trainerResistanceText!=null)
        trainerResistanceText.text = Mathf.Round(trainerResistanceLevel).ToString() + " % of trainer resistance";
    }
    public void majTrainerMaxResistanceSlider() {
        trainerMaxResistanceSlider.value = trainerMaxResistanceLevel;
        if (trainerMaxResistanceText!=null)
        trainerMaxResistanceText.text = Mathf.Round(trainerMaxResistanceLevel).ToString() + " % of trainer resistance";
    }

    public void Start(){
        /*gestion des panels*/
        googleButton.GetComponentInChildren<Text>().text = "Google Sign In / Out";
        // Clears the visibility flags so the show and hide methods treat those panels as hidden
        // when the menu starts.
        isShowingUserPanel = false;
        isShowingSensorPanel = false;
        isShowingRoomsPanel = false;
        isShowingSelectionPanel = false;
        isShowingPlayerSelectorPanel = false;
        isShowingBacgroundScanningPanel = false;
        isShowingToggleSetiingsPanel = false;
        isShowingJasonPanel = false;
		isShowingBluetoothScanningPannel = false;
		isShowingMultiplayerBuyInvitePanel = false;
		isShowingSensorTypeScanPanel = false;
		isShowingSensorCheckPanel = false;
		isShowingTrainingSelectorPanel = false;
		isShowingTrainingsPanel = false;
		isShowingWaitingRoomPanel = false;
		isShowingLocationPermissionPanel = false;
		isShowingMultiplayerRoomsPanel = false;
		isShowingShoppingsPanel = false;
		isShowingMultiplayerBuyPanel = false;
		isShowingMultiplayerLobbyRoomPanel = false;
		isShowingSelectionPanel = false;
        isShowingRatePanel = false;
        isShowingQuitterPanel = false;
        isShowingPolicyPanel = false;
        isShowingStrideTypePanel = false;
        isShowingGarminWatchPanel = false;
        isShowingTrainerLevelPanel = false;
        isShowingProLogInPanel = false;
        isShowingClientCreatePanel = false;
        isShowingDownloadPanel = false;
        isShowingShareMailPanel = false;
        isShowingGoogleImpossiblePanel = false;
        isShowingLoadingGamePanel = false;
        isShowingAskForResistanceRange = false;
        isShowingPlayerCreatePanel = false;
        isShowingInvalidMacAddressPanel = false;
        isShowingProLogInPanel = false;
        isShowingWithoutSensorAskPanel = false;
        isShowingPROConfigurationLockPanel = false;
        isShowingPROSettingsPassPanel = false;
        isShowingPROLogoutPassPanel = false;

        nbClicResetPRO = 0;

        // The icon comes from the stored playingMode rather than from Preferences.ridingMode.
        majPlayingModeIcone();

        // Uses the same 20 and 80 defaults as ToggleTrainerLevelPanel, so both agree when nothing
        // has been saved.
        trainerResistanceLevel= PlayerPrefs.GetFloat("defaultResistanceTrainer", 20);
        trainerMaxResistanceLevel = PlayerPrefs.GetFloat("defaultMaxResistanceTrainer", 80);
        majTrainerResistanceSlider();
        majTrainerMaxResistanceSlider();

        // The user LED reflects Preferences.userLoggedIn at startup. Turning it green also
        // refreshes the player name text.
        if (Preferences.Instance.userLoggedIn) {
            setUserGreenLed();
        }else {
            setUserRedLed();
        }

        // The client LED is green when either the windows client or the Google sign-in is
        // connected.
        if (Preferences.Instance.windowsClientLoggedIn || Preferences.Instance.googleConnected) {
            setClientGreenLed();
        }else {
            setClientRedLed();
        }

        info = string.Empty;
        // Focus goes to the main menu after 0.8 s. While the policy is not yet accepted,
        // showStartPolicy opens the policy panel at once and moves focus to it 5 seconds later,
        // after this selection.
        StartCoroutine(selectSelectable(mainMenuSelectedButton));
        if (PlayerPrefs.GetInt("ArcadeRunningPolicy", 0) != 1)
            StartCoroutine(showStartPolicy());
    }
    /// <summary>
    /// Besides opening the store page, marks all three distance prompts (5, 15 and 30) as done.
    /// </summary>
    public void rateAppClick() {
        hideRatePanel();
        Application.OpenURL("market://details?id=com.tordalor.arcade.running");
        PlayerPrefs.SetInt("5kparcourusRate", 1);
        PlayerPrefs.SetInt("15kparcourusRate", 1);
        PlayerPrefs.SetInt("30kparcourusRate", 1);
        StartCoroutine(selectSelectable(mainMenuSelectedButton));
    }
    /// <summary>
    /// The distance is divided by 1000 and tested from 30 down. Only the first threshold exceeded
    /// whose flag is still 0 is handled, and that branch also marks the smaller thresholds. For
    /// example, 16000 with the 15 flag at 0 closes the panel and sets the 5 and 15 flags, leaving
    /// 30 for later. If no branch matches, the panel stays open while focus still moves.
    /// </summary>
    public void skiprateAppClick() {
        if ((float)Preferences.Instance.dstParcourue / 1000f > 30f && PlayerPrefs.GetInt("30kparcourusRate", 0) == 0) {
            GameObject.Find("Interface").GetComponent<MenuControl>().hideRatePanel();
            PlayerPrefs.SetInt("5kparcourusRate", 1);
            PlayerPrefs.SetInt("15kparcourusRate", 1);
            PlayerPrefs.SetInt("30kparcourusRate", 1);
        }
        else if ((float)Preferences.Instance.dstParcourue / 1000f > 15f && PlayerPrefs.GetInt("15kparcourusRate", 0) == 0) {
            GameObject.Find("Interface").GetComponent<MenuControl>().hideRatePanel();
            PlayerPrefs.SetInt("5kparcourusRate", 1);
            PlayerPrefs.SetInt("15kparcourusRate", 1);
        }
        else if ((float)Preferences.Instance.dstParcourue / 1000f > 5f && PlayerPrefs.GetInt("5kparcourusRate", 0) == 0) {
            GameObject.Find("Interface").GetComponent<MenuControl>().hideRatePanel();
            PlayerPrefs.SetInt("5kparcourusRate", 1);
        }
        StartCoroutine(selectSelectable(mainMenuSelectedButton));
    }
	public void PlayClick () {
	}
	public void AchievementsClick () {
			notificationText.text= "Achievements Clicked...";
		}
	public void LeaderboardClick () {
			 notificationText.text= "Leaderboard Clicked...";
		}
	public void RateClick () {
            notificationText.text = "Rate Clicked...";
		}
	public void ProfileClick () {
	}

	/// <summary>
	/// Only shows a message; no purchase starts here.
	/// </summary>
	public void purchaseFullLicence () {
        afficheInfo("Additionnal levels are currently under development, please look on http://running-game.example if you want more information about release date.");
	}

	/// <summary>
	/// On Android TV the link is shown as a message instead of being opened, as the watch panel's
	/// No handler also does.
	/// </summary>
	public void openFlicWebsite () {
            if (GetComponent<NavigationMenuPrincipal>().estSurAndroidTV()) {
            GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("Buy Flic buttons on https://flic.io");
        }
    else {
            Application.OpenURL("https://flic.io");
        }
	}
	public void cancelPressed(){
        Debug.Log("Cancel pressed");
        // When an input field has focus, cancel only moves focus to that field's
        // SelectCustomButton bottomButton and closes nothing.
        if (EventSystem.current.currentSelectedGameObject != null && EventSystem.current.currentSelectedGameObject.GetComponent<InputField>() != null) {
            StartCoroutine(selectSelectable(EventSystem.current.currentSelectedGameObject.GetComponent<SelectCustomButton>().bottomButton));
        }  else {
            // backToMenu returns false when no tracked panel was open, and only then does the quit
            // panel open.
            if (!backToMenu()) {
                showQuitterPanel();
                Debug.Log("WantTOQuitEscape");
            }
            // Outside an input field, cancel drops any Photon connection, whether or not a panel
            // closed.
            if (PhotonNetwork.connected)
                PhotonNetwork.Disconnect();
        }
    }
    
	/// <summary>
	/// Moves no focus itself. Callers such as PROCheckPreSettings restore the settings and open the
	/// sensor sub-panel right after.
	/// </summary>
	public void showToggleSettingsPanel() {
		if (!isShowingToggleSetiingsPanel) {
			ToggleSettingsPanel();
			isShowingToggleSetiingsPanel = true;
		}
	}

	public void hideToggleSettingsPanel() {
        if (isShowingToggleSetiingsPanel) {
            ToggleSettingsPanel();
            isShowingToggleSetiingsPanel = false;
            // Closing the sub-panels and setting selectedPanel to 0 means the next opening starts
            // with none of them shown.
            settingsPanel.GetComponent<SettingsMenuControl>().hideSensorPanel();
            settingsPanel.GetComponent<SettingsMenuControl>().hideHRFlicPanel();
            settingsPanel.GetComponent<SettingsMenuControl>().hideUploadPanel();
            settingsPanel.GetComponent<SettingsMenuControl>().hideUsersPanel();
            settingsPanel.GetComponent<SettingsMenuControl>().selectedPanel = 0;
        }
        // This check also runs when settings were not open. strideType 7, which is also the
        // default when unset, leads to the resistance range question; any other sensor type sends
        // focus to the main menu.
        if (PlayerPrefs.GetInt("strideType", 7) == 7) {
            showToggleAskForResistanceRange();
        }
        else {
            StartCoroutine(selectSelectable(mainMenuSelectedButton));
        }
    }

    public void showClientLogInPanel() {
        if (!isShowingClientLogInPanel) {
            isShowingClientLogInPanel = true;
            ToggleClientLogInPanel();
            StartCoroutine(selectSelectable(clientLoginDefaultButton));
        }
    }

    /// <summary>
    /// Hiding moves no focus; the same holds for the client create panel.
    /// </summary>
    public void hideClientLogInPanel() {
        if (isShowingClientLogInPanel) {
            isShowingClientLogInPanel = false;
            ToggleClientLogInPanel();
        }
    }

    public void ToggleClientLogInPanel() {
        TogglePanel(clientLogInPanel.GetComponent<Animator>());
    }

    public void showClientCreatePanel() {
        if (!isShowingClientCreatePanel) {
            isShowingClientCreatePanel = true;
            ToggleClientCreatePanel();
            StartCoroutine(selectSelectable(clientCreateDefaultButton));
        }
    }

    public void hideClientCreatePanel() {
        if (isShowingClientCreatePanel) {
            isShowingClientCreatePanel = false;
            ToggleClientCreatePanel();
        }
    }

    public void ToggleClientCreatePanel() {
        TogglePanel(clientCreatePanel.GetComponent<Animator>());
    }

    public void showProLogInPanel() {
        if (!isShowingProLogInPanel) {
            isShowingProLogInPanel = true;
            ToggleProLogInPanel();
            StartCoroutine(selectSelectable(userLoginDefaultButtonAndroid));
        }
    }

    public void hideProLogInPanel() {
        if (isShowingProLogInPanel) {
            isShowingProLogInPanel = false;
            ToggleProLogInPanel();
            StartCoroutine(selectSelectable(mainMenuSelectedButton));
        }
    }

    /// <summary>
    /// The PlayerManager password field and auto-login toggle are cleared on every flip, both on
    /// opening and on closing.
    /// </summary>
    public void ToggleProLogInPanel() {
        GetComponent<PlayerManager>().passLogInIF.text = string.Empty;
        GetComponent<PlayerManager>().autoLoginT.isOn = false;
        TogglePanel(proLogInPanel.GetComponent<Animator>());
    }

    /// <summary>
    /// Has no guard. ToggleQuitterPanel keeps isShowingQuitterPanel in step with each flip, and
    /// backToMenu uses that flag to close the panel when cancel is pressed again.
    /// </summary>
    public void showQuitterPanel() {
            ToggleQuitterPanel();
            StartCoroutine(selectSelectable(quitterDefaultButton));
    }

    public void hideQuitterPanel() {
            ToggleQuitterPanel();
            StartCoroutine(selectSelectable(mainMenuSelectedButton));
    }

    public void ToggleQuitterPanel() {
        isShowingQuitterPanel = !isShowingQuitterPanel;
        TogglePanel(quitterPanel.GetComponent<Animator>());
    }
    
    /// <summary>
    /// These steps run on opening and on closing alike. An active speed indicator is hidden and the
    /// SensorManager disconnected, any Photon connection is dropped, and the FTP label is refreshed
    /// before the animator flips.
    /// </summary>
    public void ToggleSettingsPanel() {
        if (SpeedIndicatorIsOn) {
            ToggleSensorIndicatorPanel();
            GameObject.Find("SensorManager").GetComponent<SensorManager>().deconnexion();
        }
        if (PhotonNetwork.connected)
            PhotonNetwork.Disconnect();
        settingsPanel.GetComponent<SettingsScript>().majLabelFTP();
        TogglePanel(settingsPanel.GetComponent<Animator>());

    }

    /// <summary>
    /// Has no guard: each call flips the panel, so it pairs with hideJasonPanel, which moves no
    /// focus.
    /// </summary>
    public void showJasonPanel() {
            ToggleBuyJasonPanel();
            StartCoroutine(selectSelectable(jasonBuyDefaultButton));
            isShowingJasonPanel = true;
    }

    public void hideJasonPanel() {
            ToggleBuyJasonPanel();
            isShowingJasonPanel = false;      
    }
    
    public void ToggleBuyJasonPanel() {
        TogglePanel(buyJasonPanel.GetComponent<Animator>());

    }
    public void showTrainerLevelPanel() {

        if (!isShowingTrainerLevelPanel) {
            ToggleTrainerLevelPanel();
            StartCoroutine(selectSelectable(trainerLevelDefaultButton));
            isShowingTrainerLevelPanel = true;
        }
    }

    public void hideTrainerLevelPanel() {
        if (isShowingTrainerLevelPanel) {
            ToggleTrainerLevelPanel();
            StartCoroutine(selectSelectable(mainMenuSelectedButton));
            isShowingTrainerLevelPanel = false;
        }
    }

    /// <summary>
    /// Both levels are reloaded from PlayerPrefs on every flip. Opening shows the saved values, and
    /// closing throws away slider moves that were not saved.
    /// </summary>
    public void ToggleTrainerLevelPanel() {
        trainerMaxResistanceLevel = PlayerPrefs.GetFloat("defaultMaxResistanceTrainer", 80);
        trainerResistanceLevel = PlayerPrefs.GetFloat("defaultResistanceTrainer", 20);
        majTrainerResistanceSlider();
        majTrainerMaxResistanceSlider();
        TogglePanel(trainerLevelPanel.GetComponent<Animator>());
    }

    /// <summary>
    /// Has no guard: pair each call with hideBluetoothScanningPanel, which leaves focus where it
    /// is.
    /// </summary>
    public void showBluetoothScanningPanel() {
            ToggleBluetoothScanningPanel();
            StartCoroutine(selectSelectable(bluetoothScanningDefaultButton));
            isShowingBluetoothScanningPannel = true;
    }

    public void hideBluetoothScanningPanel() {
            ToggleBluetoothScanningPanel();
            isShowingBluetoothScanningPannel = false;
    }

    public void ToggleBluetoothScanningPanel() {
        TogglePanel(bluetoothScanningPannel.GetComponent<Animator>());
    }

    /// <summary>
    /// Opens the policy panel at once but moves focus to it only after 5 seconds of scaled time.
    /// Nothing happens if the panel is already open.
    /// </summary>
    public IEnumerator showStartPolicy() {
        if (!isShowingPolicyPanel) {
            isShowingPolicyPanel = true;
            TogglePolicyPanel();
            yield return new WaitForSeconds(5f);
            StartCoroutine(selectSelectable(privacyPolicyDefaultButton));
        }
    }

    public void showPolicyPanel() {
            if (!isShowingPolicyPanel) {
                isShowingPolicyPanel = true;
                TogglePolicyPanel();
                StartCoroutine(selectSelectable(privacyPolicyDefaultButton));
            } 
    }

    public void hidePolicyPanel() {
        if (isShowingPolicyPanel) {
            isShowingPolicyPanel = false;
            TogglePolicyPanel();
            // Focus goes to the login panel when it is open underneath, and to the main menu
            // otherwise.
            if (isShowingProLogInPanel)
                StartCoroutine(selectSelectable(userLoginDefaultButtonAndroid));
            else
                StartCoroutine(selectSelectable(mainMenuSelectedButton));
        }
    }
    public void TogglePolicyPanel() {
        TogglePanel(policyPanel.GetComponent<Animator>());
    }

    /// <summary>
    /// Has no guard. The matching hide method returns focus to the player selection button rather
    /// than the main menu.
    /// </summary>
    public void showMultiplayerBuyInvitePanel() {

        ToggleMultiBuyInvitePanel();
        StartCoroutine(selectSelectable(defaultMultiplayerBuyInviteButton));
        isShowingMultiplayerBuyInvitePanel = true;
    }

    public void hideMultiplayerBuyInvitePanel() {
        ToggleMultiBuyInvitePanel();
        StartCoroutine(selectSelectable(playerSelectionSelectedButton));
        isShowingMultiplayerBuyInvitePanel = false;
    }
    
    public void ToggleMultiBuyInvitePanel() {
        TogglePanel(multiBuyInvitePanel.GetComponent<Animator>());

    }
    public void showSensorTypeScanPanel() {
        ToggleSensorTypeScanPanel();
        StartCoroutine(selectSelectable(sensorTypeScanDefaultButton));
        isShowingSensorTypeScanPanel = true;
    }

    public void hideSensorTypeScanPanel() {
        ToggleSensorTypeScanPanel();
        // Focus returns to the settings' sensor selectable, since this panel belongs to the
        // settings flow.
        StartCoroutine(selectSelectable(settingsPanel.GetComponent<SettingsMenuControl>().sensorDefaultSelectable));
        isShowingSensorTypeScanPanel = false;
    }

    public void ToggleSensorTypeScanPanel() {
        TogglePanel(sensorTypeSelectScanPanel.GetComponent<Animator>());
        // The grey comment object is turned off on every flip and never turned back on here.
        windowsGreySensorTypeSelectComment.SetActive(false);
    }

    public void setSensorCheckButtonOk() {
        sensorCheckNextButton.GetComponent<Button>().image.color = bleu;
    }

    public void setSensorCheckButtonKo() {
        sensorCheckNextButton.GetComponent<Button>().image.color = grisBouton;
    }

    /// <summary>
    /// Refreshes the sensor check texts and confirms with a 1-second message.
    /// </summary>
    public void clickMAJSensorButton() {
        majSensorCheckInfo();
        afficheInfo("Info updated", 1f);
    }

    public void majSensorCheckInfo() {
        // Status codes: SENSOR_CHECKED, 0, 1 and 3 each get a label. Any other value leaves the
        // status text as it was.
        switch (Preferences.Instance.multiplayerSensorStatus) {
            case Preferences.SENSOR_CHECKED:
                sensorCheckStatus.text = "Connected";
                break;
            case 0:
                sensorCheckStatus.text = "Not Checked";
                break;
            case 1:
                sensorCheckStatus.text = "Not Found";
                break;
            case 3:
                sensorCheckStatus.text = "Scanning";
                break;
        }

        // The sensor type code defaults to 7 when unset. Codes 0, 5 and 8 show a stored integer id
        // (default 0), the rest show a stored address (default "Unknown"), and any code not listed
        // leaves both texts unchanged.
        switch (PlayerPrefs.GetInt("strideType", 7)) {
            case 0:
                sensorCheckType.text = "ANT+ Footpod";
                sensorCheckId.text = PlayerPrefs.GetInt("strideId", 0).ToString();
                break;
            case 1:
                sensorCheckId.text = PlayerPrefs.GetString("xiaomiMI1Adress", "Unknown");
                sensorCheckType.text = "Xiaomi MI 1 Band";
                break;
            case 2:
                sensorCheckId.text = PlayerPrefs.GetString("xiaomiMI2Adress", "Unknown");
                sensorCheckType.text = "Xiaomi MI 2 Band";
                break;
            case 3:
                sensorCheckId.text = PlayerPrefs.GetString("garminAdress", "Unknown");
                sensorCheckType.text = "Garmin Watch";
                break;
            case 4:
                sensorCheckId.text = PlayerPrefs.GetString("btleFootpodAdress", "Unknown");
                sensorCheckType.text = "BLE Speed Sensor";
                break;
            case 5:
                // Codes 5 and 8 append the client id to the key when the windows client is logged
                // in, so each client keeps its own id. Client 42 reads "ANTPowerId42"; when no
                // client is logged in, the key has no suffix.
                sensorCheckId.text = PlayerPrefs.GetInt("ANTPowerId" + (Preferences.Instance.windowsClientLoggedIn ? Preferences.Instance.tordalorClientId.ToString() : ""), 0).ToString();
                sensorCheckType.text = "ANT+ Power";
                break;
            case 6:
                sensorCheckId.text = PlayerPrefs.GetString("btlePowerAdress", "Unknown");
                sensorCheckType.text = "BLE Power";
                break;
            case 7:
                sensorCheckId.text = PlayerPrefs.GetString("btleGeneralAdress", "Unknown");
                sensorCheckType.text = "All Bluetooth devices";
                break;
            case 8:
                sensorCheckId.text = PlayerPrefs.GetInt("ANTFECId" + (Preferences.Instance.windowsClientLoggedIn ? Preferences.Instance.tordalorClientId.ToString() : ""), 0).ToString();
                sensorCheckType.text = "ANT+ FEC Trainer";
                break;
        }
    }

    /// <summary>
    /// SpeedIndicatorIsOn flips together with the panel, so the settings and solo play paths know
    /// whether to hide it.
    /// </summary>
    public void ToggleSensorIndicatorPanel() {
        SpeedIndicatorIsOn = !SpeedIndicatorIsOn;
        TogglePanel(sensorIndicatorPanel.GetComponent<Animator>());
    }

    public void showSensorCheckPanel() {
        // Gated on isShowingSensorPanel, which ToggleSensorCheckPanel flips.
        // isShowingSensorCheckPanel is kept equal to it by this method and the hide method.
        if (!isShowingSensorPanel) {
            ToggleSensorCheckPanel();
            StartCoroutine(selectSelectable(sensorCheckDefaultButton));
            isShowingSensorCheckPanel = true;
        }
    }

    public void hideSensorCheckPanel() {
        if (isShowingSensorPanel) {
            ToggleSensorCheckPanel();
            StartCoroutine(selectSelectable(mainMenuSelectedButton));
            isShowingSensorCheckPanel = false;
        }
    }

    public void ToggleSensorCheckPanel() {
        isShowingSensorPanel = !isShowingSensorPanel;
        // The texts are refreshed on each flip before the animator changes, so the panel opens
        // with current values.
        majSensorCheckInfo();
        TogglePanel(sensorCheckPanel.GetComponent<Animator>());
    }

    public void showTrainingSelectorPanel() {
        if (!isShowingTrainingsPanel) {
            // The automatic training choice is made before the panel opens, so the panel shows it
            // on arrival.
            trainingSelectorPanel.GetComponent<TrainingSelectorMenuControl>().selectAutomaticTraning();
            ToggleTrainingSelectorPanel();
            isShowingTrainingSelectorPanel = true;
            StartCoroutine(selectSelectable(trainingSelectorDefaultButton));
        }
    }
    public void hideTrainingSelectorPanel() {
        // Before closing, toggles the training sub-panel that matches levelDistance. "21097" maps
        // to the 20000 panel and "42195" to the 40000 panel, and any other value toggles none.
        if (isShowingTrainingsPanel) {
            //pour l'autosélection
            switch (Preferences.Instance.levelDistance) {
                case "100":
                        trainingSelectorPanel.GetComponent<TrainingSelectorMenuControl>().ToggleTrainings100Panel();
                        break;
                case "400":
                        trainingSelectorPanel.GetComponent<TrainingSelectorMenuControl>().ToggleTrainings400Panel();
                        break;
                case "1000":
                        trainingSelectorPanel.GetComponent<TrainingSelectorMenuControl>().ToggleTrainings1000Panel();
                        break;
                case "2000":
                        trainingSelectorPanel.GetComponent<TrainingSelectorMenuControl>().ToggleTrainings2000Panel();
                        break;
                case "5000":
                        trainingSelectorPanel.GetComponent<TrainingSelectorMenuControl>().ToggleTrainings5000Panel();
                        break;
                case "10000":
                        trainingSelectorPanel.GetComponent<TrainingSelectorMenuControl>().ToggleTrainings10000Panel();
                        break;
                case "21097":
                        trainingSelectorPanel.GetComponent<TrainingSelectorMenuControl>().ToggleTrainings20000Panel();
                        break;
                case "42195":
                        trainingSelectorPanel.GetComponent<TrainingSelectorMenuControl>().ToggleTrainings40000Panel();
                        break;
                default: break;
            }

            ToggleTrainingSelectorPanel();
            isShowingTrainingSelectorPanel = false;
            // In a multiplayer game focus goes to the lobby button; otherwise it goes to the main
            // menu.
            if (RetainedUserPicksScript.Instance.multiplayerGame)
                StartCoroutine(selectSelectable(lobbyRoomDefaultButton));
            else {
                StartCoroutine(selectSelectable(mainMenuSelectedButton));
            }
        }

    }
    public void ToggleTrainingSelectorPanel() {
        // isShowingTrainingsPanel is the flag that gates show and hide.
        // isShowingTrainingSelectorPanel only follows it.
        isShowingTrainingsPanel = !isShowingTrainingsPanel;
        TogglePanel(trainingSelectorPanel.GetComponent<Animator>());
    }

    /// <summary>
    /// Has no guard: pair each call with hideLocationPermissionPanel.
    /// </summary>
    public void showLocationPermissionPanel() {
        ToggleLocationPermissionPanel();
        StartCoroutine(selectSelectable(needLocationPermissionDefaultButton));
        isShowingLocationPermissionPanel = true;
    }

    public void hideLocationPermissionPanel() {
        ToggleLocationPermissionPanel();
        // When settings are open, focus goes back to their sensor selectable rather than the main
        // menu.
        if (isShowingToggleSetiingsPanel)
            StartCoroutine(selectSelectable(settingsPanel.GetComponent<SettingsMenuControl>().sensorDefaultSelectable));
        else
            StartCoroutine(selectSelectable(mainMenuSelectedButton));
        isShowingLocationPermissionPanel = false;
    }

    public void ToggleLocationPermissionPanel() {
        TogglePanel(locationPermissionPanel.GetComponent<Animator>());
    }
    /// <summary>
    /// Storing 1 opens the policy gates in ToggleSelectionPanel and showShoppingsPanel, and stops
    /// Start from showing the policy again.
    /// </summary>
    public void AcceptPolicy() {
        PlayerPrefs.SetInt("ArcadeRunningPolicy", 1);
        hidePolicyPanel();
    }
    /// <summary>
    /// Storing 0 keeps those gates closed, and Start shows the policy again next time.
    /// </summary>
    public void DeclinePolicy() {
        PlayerPrefs.SetInt("ArcadeRunningPolicy", 0);
        hidePolicyPanel();
    }
    public void ToggleShoppingPanel() {
        // Prices are refreshed on each flip, on closing as well as opening.
        majGoogleMultiplayerTexts();
        TogglePanel(shoppingPanel.GetComponent<Animator>());
    }
    public void showGarminWatchPanel() {
        if (!isShowingGarminWatchPanel) {
            ToggleGarminWatchPanel();
            StartCoroutine(selectSelectable(garminWatchDefaultButton));
            isShowingGarminWatchPanel = true;
        }
    }
    public void hideGarminWatchPanel() {
        if (isShowingGarminWatchPanel) {
            ToggleGarminWatchPanel();
            StartCoroutine(selectSelectable(mainMenuSelectedButton));
            isShowingGarminWatchPanel = false;
        }
    }
    public void ToggleGarminWatchPanel() {
        TogglePanel(garminWatchPanel.GetComponent<Animator>());
    }
    public void showStrideTypePanel() {
        if (!isShowingStrideTypePanel) {
            ToggleStrideTypePanel();
            StartCoroutine(selectSelectable(strideTypePanelDefaultButton));
            isShowingStrideTypePanel = true;
        }
    }
    public void hideStrideTypePanel() {
        if (isShowingStrideTypePanel) {
            ToggleStrideTypePanel();
            StartCoroutine(selectSelectable(mainMenuSelectedButton));
            isShowingStrideTypePanel = false;
        }
    }

    public void showToggleGoogleImpossiblePanel() {
        if (!isShowingGoogleImpossiblePanel) {
            isShowingGoogleImpossiblePanel = true;
            ToggleGoogleImpossiblePanel();
            StartCoroutine(selectSelectable(googleImpossibleDefaultButton));
        }
    }

    public void hideToggleGoogleImpossiblePanel() {
        if (isShowingGoogleImpossiblePanel) {
            isShowingGoogleImpossiblePanel = false;
            ToggleGoogleImpossiblePanel();
            StartCoroutine(selectSelectable(googleImpossibleDefaultButton));
        }
    }

    public void ToggleGoogleImpossiblePanel() {
        TogglePanel(googleImpossiblePanel.GetComponent<Animator>());
    }

    public void ToggleStrideTypePanel() {
        TogglePanel(strideTypePanel.GetComponent<Animator>());
    }
    public void showMultiplayerRoomsPanel() {
        if (!isShowingRoomsPanel) {
            ToggleMultiplayerRoomsPanel();
            StartCoroutine(selectSelectable(multiplayerRoomsDefaultButton));
            isShowingMultiplayerRoomsPanel = true;
        }
    }
    public void hideMultiplayerRoomsPanel() {
        if (isShowingRoomsPanel) {
            ToggleMultiplayerRoomsPanel();
            StartCoroutine(selectSelectable(mainMenuSelectedButton));
            isShowingMultiplayerRoomsPanel = false;
        }
    }
    public void showShoppingsPanel() {
        // The shop opens only after the policy is accepted. Otherwise the policy panel opens with
        // a message.
        if (PlayerPrefs.GetInt("ArcadeRunningPolicy", 0) == 1) {
            if (!isShowingShoppingsPanel) {
                ToggleShoppingPanel();
                isShowingShoppingsPanel = true;
                StartCoroutine(selectSelectable(shoppingSelectedButton));
            } 
        } else {
            afficheInfo("You need to accept our Policy before playing.");
            showPolicyPanel();
        }
    }
    public void hideShoppingsPanel() {
        if (isShowingShoppingsPanel) {
            ToggleShoppingPanel();
            isShowingShoppingsPanel = false;
            StartCoroutine(selectSelectable(mainMenuSelectedButton));
        }
    }
    public void ToggleMultiplayerRoomsPanel() {
        isShowingRoomsPanel = !isShowingRoomsPanel;
        TogglePanel(multiplayerRoomsPanel.GetComponent<Animator>());
        // Each flip clears wantToPlayMultiplayer. For that reason createNewMultiplayerRoom sets it
        // only after closing this panel.
        GetComponent<NavigationMenuPrincipal>().wantToPlayMultiplayer = false;
    }
    public void majGoogleMultiplayerTexts() {
        // Each text reads the AN_Billing inventory. A price is the product's Price and
        // PriceCurrencyCode joined by a space, and an owned item shows "Item already owned"
        // instead.
        if (AN_Billing.Inventory.IsProdcutPurchased("bull_jason"))
            googleJasonText.text = "Item already owned";
        else
            googleJasonText.text = AN_Billing.Inventory.GetProductById("bull_jason").Price + " " + AN_Billing.Inventory.GetProductById("bull_jason").PriceCurrencyCode;
        if (AN_Billing.Inventory.IsProdcutPurchased("full_version"))
            googleFullVersionText.text = "Item already owned";
        else
            googleFullVersionText.text = "Get all levels and training plans\n" + AN_Billing.Inventory.GetProductById("full_version").Price + " " + AN_Billing.Inventory.GetProductById("full_version").PriceCurrencyCode;
        google50bombspackText.text = "=50 Bombs\n" + AN_Billing.Inventory.GetProductById("bomb_pack_50").Price + " " + AN_Billing.Inventory.GetProductById("bomb_pack_50").PriceCurrencyCode;
        google1YearText.text = AN_Billing.Inventory.GetProductById("multiplayer_year_pass").Price + " " + AN_Billing.Inventory.GetProductById("multiplayer_year_pass").PriceCurrencyCode + " for 1Y";
        google6MonthsText.text = AN_Billing.Inventory.GetProductById("multiplayer_6months_pass").Price + " " + AN_Billing.Inventory.GetProductById("multiplayer_6months_pass").PriceCurrencyCode + " for 6M";

        // An active monthly subscription takes precedence; the pass validity is only checked
        // without it.
        if (AN_Billing.Inventory.IsProdcutPurchased("multiplayer_month_abo"))
            googleMultiTimeLeftText.text = "Subscription is active";
        else {
            System.DateTime d = System.DateTime.Now;
            // validiteMultiplayer is compared in milliseconds: DateTime ticks are 100 ns, so Ticks
            // / 10000 gives milliseconds. Remaining days are truncated, so 129,600,000 ms left
            // divided by 86,400,000 shows "1 days left".
            if (d.Ticks / 10000L < Preferences.Instance.validiteMultiplayer) {
                long j = (Preferences.Instance.validiteMultiplayer - System.DateTime.Now.Ticks / 10000L) / 86400000;
                googleMultiTimeLeftText.text = "You have " + j + " days left";
            }
            else {
                googleMultiTimeLeftText.text = "Subscribe or buy multiplayer pass";
            }
        }

        googleMultiButtonText.text = "Race online !\n";
        if (AN_Billing.Inventory.IsProdcutPurchased("multiplayer_month_abo"))
            googleMultiplayerSubscriptionText.text = "Your subscription is active";
        else
            googleMultiplayerSubscriptionText.text = "15 days free\nThen " + AN_Billing.Inventory.GetProductById("multiplayer_month_abo").Price + " " + AN_Billing.Inventory.GetProductById("multiplayer_month_abo").PriceCurrencyCode + "/M";
    }
    /// <summary>
    /// Has no guard: each call flips the panel and refreshes the prices.
    /// </summary>
    public void showMultiplayerBuyPanel() {
            ToggleMultiplayerBuyPanel();
            StartCoroutine(selectSelectable(multiplayerBuyDefaultButton));
            isShowingMultiplayerBuyPanel = true; 
    }
    public void hideMultiplayerBuyPanel() {
            ToggleMultiplayerBuyPanel();
            isShowingMultiplayerBuyPanel = false;
        // Focus goes back to the shop only when the shop is open; otherwise it is left where it
        // is.
        if (isShowingShoppingsPanel)
            StartCoroutine(selectSelectable(shoppingSelectedButton));
    }

    public void ToggleMultiplayerBuyPanel() {
        majGoogleMultiplayerTexts();
        TogglePanel(buyMultiplayerPanel.GetComponent<Animator>());
    }

    public void ToggleInvalidMACPanel() {
        TogglePanel(invalidMACPanel.GetComponent<Animator>());
    }

    /// <summary>
    /// The same opening sequence as PROCheckPreSettings, without the password check.
    /// </summary>
    public void goToSettings() {
        hideStrideTypePanel();
        showToggleSettingsPanel();
        settingsPanel.GetComponent<SettingsScript>().Restaurer();
        settingsPanel.GetComponent<SettingsMenuControl>().showSensorPanel();
    }

    /// <summary>
    /// Sets ArcadeRunningSettings to 1, the second gate in ToggleSelectionPanel, so the selection
    /// panel opens instead of the stride type panel again.
    /// </summary>
    public void continueWithANT() {
        hideStrideTypePanel();
        PlayerPrefs.SetInt("ArcadeRunningSettings", 1);
        showSelectionPanel();
    }

    public void showMultiplayerLobbyRoomPanel() {
        // Gated on isShowingWaitingRoomPanel, which ToggleMultiplayerLobbyRoomPanel flips;
        // isShowingMultiplayerLobbyRoomPanel follows it.
        if (!isShowingWaitingRoomPanel) {
            ToggleMultiplayerLobbyRoomPanel();
            StartCoroutine(selectSelectable(lobbyRoomDefaultButton));
            isShowingMultiplayerLobbyRoomPanel = true;
        }
    }
    public void hideMultiplayerLobbyRoomPanel() {
        if (isShowingWaitingRoomPanel) {
            ToggleMultiplayerLobbyRoomPanel();
            StartCoroutine(selectSelectable(mainMenuSelectedButton));
            isShowingMultiplayerLobbyRoomPanel = false;
        }
    }
    public void ToggleMultiplayerLobbyRoomPanel() {
        isShowingWaitingRoomPanel = !isShowingWaitingRoomPanel;
        TogglePanel(multiplayerLobbyRoomPanel.GetComponent<Animator>());
    }
    /// <summary>
    /// Sets the multiplayer intent after the rooms panel closes, because closing that panel clears
    /// the intent. The selection panel is toggled directly here, past the gates of
    /// ToggleSelectionPanel, and isShowingSelectionPanel follows it.
    /// </summary>
    public void createNewMultiplayerRoom() {
        if (RetainedUserPicksScript.Instance.multiplayerGame)
            Debug.Log("multiplayer retained");
        else
            Debug.Log("multiplayer not retained");
        hideMultiplayerRoomsPanel();
        GetComponent<NavigationMenuPrincipal>().wantToPlayMultiplayer = true;
        isShowingSelectionPanel = !isShowingSelectionPanel;
        TogglePanel(selectionPanel.GetComponent<Animator>());
        // Unlike ToggleSelectionPanel, select100 is not called here, so the distance already
        // chosen is kept.
        if (GetComponent<NavigationMenuPrincipal>() != null) {
            GetComponent<NavigationMenuPrincipal>().selectTrack();
            GetComponent<NavigationMenuPrincipal>().majCadenasJoueurs();
            GetComponent<NavigationMenuPrincipal>().majCadenasNiveau();
            GetComponent<NavigationMenuPrincipal>().majDistancesNiveau();
            GetComponent<NavigationMenuPrincipal>().majTxtNiveau();
        }

    }

    public void ToggleConnectingorOffline() {
        TogglePanel(connectingOrOfflinePanel.GetComponent<Animator>());
    }

    public void ToggleBestTime() {
        TogglePanel(bestTimePanel.GetComponent<Animator>());
    }
    public void clickYesGarmin() {
        hideGarminWatchPanel();
        PlayerPrefs.SetInt("nbGarminWarning", 2);
    }
    /// <summary>
    /// On Android TV a message replaces opening the store page.
    /// </summary>
    public void GarminClickNo() {
        hideGarminWatchPanel();
        if (GetComponent<NavigationMenuPrincipal>().estSurAndroidTV()) {
            afficheInfo("You need to install Garmin connect to use your Garmin watch!");
        }
        else {
            Application.OpenURL("https://apps.garmin.com/us-US/apps/5dac2183-eedc-4a42-9814-01f59bca31a2");
        }
    }
    public void FacebookClick() {
            Application.OpenURL("https://www.facebook.com/gamestrapui/");
    }
    public void TwitterClick() {
            Application.OpenURL("https://twitter.com/EmeralDigEnt");
    }
    public void YoutubeClick() {
            Application.OpenURL("https://www.youtube.com/channel/UC8b_9eMveC6W0hl5RJkCvyQ");
    }
    public void WebsiteClick() {
            Application.OpenURL("http://gamestrapui.emerald-digital.com");
    }

    public void showRatePanel() {
        // Guarded by isShowingRatePanel, so the rate prompt callers can ask repeatedly without
        // flipping it closed.
        if (!isShowingRatePanel) {
            ToggleRatePanel();
            isShowingRatePanel = true;
            StartCoroutine(selectSelectable(rateDefaultButton));
        }
    }
    public void hideRatePanel() {
        if (isShowingRatePanel) {
            ToggleRatePanel();
            isShowingRatePanel = false;
            StartCoroutine(selectSelectable(mainMenuSelectedButton));
        }
    }
    public void ToggleRatePanel() {
        TogglePanel(ratePanel.GetComponent<Animator>());
    }
    
    public void ToggleAboutPanel() {
		TogglePanel(aboutPanel.GetComponent<Animator>());
	} 

	public void ToggleConnectionPanel() {
            TogglePanel(connectionPanel.GetComponent<Animator>());
	} 

	public void ToggleInfoPanel() {
		TogglePanel(infoPanel.GetComponent<Animator>());
	} 

	public void TogglePlaySoloPanel() {
        // The multiplayer flag is cleared first so the selection panel treats the game as solo,
        // which shows the training-mode notice outside the PRO version.
        RetainedUserPicksScript.Instance.multiplayerGame = false;
        // The speed indicator and any Photon connection are shut down, as in ToggleSettingsPanel.
        if (SpeedIndicatorIsOn) {
            ToggleSensorIndicatorPanel();
            GameObject.Find("SensorManager").GetComponent<SensorManager>().deconnexion();
        }
        if (PhotonNetwork.connected)
            PhotonNetwork.Disconnect();
        showSelectionPanel();
    }

    public void showSelectionPanel() {
        if (!isShowingSelectionPanel) {
            // Focus selection starts before ToggleSelectionPanel's gates run, so focus moves to
            // the player selection button even when a gate shows a message instead.
            StartCoroutine(selectSelectable(playerSelectionSelectedButton));
            ToggleSelectionPanel();
        }
    }

    public void hideSelectionPanel() {
        if (isShowingSelectionPanel) {
            // Flips the animator directly, bypassing the gates in ToggleSelectionPanel, so the
            // panel can always be closed.
            TogglePanel(selectionPanel.GetComponent<Animator>());
            StartCoroutine(selectSelectable(mainMenuSelectedButton));
            isShowingSelectionPanel = false;
        }
    }

    public void ToggleSelectionPanel() {
        // First gate: the policy must be accepted (stored 1).
        if (PlayerPrefs.GetInt("ArcadeRunningPolicy", 0) == 1) {
            // Second gate: ArcadeRunningSettings must be 1, as set by continueWithANT. While it is
            // 0, the stride type panel opens instead.
            if (PlayerPrefs.GetInt("ArcadeRunningSettings", 0) == 1) {
                // Sensor types 0, 5 and 8, the ANT+ ones in majSensorCheckInfo, also need both the
                // radio service and plugin flags at 1. Each missing flag gets its own message and
                // the panel stays shut.
                if (PlayerPrefs.GetInt("strideType", 7) == 0 || PlayerPrefs.GetInt("strideType", 7) == 5 || PlayerPrefs.GetInt("strideType", 7) == 8) {
                    if (PlayerPrefs.GetInt("ArcadeANTRadioInstalled", 0) == 1) {
                        if (PlayerPrefs.GetInt("ArcadeANTPluginInstalled", 0) == 1) {
                            // The flag flips both ways, so this method also closes the panel and
                            // sends focus back to the main menu.
                            isShowingSelectionPanel = !isShowingSelectionPanel;
                            if (isShowingSelectionPanel) {
                                StartCoroutine(selectSelectable(playerSelectionSelectedButton));
                                if (!Preferences.Instance.proVersion && !RetainedUserPicksScript.Instance.multiplayerGame) // si on n'est pas en pro ou en multijoueurs on skippe pas le dialogue
                                    afficheInfo("Info : your score will not be stored online in training mode.", 1.6f);
                            }
                            else {
                                StartCoroutine(selectSelectable(mainMenuSelectedButton));
                            }
                            TogglePanel(selectionPanel.GetComponent<Animator>());
                            // On each flip the track is selected, the distance reset through
                            // select100, and the lock and level texts refreshed.
                            if (GetComponent<NavigationMenuPrincipal>() != null) {
                                GetComponent<NavigationMenuPrincipal>().selectTrack();
                                GetComponent<NavigationMenuPrincipal>().select100();
                                GetComponent<NavigationMenuPrincipal>().majCadenasJoueurs();
                                GetComponent<NavigationMenuPrincipal>().majCadenasNiveau();
                                GetComponent<NavigationMenuPrincipal>().majDistancesNiveau();
                                GetComponent<NavigationMenuPrincipal>().majTxtNiveau();
                            }
                        }
                        else {
                            GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("You absolutely need to install: ANT+ Plugin Service if you want to use Arcade Running with any ANT+ Footpod!");
                        }
                    }
                    else {
                        GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("You absolutely need to install: ANT RADIO Service if you want to use Arcade Running with any ANT+ Footpod!");
                    }
                }
                else {
                    // Other sensor types skip the service checks but follow the same open or close
                    // steps.
                    isShowingSelectionPanel = !isShowingSelectionPanel;
                    TogglePanel(selectionPanel.GetComponent<Animator>());
                    if (isShowingSelectionPanel) {
                        StartCoroutine(selectSelectable(playerSelectionSelectedButton));
                        if(!Preferences.Instance.proVersion && !RetainedUserPicksScript.Instance.multiplayerGame) // si on n'est pas en pro ou en multijoueurs on skippe pas le dialogue
                            afficheInfo("Info : your score will not be stored online in training mode.", 1.6f);
                    } else {
                        StartCoroutine(selectSelectable(mainMenuSelectedButton));
                    }
                    if (GetComponent<NavigationMenuPrincipal>()!= null) {
                        GetComponent<NavigationMenuPrincipal>().selectTrack();
                        GetComponent<NavigationMenuPrincipal>().select100();
                        GetComponent<NavigationMenuPrincipal>().majCadenasJoueurs();
                        GetComponent<NavigationMenuPrincipal>().majCadenasNiveau();
                        GetComponent<NavigationMenuPrincipal>().majDistancesNiveau();
                        GetComponent<NavigationMenuPrincipal>().majTxtNiveau();
                    }
                }
            }
            else {
                showStrideTypePanel();
            }
        } 
        else {
            // Without an accepted policy, the policy panel opens together with the message.
            showPolicyPanel();
            afficheInfo("You need to accept our Policy before playing.");
        }
    }
    
    /// <summary>
    /// Only sets the flag to true; no method here hides this panel.
    /// </summary>
    public void showLoadingGamePanel() {
        if (!isShowingLoadingGamePanel) {
            isShowingLoadingGamePanel = true;
            ToggleLoadingGamePanel();
        }
    }

    public void ToggleLoadingGamePanel() {
        TogglePanel(loadingGamePanel.GetComponent<Animator>());
    }

    public void ToggleProfilePanel() {
        TogglePanel(profilePanel.GetComponent<Animator>());
    }

    public void ToggleOnlineLevelsPanel() {
        TogglePanel(onlineLevelsPanel.GetComponent<Animator>());
    }

	public void ToggleOfflineLevelsPanel() {
		TogglePanel(offlineLevelsPanel.GetComponent<Animator>());
	}

    public void ToggleEraseRecordsPanel() {
        TogglePanel(eraseRecordsPanel.GetComponent<Animator>());
    }

    public void ToggleScanDevicePanel() {
        TogglePanel(scanDevicePanel.GetComponent<Animator>());
    }

    public void showGoogleLoadingPanel() {
        if (!googleLoadingOn) {
            ToggleGoogleLoadingPanel();
            googleLoadingOn = true;
        }
    }

    public void hideGoogleLoadingPanel() {
        if (googleLoadingOn) {
            ToggleGoogleLoadingPanel();
            googleLoadingOn = false;
            // When the policy panel opened during loading, focus moves to it once loading is
            // hidden.
            if (isShowingPolicyPanel) {
                StartCoroutine(selectSelectable(privacyPolicyDefaultButton));
            }
        }
    }

    public void ToggleGoogleLoadingPanel() {
        TogglePanel(googleLoadingPanel.GetComponent<Animator>());
    }

    public void TogglePanel(Animator panelAnimator) {
        // Reads the current Visible bool and writes its opposite, so each call inverts the panel.
        // Visibility stays correct only while every show is paired with exactly one hide.
        panelAnimator.SetBool(visibleVariable, !panelAnimator.GetBool(visibleVariable));
    }

    public bool backToMenu() {
        // Hides each tracked panel that is open, in a fixed order. It returns true when at least
        // one was open, which tells cancelPressed not to show the quit panel.
        bool ret = false;
        // Closing settings may open the resistance range question; only a question that was
        // already open when escape was pressed is closed below.
        bool askForResistanceRangeOuvert = isShowingAskForResistanceRange;
        if (isShowingUserPanel) {
            hidePlayerSelectorPanel();
            ret = true;
        }
        if (isShowingSensorPanel) {
            hideSensorCheckPanel();
            ret = true;
        }
        if (isShowingRoomsPanel) {
            hideMultiplayerRoomsPanel();
            ret = true;
        }
        if (isShowingSelectionPanel) {
            hideSelectionPanel();
            ret = true;
        }
        // Already cleared by hidePlayerSelectorPanel above when isShowingUserPanel was set, so the
        // same panel is not flipped twice.
        if (isShowingPlayerSelectorPanel) {
            hidePlayerSelectorPanel();
            ret = true;
        }
        if (isShowingBacgroundScanningPanel) {
            hideBackgroundScanningPanel();
            ret = true;
        }
        if (isShowingToggleSetiingsPanel) {
            hideToggleSettingsPanel();
            ret = true;
        }
        if (isShowingJasonPanel) {
            hideJasonPanel();
            ret = true;
        }
        if (isShowingBluetoothScanningPannel) {
            hideBluetoothScanningPanel();
            ret = true;
        }
        if (isShowingMultiplayerBuyInvitePanel) {
            hideMultiplayerBuyInvitePanel();
            ret = true;
        }
        if (isShowingSensorTypeScanPanel) {
            hideSensorTypeScanPanel();
            ret = true;
        }
        // hideSensorCheckPanel above clears this flag too, so this branch runs only if it was set
        // without the gating flag.
        if (isShowingSensorCheckPanel) {
            hideSensorCheckPanel();
            ret = true;
        }
        if (isShowingTrainingSelectorPanel) {
            hideTrainingSelectorPanel();
            ret = true;
        }
        // hideTrainingSelectorPanel above clears this flag through the Toggle when the other flag
        // was set. The same pairing applies to the rooms and lobby checks below.
        if (isShowingTrainingsPanel) {
            hideTrainingSelectorPanel();
            ret = true;
        }
        if (isShowingWaitingRoomPanel) {
            hideMultiplayerLobbyRoomPanel();
            ret = true;
        }
        if (isShowingLocationPermissionPanel) {
            hideLocationPermissionPanel();
            ret = true;
        }
        if (isShowingMultiplayerRoomsPanel) {
            hideMultiplayerRoomsPanel();
            ret = true;
        }
        if (isShowingShoppingsPanel) {
            hideShoppingsPanel();
            ret = true;
        }
        if (isShowingMultiplayerBuyPanel) {
            hideMultiplayerBuyPanel();
            ret = true;
        }
        if (isShowingMultiplayerLobbyRoomPanel) {
            hideMultiplayerLobbyRoomPanel();
            ret = true;
        }
        // hideSelectionPanel above has already cleared the flag, so this second check normally
        // does nothing.
        if (isShowingSelectionPanel) {
            hideSelectionPanel();
            ret = true;
        }
        if (isShowingRatePanel) {
            hideRatePanel();
            ret = true;
        }
        if (isShowingPolicyPanel) {
            hidePolicyPanel();
            ret = true;
        }
        // An open quit panel closes on cancel and counts as handled, so cancelPressed does not
        // reopen it.
        if (isShowingQuitterPanel) {
            hideQuitterPanel();
            ret = true;
        }
        if (isShowingStrideTypePanel) {
            hideStrideTypePanel();
            ret = true;
        }
        if (googleLoadingOn) {
            hideGoogleLoadingPanel();
            ret = true;
        }
        if (isShowingGarminWatchPanel) {
            hideGarminWatchPanel();
            ret = true;
        }
        // ret still becomes true, so cancel does not show the quit panel over the trainer level
        // panel.
        if (isShowingTrainerLevelPanel) {
            //on ne ferme pas le panel du niveau de l'entrainement si on appuie sur escape
            ret = true;
        }
        if (isShowingClientLogInPanel) {
            hideClientLogInPanel();
            ret = true;
        }
        if (isShowingClientCreatePanel) {
            hideClientCreatePanel();
            ret = true;
        }
        if (isShowingDownloadPanel) {
            hideDownloadPanel();
            ret = true;
        }
        if (isShowingShareMailPanel) {
            hideShareMailPanel();
            ret = true;
        }
        if (isShowingProLogInPanel) {
            hideProLogInPanel();
            ret = true;
        }
        if (isShowingGoogleImpossiblePanel) {
            hideToggleGoogleImpossiblePanel();
            ret = true;
        }
        if (askForResistanceRangeOuvert) {
            hideToggleAskForResistanceRange();
            ret = true;
        }
        if (isShowingInvalidMacAddressPanel) {
            hideInvalidMacAddressPanel();
            ret = true;
        }
        if (isShowingPROBuyPanel) {
            hidePROBuyPanel();
            ret = true;
        }
        if (isShowingWithoutSensorAskPanel) {
            hideWithoutSensorAskPanel();
            ret = true;
        }
        if (isShowingPROConfigurationLockPanel) {
            hidePROConfigurationLockPanel();
            ret = true;
        }
        if (isShowingPROSettingsPassPanel) {
            hidePROSettingsPassPanel();
            ret = true;
        }
        if (isShowingPROLogoutPassPanel) {
            hidePROLogoutPassPanel();
            ret = true;
        }
        // Main menu focus is requested even when nothing was open, in addition to any focus a hide
        // method requested above.
        StartCoroutine(selectSelectable(mainMenuSelectedButton));
        return ret;
    }

}
