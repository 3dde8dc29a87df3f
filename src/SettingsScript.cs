/*
 * Backs a settings panel. Restaurer loads sensor IDs, addresses, toggles, FTP and player choices
 * from PlayerPrefs into fields and UI controls, and SauvegarderSansPanel reads them back, checks
 * the ID for the selected sensor type and writes everything to PlayerPrefs. The strideTypeDropDown
 * index decides which stored ID or address the single strideIDTxt field edits, and majType,
 * SauvegarderSansPanel and Restaurer all use the same index-to-value mapping. FTP is stored as
 * power under FTPValue but is shown as power or as a running speed, converted through Preferences
 * helpers when the mode changes. Other methods create up to four players, refresh selectors and
 * report which ANT services are installed on Android.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class SettingsScript : MonoBehaviour
{
    //CAPTEURS
    public int strideId;
    public int HRId;
    /// <summary>
    /// Dropdown index restored from the strideType key, 7 when nothing is stored; it decides which
    /// ID or address strideIDTxt shows.
    /// </summary>
    public int strideType;
    /// <summary>
    /// IDs for indexes 5 and 8; their PlayerPrefs keys get tordalorClientId appended when
    /// windowsClientLoggedIn is set, so saving and restoring read the same key.
    /// </summary>
    public int ANTPowerId;
    public int ANTFECId;
    /// <summary>
    /// Restored from the AILevel key with 3 as default and written back on every save.
    /// </summary>
    public int AILevel;
    /// <summary>
    /// Slot number of the current player, 1 to 4, or 0 when none is stored; createPlayer sets it to
    /// the new slot.
    /// </summary>
    public int selectedPlayer;
    /// <summary>
    /// Stored FTP in power units, loaded by Restaurer before it is shown as power or converted to a
    /// speed.
    /// </summary>
    float FTPPower;

    //Use panel
    string buttonId;
    string mailAdress;
    string nomBouton;
    /// <summary>
    /// Addresses for dropdown indexes 1, 2, 3, 4, 6, 7, 9 and 10; all but index 3 go through IsMAC
    /// before they are saved.
    /// </summary>
    string xiaomiMI1Adress;
    string xiaomiMI2Adress;
    string garminAdress;
    string btleFootpodAdress;
    string btlePowerAdress;
    string btleGeneralAdress;
    string btleFTMSBike;
    string btleFTMSTreadmill;
    /// <summary>
    /// Copied from the On toggles during save and stored as 1 or 0.
    /// </summary>
    public bool mailAuto;
    public bool stravaAuto;
    public bool flicButtonActive;
    public bool HRActive;
    public bool trainingModeIsOn;

    public bool askNameIsOn;

    //PANEL
    public InputField strideIDTxt;
    public InputField HRIdTxt;
    public InputField buttonIdTxt;
    public InputField mailAdressTxt;
    public InputField ftpTxt;
    public InputField createPInputField;
    /// <summary>
    /// Each setting has an On and an Off toggle; Restaurer sets them to opposite values, and saving
    /// reads only the On toggle.
    /// </summary>
    public Toggle mailAutoOn;
    public Toggle mailAutoOff;
    public Toggle stravaAutoOn;
    public Toggle stravaAutoOff;
    public Toggle HROn;
    public Toggle HROff;
    public Toggle flicOn;
    public Toggle flicOff;
    public Toggle running;
    public Toggle cycling;
    public Toggle trainingModeOn;
    public Toggle trainingModeOff;
    public Toggle askForPlayerSelectionOn;
    public Toggle askForPlayerSelectionOff;

    public Dropdown strideTypeDropDown;
    public Text buttonName;    
    public Text labelFTP;
    public Text selectedPlayerText;
    public Text numberOfPlayerText;

    public Text mainFitnessIndicator;
    /// <summary>
    /// Each image must carry an AILevelSelector component, which majAILevelSelectors fetches.
    /// </summary>
    public Image[] AILevelSelectors;

    public PlayerSelector[] TableauPlayerSelector;

    //Capteurs etat
    public Text ANTRadioSensorOk;
    public Text ANTPluginSensorOk;
    public Text ANTUSBSensorOk;

    public GameObject flicObject;
    public MenuControl menuC;

    /// <summary>
    /// Stored for index 7 when the typed text is not a MAC address, and used as the default when no
    /// address is saved.
    /// </summary>
    string type7Comment = "Select later while playing";
    string invitationIcone = "Click right icon to scan";

    /// <summary>
    /// When no user is logged in, the account is reset through NavigationMenuPrincipal on the
    /// Interface object before the panel is filled from saved values.
    /// </summary>
    void Start()
    {
        if (!(Preferences.Instance.userLoggedIn))
        {
            GameObject.Find("Interface").GetComponent<NavigationMenuPrincipal>().resetUserAccount();
        }
        Restaurer();
    }

    /// <summary>
    /// Redraws every player selector, shows the selected player's name and persists selectedPlayer,
    /// so call it after selectedPlayer changes.
    /// </summary>
    public void majPlayersSelector()
    {
        for (int i = 0; i < TableauPlayerSelector.Length; i++)
        {
            TableauPlayerSelector[i].majSelector();
        }

        selectedPlayerText.text = Preferences.selectedPlayerToNom(selectedPlayer);

        PlayerPrefs.SetInt("selectedPlayer", selectedPlayer);
    }

    /// <summary>
    /// Recolours each AI level image and shows the stored FitnessLevel, which is 3 when missing.
    /// </summary>
    public void majAILevelSelectors()
    {
        for (int i = 0; i < AILevelSelectors.Length; i++)
        {
            AILevelSelectors[i].GetComponent<AILevelSelector>().majCouleur();
        }

        mainFitnessIndicator.text = PlayerPrefs.GetInt("FitnessLevel", 3).ToString();
    }

    /// <summary>
    /// Steps by 10 in riding mode, where the field holds power, and by 0.1 otherwise, where it
    /// holds a speed; for example 180 becomes 190, and 12 becomes 12.1.
    /// </summary>
    public void increaseFTP()
    {

        if (Preferences.Instance.ridingMode)
        {
            ftpTxt.text = (float.Parse(ftpTxt.text) + 10f).ToString();
        }
        else
        {
            ftpTxt.text = (float.Parse(ftpTxt.text) + 0.1f).ToString();
        }

    }

    /// <summary>
    /// Same mode-dependent step as increaseFTP, subtracted: 190 becomes 180 when riding, and 12.1
    /// becomes 12 when running.
    /// </summary>
    public void decreaseFTP()
    {

        if (Preferences.Instance.ridingMode)
        {
            ftpTxt.text = (float.Parse(ftpTxt.text) - 10f).ToString();
        }
        else
        {
            ftpTxt.text = (float.Parse(ftpTxt.text) - 0.1f).ToString();
        }

    }



    /// <summary>
    /// Adds a player in the next slot, at most four; when four players already exist, nothing
    /// happens and no message is shown.
    /// </summary>
    public void createPlayer()
    {
        int nombreJoueurs = PlayerPrefs.GetInt("numberOfPlayers", 0);

        if (nombreJoueurs < 4)
        {
            // Names up to 20 characters pass; longer ones get an info message and nothing is
            // stored.
            if (createPInputField.text.Length <= 20)
            {
                //On regarde bien que le joueur n'existe pas déja
                if ((PlayerPrefs.GetString("Player1Name", "Create Player") != createPInputField.text) && (PlayerPrefs.GetString("Player2Name", "Create Player") != createPInputField.text) && (PlayerPrefs.GetString("Player3Name", "Create Player") != createPInputField.text) && (PlayerPrefs.GetString("Player4Name", "Create Player") != createPInputField.text))
                {

                    // The incremented count is also the new slot number: with 2 players, the name
                    // goes to Player3Name and selectedPlayer becomes 3.
                    nombreJoueurs++;

                    // FitnessLevel and AILevel are single keys, not per player, so creating a
                    // player sets both back to 3 in storage.
                    PlayerPrefs.SetInt("FitnessLevel", 3);
                    PlayerPrefs.SetInt("AILevel", 3);
                    PlayerPrefs.SetInt("numberOfPlayers", nombreJoueurs);
                    PlayerPrefs.SetInt("selectedPlayer", nombreJoueurs);

                    switch (nombreJoueurs)
                    {
                        case 1:
                            PlayerPrefs.SetString("Player1Name", createPInputField.text);
                            break;
                        case 2:
                            PlayerPrefs.SetString("Player2Name", createPInputField.text);
                            break;
                        case 3:
                            PlayerPrefs.SetString("Player3Name", createPInputField.text);
                            break;
                        case 4:
                            PlayerPrefs.SetString("Player4Name", createPInputField.text);
                            break;
                        default:
                            break;
                    }

                    selectedPlayer = nombreJoueurs;

                    // The visible counters are updated directly, then the create panel closes and
                    // the selectors refresh, which also persists selectedPlayer.
                    numberOfPlayerText.text = nombreJoueurs.ToString();
                    mainFitnessIndicator.text = "3";
                    GameObject.Find("Interface").GetComponent<MenuControl>().hidePlayerCreatePanel();
                    majPlayersSelector();

                }
                else
                {
                    GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("Player already exists.");
                }
            }
            else
            {
                GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("Your name needs to be less than 20 characters.");
            }
        }
    }

    /// <summary>
    /// Fills the field with the stored value for the newly chosen index, replacing any unsaved
    /// text; the index mapping must match SauvegarderSansPanel and Restaurer.
    /// </summary>
    public void majType()
    {
        int selectValue = strideTypeDropDown.value;

        switch (selectValue)
        {
            case 0:
                strideIDTxt.text = strideId.ToString();
                break;
            case 1:
                strideIDTxt.text = xiaomiMI1Adress;
                break;
            case 2:
                strideIDTxt.text = xiaomiMI2Adress;
                break;
            case 3:
                strideIDTxt.text = garminAdress;

                // The counter persists across sessions and limits the warning panel to two
                // showings: counts 0 and 1 show it and increment, and at 2 it stops appearing.
                int nbGarminWarning = PlayerPrefs.GetInt("nbGarminWarning", 0);

                if (nbGarminWarning < 2)
                {
                    GameObject.Find("Interface").GetComponent<MenuControl>().showGarminWatchPanel();
                    PlayerPrefs.SetInt("nbGarminWarning", nbGarminWarning + 1);
                }

                break;
            case 4:
                strideIDTxt.text = btleFootpodAdress;
                break;
            case 5:
                strideIDTxt.text = ANTPowerId.ToString();
                break;
            case 6:
                strideIDTxt.text = btlePowerAdress.ToString();
                break;
            case 7:
                strideIDTxt.text = btleGeneralAdress.ToString();
                break;
            case 8:
                strideIDTxt.text = ANTFECId.ToString();
                break;
            case 9:
                strideIDTxt.text = btleFTMSBike.ToString();
                break;
            case 10:
                strideIDTxt.text = btleFTMSTreadmill.ToString();
                break;
            default:
                break;
        }
    }

    public void majInfoShop()
    {
        
    }

    /// <summary>
    /// Looks for six two-digit hex pairs joined by colons, for example AA:bb:01:23:45:67; the
    /// pattern is not anchored, so such a run inside longer text also matches, while dashes or
    /// missing colons fail.
    /// </summary>
    public static bool IsMAC(string MAC)
    {
        return System.Text.RegularExpressions.Regex.IsMatch(MAC, @"(([a-f]|[0-9]|[A-F]){2}\:){5}([a-f]|[0-9]|[A-F]){2}\b");
    }

    /// <summary>
    /// Reads every control, checks the ID for the selected sensor type and writes all settings to
    /// PlayerPrefs. An invalid ID at any index except 7 shows a message and returns before anything
    /// after the switch is stored, even though the plain fields above were already copied from the
    /// UI.
    /// </summary>
    public void SauvegarderSansPanel()
    {
        buttonId = buttonIdTxt.text;
        mailAdress = mailAdressTxt.text;
        mailAuto = mailAutoOn.isOn;
        stravaAuto = stravaAutoOn.isOn;
        flicButtonActive = flicOn.isOn;
        HRActive = HROn.isOn;
        nomBouton = buttonName.text;

        // Each index parses or checks strideIDTxt and stores it under its own key; ANT indexes 0,
        // 5 and 8 need an integer, and the MAC indexes need IsMAC to pass.
        switch (strideTypeDropDown.value)
        {
            case 0:
                try
                {
                    strideId = int.Parse(strideIDTxt.text);
                    PlayerPrefs.SetInt("strideId", strideId);
                }
                catch
                {
                    menuC.afficheInfo("WARNING : Invalid sensor ID. ANT+ sensor ID must be a number. 0 if unknown...");
                    return;
                }
                break;
            case 1:
                xiaomiMI1Adress = strideIDTxt.text;
                if (IsMAC(xiaomiMI1Adress))
                {
                    PlayerPrefs.SetString("xiaomiMI1Adress", xiaomiMI1Adress);
                }
                else
                {
                    GameObject.Find("Interface").GetComponent<MenuControl>().showInvalidMacAddressPanel();
                    return;
                }
                break;
            case 2:
                xiaomiMI2Adress = strideIDTxt.text;
                if (IsMAC(xiaomiMI2Adress))
                {
                    PlayerPrefs.SetString("xiaomiMI2Adress", xiaomiMI2Adress);
                }
                else
                {
                    GameObject.Find("Interface").GetComponent<MenuControl>().showInvalidMacAddressPanel();
                    return;
                }
                break;
            case 3:
                // Index 3 stores the text without IsMAC; the catch runs only if SetString itself
                // throws.
                garminAdress = strideIDTxt.text;

                try
                {
                    PlayerPrefs.SetString("garminAdress", garminAdress);
                }
                catch
                {
                    GameObject.Find("Interface").GetComponent<MenuControl>().showInvalidMacAddressPanel();
                    return;
                }
                break;
            case 4:
                btleFootpodAdress = strideIDTxt.text;
                if (IsMAC(btleFootpodAdress))
                {
                    PlayerPrefs.SetString("btleFootpodAdress", btleFootpodAdress);
                }
                else
                {
                    GameObject.Find("Interface").GetComponent<MenuControl>().showInvalidMacAddressPanel();
                    return;
                }
                break;
            case 5:
                try
                {
                    ANTPowerId = int.Parse(strideIDTxt.text);

                    // The key is ANTPowerId followed by tordalorClientId when
                    // windowsClientLoggedIn is set, which is the same key Restaurer reads.
                    if (Preferences.Instance.windowsClientLoggedIn)
                    {
                        PlayerPrefs.SetInt("ANTPowerId" + Preferences.Instance.tordalorClientId.ToString(), ANTPowerId);
                    }
                    else
                    {
                        PlayerPrefs.SetInt("ANTPowerId", ANTPowerId);
                    }
                }
                catch
                {
                    menuC.afficheInfo("WARNING : Invalid sensor ID. ANT+ sensor ID must be a number. 0 if unknown...");
                    return;
                }
                break;
            case 6:
                btlePowerAdress = strideIDTxt.text;
                if (IsMAC(btlePowerAdress))
                {
                    PlayerPrefs.SetString("btlePowerAdress", btlePowerAdress);
                }
                else
                {
                    GameObject.Find("Interface").GetComponent<MenuControl>().showInvalidMacAddressPanel();
                    return;
                }
                break;
            case 7:
                // Index 7 never stops the save: text that is not a MAC is stored as type7Comment,
                // while the field keeps the typed text until the next restore.
                btleGeneralAdress = strideIDTxt.text;
                if (IsMAC(btleGeneralAdress))
                {
                    PlayerPrefs.SetString("btleGeneralAdress", btleGeneralAdress);
                }
                else
                {
                    PlayerPrefs.SetString("btleGeneralAdress", type7Comment);
                }
                break;
            case 8:
                try
                {
                    ANTFECId = int.Parse(strideIDTxt.text);

                    // Uses the same client-suffixed key scheme as index 5, which Restaurer mirrors
                    // for ANTFECId.
                    if (Preferences.Instance.windowsClientLoggedIn)
                    {
                        PlayerPrefs.SetInt("ANTFECId" + Preferences.Instance.tordalorClientId.ToString(), ANTFECId);
                    }
                    else
                    {
                        PlayerPrefs.SetInt("ANTFECId", ANTFECId);
                    }
                }
                catch
                {
                    menuC.afficheInfo("WARNING : Invalid sensor ID. ANT+ sensor ID must be a number. 0 if unknown...");
                    return;
                }
                break;
            case 9:
                btleFTMSBike = strideIDTxt.text;
                if (IsMAC(btleFTMSBike))
                {
                    PlayerPrefs.SetString("btleFTMSBikeAdress", btleFTMSBike);
                }
                else
                {
                    GameObject.Find("Interface").GetComponent<MenuControl>().showInvalidMacAddressPanel();
                    return;
                }
                break;
            case 10:
                btleFTMSTreadmill = strideIDTxt.text;
                if (IsMAC(btleFTMSTreadmill))
                {
                    PlayerPrefs.SetString("btleFTMSTreadmillAdress", btleFTMSTreadmill);
                }
                else
                {
                    GameObject.Find("Interface").GetComponent<MenuControl>().showInvalidMacAddressPanel();
                    return;
                }
                break;
            default:
                break;
        }

        // A bad HR ID only shows a warning; the rest still saves, and HRId keeps its previous
        // value.
        try
        {
            HRId = int.Parse(HRIdTxt.text);
            PlayerPrefs.SetInt("HRId", HRId);
        }
        catch
        {
            menuC.afficheInfo("WARNING : Invalid HR ID. ANT+ heart rate strap ID must be a number. 0 if unknown...");
        }

        // Set to 1 by every save that gets past the sensor checks.
        PlayerPrefs.SetInt("ArcadeRunningSettings", 1);
        PlayerPrefs.SetString("flicButtonId", buttonId);
        PlayerPrefs.SetString("mailAdress", mailAdress);
        PlayerPrefs.SetInt("mailAuto", mailAuto ? 1 : 0);
        PlayerPrefs.SetInt("stravaAuto", stravaAuto ? 1 : 0);
        PlayerPrefs.SetString("nomBouton", nomBouton);
        PlayerPrefs.SetInt("flicButtonActive", flicButtonActive ? 1 : 0);
        PlayerPrefs.SetInt("HRActive", HRActive ? 1 : 0);
        PlayerPrefs.SetInt("strideType", strideTypeDropDown.value);
        // playingMode 1 means cycling and 0 means running; ridingMode is updated as well, so
        // increaseFTP and majLabelFTP switch units at once.
        PlayerPrefs.SetInt("playingMode", cycling.isOn ? 1 : 0);
        Preferences.Instance.ridingMode = cycling.isOn;
        PlayerPrefs.SetInt("selectedPlayer", selectedPlayer);
        PlayerPrefs.SetInt("askForPlayerSelection", askForPlayerSelectionOn.isOn ? 1 : 0);
        PlayerPrefs.SetInt("AILevel", AILevel);

        // FTPValue always holds power: when cycling, the typed value is stored as is; when
        // running, the km/h value is divided by 3.6 to get m/s before speedToPower, so 12 km/h
        // becomes about 3.33 m/s.
        try
        {
            float FTP = float.Parse(ftpTxt.text);

            if (cycling.isOn)
            {
                PlayerPrefs.SetFloat("FTPValue", FTP);
            }
            else
            {
                PlayerPrefs.SetFloat("FTPValue",Preferences.speedToPower(FTP / 3.6f));
            }
        }
        catch (System.Exception)
        {
            Debug.Log("Unable to convert FTP in float value");
        }

        PlayerPrefs.SetInt("isTrainingModeOn", trainingModeOn.isOn ? 1 : 0);

        GameObject.Find("Interface").GetComponent<MenuControl>().majPlayingModeIcone();

        // Indexes 8 and 9 also open the trainer level panel after saving.
        if (strideTypeDropDown.value == 8 || strideTypeDropDown.value == 9)
        {
            GameObject.Find("Interface").GetComponent<MenuControl>().showTrainerLevelPanel();
        }

        //Si l'utilisateur est logué on sauve ses paramètres sur le serveur
        if (Preferences.Instance.userLoggedIn)
        {
            GameObject.Find("Interface").GetComponent<PlayerManager>().savePlayerSettings();
        }
    }

    /// <summary>
    /// Queues focus back to the main menu button, saves, then hides the panel; the panel hides even
    /// when a sensor check stopped the save early.
    /// </summary>
    public void Sauvegarder()
    {
        StartCoroutine(GameObject.Find("Interface").GetComponent<MenuControl>().selectSelectable(GameObject.Find("Interface").GetComponent<MenuControl>().mainMenuSelectedButton));
        SauvegarderSansPanel();
        GameObject.Find("Interface").GetComponent<MenuControl>().hideToggleSettingsPanel();
    }

    /// <summary>
    /// Fills the FTP field from stored power, 180 when missing: shown as is in riding mode,
    /// otherwise converted with powerToSpeed.
    /// </summary>
    public void majLabelFTP()
    {
       

        if (Preferences.Instance.ridingMode)
        {
            labelFTP.text = "FTP (power for 1h)";

            try
            {
                ftpTxt.text = PlayerPrefs.GetFloat("FTPValue", 180f).ToString();
            }
            catch(System.Exception e)
            {
                Debug.Log("Invalid FTP value");
            }
            
        }
        else
        {
            labelFTP.text = "1h running speed (km/h)";

            try
            {
                ftpTxt.text = (Preferences.powerToSpeed(PlayerPrefs.GetFloat("FTPValue", 180f))).ToString();
            }
            catch (System.Exception e)
            {
                Debug.Log("Invalid FTP value");
            }
        }
    }

    //Changer de running à cyclisme dans zone de saisie FTP
    public void passerDeRunningACycling()
    {
        labelFTP.text = "FTP (power for 1h)";

        // The field's km/h is divided by 3.6 to get m/s and then converted to power; text that
        // cannot be parsed leaves the field unchanged and is only logged.
        try
        {
            ftpTxt.text = Preferences.speedToPower((float.Parse(ftpTxt.text)/3.6f)).ToString();
        }
        catch (System.Exception e)
        {
            Debug.Log("Invalid FTP value");
        }
    }


    //Changer de cyclisme à running dans zone de saisie FTP
    public void passerDeCyclingARunning()
    {

        labelFTP.text = "1h running speed (km/h)";

        // The field's power value goes straight to powerToSpeed; text that cannot be parsed leaves
        // the field unchanged and is only logged.
        try
        {
            ftpTxt.text = (Preferences.powerToSpeed(float.Parse(ftpTxt.text))).ToString();
        }
        catch (System.Exception e)
        {
            Debug.Log("Invalid FTP value");
        }
    }

    void setOk(Text tt)
    {
        tt.text = "OK";
        tt.color = Color.green;
    }

    void setNotInstalled(Text tt)
    {
        tt.text = "Not installed";
        tt.color = Color.red;
    }

    /// <summary>
    /// Asks the Android package manager for the radio, USB and plugin packages; a non-null package
    /// info counts as installed, which is stored as 1 or 0 under its Arcade key and shown as a
    /// green OK or a red Not installed.
    /// </summary>
    public void updateANTStatus()
    {
        SA.Android.Content.Pm.AN_PackageManager manager = SA.Android.App.AN_MainActivity.Instance.GetPackageManager();

        // Check for radio service
        SA.Android.Content.Pm.AN_PackageInfo info = manager.GetPackageInfo(Preferences.PACKAGE_ANTRADIO, SA.Android.Content.Pm.AN_PackageManager.GET_ACTIVITIES);

        if (info != null)
        {
            Debug.Log("ANT Radio installed");
            PlayerPrefs.SetInt("ArcadeANTRadioInstalled", 1);
            setOk(ANTRadioSensorOk);
        }
        else
        {
            PlayerPrefs.SetInt("ArcadeANTRadioInstalled", 0);
            setNotInstalled(ANTRadioSensorOk);
        }

        // Check for usb service
        SA.Android.Content.Pm.AN_PackageInfo infoUSB = manager.GetPackageInfo(Preferences.PACKAGE_ANTUSB, SA.Android.Content.Pm.AN_PackageManager.GET_ACTIVITIES);

        if (infoUSB != null)
        {
            Debug.Log("ANT USB installed");
            setOk(ANTUSBSensorOk);
            PlayerPrefs.SetInt("ArcadeANTUSBInstalled", 1);
        }
        else
        {
            PlayerPrefs.SetInt("ArcadeANTUSBInstalled", 0);
            setNotInstalled(ANTUSBSensorOk);
        }

        // Check for antplus plugin
        SA.Android.Content.Pm.AN_PackageInfo info2 = manager.GetPackageInfo(Preferences.PACKAGE_ANTPLUGIN_SERVICE, SA.Android.Content.Pm.AN_PackageManager.GET_ACTIVITIES);

        if (info2 != null)
        {
            Debug.Log("ANT Plugin installed");
            PlayerPrefs.SetInt("ArcadeANTPluginInstalled", 1);
            setOk(ANTPluginSensorOk);
        }
        else
        {
            PlayerPrefs.SetInt("ArcadeANTPluginInstalled", 0);
            setNotInstalled(ANTPluginSensorOk);
        }

    }

    /// <summary>
    /// Loads every setting into the fields, then pushes them into the controls. GetInt and
    /// GetString without a default return 0 or an empty string for missing keys, so those are the
    /// effective defaults, except strideType, which defaults to 7, and btleGeneralAdress, which
    /// defaults to type7Comment.
    /// </summary>
    public void Restaurer()
    {

        // Same client-suffixed key as the save path, with 0 when nothing is stored.
        ANTFECId = PlayerPrefs.GetInt("ANTFECId" + (Preferences.Instance.windowsClientLoggedIn ? Preferences.Instance.tordalorClientId.ToString() : ""), 0);
        try
        {
            strideId = PlayerPrefs.GetInt("strideId");
        }
        catch
        {
            strideId = 0;
        }
        try
        {
            xiaomiMI1Adress = PlayerPrefs.GetString("xiaomiMI1Adress");
        }
        catch
        {
            xiaomiMI2Adress = string.Empty;
        }
        try
        {
            ANTPowerId = PlayerPrefs.GetInt("ANTPowerId" + (Preferences.Instance.windowsClientLoggedIn ? Preferences.Instance.tordalorClientId.ToString() : ""));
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
            btlePowerAdress = string.Empty;
        }
        try
        {
            xiaomiMI2Adress = PlayerPrefs.GetString("xiaomiMI2Adress");
        }
        catch
        {
            xiaomiMI1Adress = string.Empty;
        }
        try
        {
            garminAdress = PlayerPrefs.GetString("garminAdress");
        }
        catch
        {
            garminAdress = string.Empty;
        }
        try
        {
            btleFootpodAdress = PlayerPrefs.GetString("btleFootpodAdress");
        }
        catch
        {
            btleFootpodAdress = string.Empty;
        }

        btleFTMSBike = PlayerPrefs.GetString("btleFTMSBikeAdress",string.Empty);
        btleFTMSTreadmill = PlayerPrefs.GetString("btleFTMSTreadmillAdress", string.Empty);

        try
        {
            strideType = PlayerPrefs.GetInt("strideType", 7);
        }
        catch
        {
            strideType = 7;
        }

        btleGeneralAdress = PlayerPrefs.GetString("btleGeneralAdress", type7Comment);

        try
        {
            HRId = PlayerPrefs.GetInt("HRId");
        }
        catch
        {
            HRId = 0;
        }
        try
        {
            buttonId = PlayerPrefs.GetString("flicButtonId");
        }
        catch
        {
            buttonId = string.Empty;
        }
        try
        {
            mailAdress = PlayerPrefs.GetString("mailAdress");
        }
        catch
        {
            mailAdress = string.Empty;
        }
        try
        {
            mailAuto = PlayerPrefs.GetInt("mailAuto") == 1;
        }
        catch
        {
            mailAuto = false;
        }
        try
        {
            stravaAuto = PlayerPrefs.GetInt("stravaAuto") == 1;
        }
        catch
        {
            stravaAuto = false;
        }
        try
        {
            flicButtonActive = PlayerPrefs.GetInt("flicButtonActive") == 1;
        }
        catch
        {
            flicButtonActive = false;
        }
        try
        {
            HRActive = PlayerPrefs.GetInt("HRActive") == 1;
        }
        catch
        {
            HRActive = false;
        }
        try
        {
            nomBouton = PlayerPrefs.GetString("nomBouton");
        }
        catch
        {
            nomBouton = string.Empty;
        }

        HRIdTxt.text = HRId.ToString();
        buttonIdTxt.text = buttonId.ToString();
        mailAdressTxt.text = mailAdress.ToString();
        mailAutoOn.isOn = mailAuto;
        mailAutoOff.isOn = !mailAuto;
        stravaAutoOn.isOn = stravaAuto;
        stravaAutoOff.isOn = !stravaAuto;
        HROn.isOn = HRActive;
        HROff.isOn = !HRActive;
        flicOn.isOn = flicButtonActive;
        flicOff.isOn = !flicButtonActive;
        buttonName.text = nomBouton;
        // playingMode 0 turns on running and 1 turns on cycling; ridingMode itself is not touched
        // here.
        running.isOn = PlayerPrefs.GetInt("playingMode", 0) == 0;
        Debug.Log("Playing mode " + PlayerPrefs.GetInt("playingMode", 0));
        cycling.isOn = PlayerPrefs.GetInt("playingMode", 0) == 1;
        strideTypeDropDown.value = strideType;
        strideTypeDropDown.RefreshShownValue();

        // Training mode counts as on when nothing is stored.
        trainingModeIsOn = PlayerPrefs.GetInt("isTrainingModeOn", 1) == 1;
        FTPPower = PlayerPrefs.GetFloat("FTPValue", Preferences.FTPDefaultValue);
        trainingModeOn.isOn = trainingModeIsOn;
        trainingModeOff.isOn = !trainingModeIsOn;

        // Depends on cycling.isOn being set first: shows stored power when cycling, otherwise the
        // speed from powerToSpeed.
        if (cycling.isOn)
        {
            ftpTxt.text = FTPPower.ToString();
        }
        else
        {
            ftpTxt.text = Preferences.powerToSpeed(FTPPower).ToString();
        }

        // Defaults to 0, meaning no player, when nothing is stored.
        selectedPlayer = PlayerPrefs.GetInt("selectedPlayer", 0);
        selectedPlayerText.text = Preferences.selectedPlayerToNom(selectedPlayer);

        numberOfPlayerText.text = PlayerPrefs.GetInt("numberOfPlayers", 0).ToString();

        AILevel = PlayerPrefs.GetInt("AILevel", 3);
        majAILevelSelectors();

        askNameIsOn = PlayerPrefs.GetInt("askForPlayerSelection", 0) == 1;
        askForPlayerSelectionOn.isOn = askNameIsOn;
        askForPlayerSelectionOff.isOn = !askNameIsOn;

        mainFitnessIndicator.text = PlayerPrefs.GetInt("FitnessLevel", 3).ToString();

        // Same index-to-value mapping as majType, but without the warning panel.
        switch (strideTypeDropDown.value)
        {
            case 0:
                strideIDTxt.text = strideId.ToString();
                break;
            case 1:
                strideIDTxt.text = xiaomiMI1Adress;
                break;
            case 2:
                strideIDTxt.text = xiaomiMI2Adress;
                break;
            case 3:
                strideIDTxt.text = garminAdress;
                break;
            case 4:
                strideIDTxt.text = btleFootpodAdress;
                break;
            case 5:
                strideIDTxt.text = ANTPowerId.ToString();
                break;
            case 6:
                strideIDTxt.text = btlePowerAdress;
                break;
            case 7:
                strideIDTxt.text = btleGeneralAdress;
                break;
            case 8:
                strideIDTxt.text = ANTFECId.ToString();
                break;
            case 9:
                strideIDTxt.text = btleFTMSBike;
                break;
            case 10:
                strideIDTxt.text = btleFTMSTreadmill;
                break;
            default:
                break;
        }

        // Ends by refreshing the ANT install status and, through SettingsMenuControl on this
        // object, the flic status and sensor text.
        updateANTStatus();

        gameObject.GetComponent<SettingsMenuControl>().updateFlicStatus();



        gameObject.GetComponent<SettingsMenuControl>().majTextSensor();
    }
}
