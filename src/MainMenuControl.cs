/*
 * Drives the in-game menus of a level: animated panels such as sensor warnings, user login and
 * creation, AI speed, FTP or one-hour run speed, U-turn, quit and end of game, each shown or
 * hidden by flipping its Animator bool Visible. Most panels have a show/hide pair that checks and
 * sets an isShowing flag before toggling, so repeated calls don't flip a panel back, and then
 * starts a delayed coroutine that focuses a default Selectable. Values edited in panels go to
 * PlayerPrefs and are pushed to live scene objects: AISpeedModifier, TrainingIndicator and the
 * Player's ANT_Mobile_Stride_HR. A FixedUpdate timer hides the short-lived info panel, and Update
 * runs the no-sensor manual speed mode. The quit path may order a Strava upload before loading the
 * MenuPrincipal scene, through Photon in multiplayer.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using Fabric.Answers;

public class MainMenuControl : MonoBehaviour
{
    //Temoin de fin de jeu
    public RotateSample temoinFinJeu;
    //Les différents panels cachés au début
    public GameObject finJeuPanel;
    public GameObject multiplayerPanel;
    public GameObject debugPanel;
    public GameObject inGameInfoPanel;
    public GameObject quitPanel;
    public GameObject noSensorPanel;
    public GameObject noANTUSBPanel;
    public GameObject createUserPanel;
    public GameObject logInUserPanel;
    public GameObject changeUserPanel;
    public GameObject noBLED112Panel;
    public GameObject AISpeedPanel;
    public GameObject FTPPanel;
    public GameObject Run1hPanel;
    public GameObject uturnPanel;


    //Variables d'animation des panels
    private static int visibleVariable = Animator.StringToHash("Visible");
    private static int notifyVariable = Animator.StringToHash("Notify");
    public GameObject[] tableauBulles;
    public GameObject bulleDebut, bulleFin;

    public Text inGameInfoText;
    


    public bool wantToQuitAfterStrava = false;

    /// <summary>
    /// True while the info panel is visible; afficherInGameInfo uses it to avoid toggling an
    /// already visible panel shut, and FixedUpdate counts tempsAffichageInGameInfo down only while
    /// it is set.
    /// </summary>
    bool affichageInGameInfoEnCours = false;
    /// <summary>
    /// Set once an automatic Strava upload has been ordered, so a second quit request skips the
    /// upload and loads the menu directly.
    /// </summary>
    public bool ordreStravaEnvoye = false;
    float tempsAffichageInGameInfo;

    //Boutons associés aux préselections
    public Selectable finJeuDefaultButton, quitterMileuDefaultSelectable, noSensorDefaultButton, noANTUSBDefaultButton, logInUserDefaultButton, createUserDefaultButton, changeUserDefaultButton, bled112DefaultButton, AISpeedDefaultButton, FTPDefaultButton, Run1hDefaultButton, uturnDefaultButton;

    /// <summary>
    /// Guards for the show/hide pairs: TogglePanel only flips state, so these flags keep each
    /// panel's real visibility known.
    /// </summary>
    public bool isShowingNoSensorPanel, isShowingNoANTUSBPanel, isShowingChangeUserPanel, isShowingLogInUserPanel, isShowingCreateUserPanel, isShowingNoBLED112Panel, isShowingAISpeedPanel, isShowingFTPPanel, isShowingRun1hPanel, isShowingUTurnPanel;

    /// <summary>
    /// Found lazily in FixedUpdate; forceReplayLocalGame and replayLocalGame use it, so they need
    /// at least one FixedUpdate to have run first.
    /// </summary>
    private Niveau _niv;

    public InputField AISpeedInputField, FTPInputField, Run1hInputField;
    public GameObject pente;
    public GameObject stravaObject;
    public GameObject boutonUTurn;

    public GameObject PlayWithoutSensorButton;
    public GameObject manualSpeedButtons;
    /// <summary>
    /// Cached speed source on the Player; filled lazily by the manual speed methods,
    /// playWithoutSensorButtonClick and Update.
    /// </summary>
    ANT_Mobile_Stride_HR ant_stride;

    public GameObject uturnIndicator;



    //valeurs pour playWithoutSensor manual mode

    private float highSpeedLimit = 3.8888f; //14 km/h
    /// <summary>
    /// Step used by both arrow keys; 0.13888 m/s times 3.6 gives 0.5 km/h.
    /// </summary>
    private float speedIncrement = 0.13888f; //0,5 km/h

    public bool isManualMode = false;


    //methodes playWithoutSensor manual mode

    public void afficheBoutonsManuels()
    {
        if (manualSpeedButtons != null)
        {
            manualSpeedButtons.SetActive(true);
        }
    }

    public void increaseSpeedManual()
    {
        if (ant_stride == null)
        {
            ant_stride = GameObject.FindGameObjectWithTag("Player").GetComponent<ANT_Mobile_Stride_HR>();
        }
        // Clamps to the top limit instead of stepping past it: at 3.75, 3.75 + 0.13888 = 3.889 is
        // not below 3.8888, so the speed becomes exactly 3.8888.
        if (ant_stride.valeurSpeed + speedIncrement < highSpeedLimit)
        {
            ant_stride.valeurSpeed = ant_stride.valeurSpeed + speedIncrement;
        }
        else
        {
            ant_stride.valeurSpeed = highSpeedLimit;
        }
    }

    public void dicreaseSpeedManual()
    {
        if (ant_stride == null)
        {
            ant_stride = GameObject.FindGameObjectWithTag("Player").GetComponent<ANT_Mobile_Stride_HR>();
        }
        // Clamps at zero: from 0.1, 0.1 - 0.13888 is negative, so the speed is set to 0.
        if (ant_stride.valeurSpeed - speedIncrement >= 0.0f)
        {
            ant_stride.valeurSpeed = ant_stride.valeurSpeed - speedIncrement;
        }
        else
        {
            ant_stride.valeurSpeed = 0;
        }
    }

    /// <summary>
    /// Switches to manual speed: hides the button, shows the +/- buttons, and sets isManualMode so
    /// Update starts reading the up and down keys.
    /// </summary>
    public void playWithoutSensorButtonClick()
    {
        PlayWithoutSensorButton.SetActive(false);
        ant_stride = GameObject.FindGameObjectWithTag("Player").GetComponent<ANT_Mobile_Stride_HR>();

        afficheBoutonsManuels();

        isManualMode = true;

        ant_stride.playWithoutSensor();
    }












    //Sélection du choix 
    public IEnumerator selectSelectable(Selectable s)
    {
        // Realtime wait, so the focus still happens while Time.timeScale is zero.
        yield return new WaitForSecondsRealtime(0.8f);
        s.Select();
    }

    //On attend 60 secondes avant d'afficher le panel
    IEnumerator afficheNoSensor()
    {
        // Started once from Start; after 60 real seconds it shows the no-sensor panel only if a
        // Player exists and its stride sensor is still not connected.
        yield return new WaitForSecondsRealtime(60f);

        GameObject go = GameObject.FindWithTag("Player");
        if (go != null && !go.GetComponent<ANT_Mobile_Stride_HR>().strideConnected)
        {
            shownoSensorPanel();
        }
    }

    //Initialisation des panels
    public void Start()
    {
        if (stravaObject != null)
        {
            stravaObject.SetActive(false);
        }
        if (GameObject.Find("Music Handler") != null)
        {
            // The stored value is 1 when muted, matching what rendreMuet writes; with no saved
            // value the default 1 starts the music muted.
            GameObject.Find("Music Handler").GetComponent<AudioSource>().mute = (PlayerPrefs.GetInt("musiqueActive", 1) == 1);
        }
        isShowingNoSensorPanel = false;
        isShowingNoANTUSBPanel = false;
        isShowingCreateUserPanel = false;
        isShowingChangeUserPanel = false;
        isShowingLogInUserPanel = false;
        isShowingUTurnPanel = false;
        isShowingAISpeedPanel = false;
        isShowingNoBLED112Panel = false;
        // Scheduled after the flags are reset so shownoSensorPanel finds isShowingNoSensorPanel
        // false and can open the panel.
        StartCoroutine(afficheNoSensor());
    }

    /// <summary>
    /// Flips the end-of-game panel with no flag guard, so each call also logs the level end again.
    /// </summary>
    public void ToggleFinJeuPanel()
    {
        TogglePanel(finJeuPanel.GetComponent<Animator>());
        if (finJeuDefaultButton != null)
        {
            StartCoroutine(selectSelectable(finJeuDefaultButton));
        }

        if (RetainedUserPicksScript.Instance.multiplayerGame)
        {
            Scene scene = SceneManager.GetActiveScene();
            // Multiplayer levels are logged under the scene name with an M suffix, so analytics
            // keeps them apart from solo runs of the same scene.
            Answers.LogLevelEnd(scene.name + "M");
        }
        else
        {
            Answers.LogLevelEnd(SceneManager.GetActiveScene().name);
        }
        {
            var att = new Dictionary<string, object>();
            att.Add("strideTypeEnd", GameObject.FindGameObjectWithTag("Player").GetComponent<ANT_Mobile_Stride_HR>().strideType);
            Answers.LogCustom("strideTypeEnd", att);

            //Si le joueur n'est pas connecté à internet, il ne faut pas attendre une réponse
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                // Offline, the three flags are marked done up front so temoinFinJeu does not wait
                // for upload, save and mail replies that cannot come.
                temoinFinJeu.stravaUpload = true;
                temoinFinJeu.googleSaved = true;
                temoinFinJeu.mailSend = true;
            }
        }
    }

    //Toute la fonction de notre jeu, fonction utilisée par différents boutons
    public void shownoSensorPanel()
    {
        if (!isShowingNoSensorPanel)
        {
            ToggleNoSensorPanel();
            // The flag is set after the toggle here, unlike the other show methods; the order
            // doesn't change the result because TogglePanel doesn't read the flag.
            isShowingNoSensorPanel = true;
            if (noSensorDefaultButton != null)
            {
                StartCoroutine(selectSelectable(noSensorDefaultButton));
            }
        }
    }



    public void hidenoSensorPanel()
    {
        if (isShowingNoSensorPanel)
        {
            ToggleNoSensorPanel();
            isShowingNoSensorPanel = false;
        }
    }

    public void ToggleNoSensorPanel()
    {
        TogglePanel(noSensorPanel.GetComponent<Animator>());
    }

    private void FixedUpdate()
    {
        // Lazy lookup by the Parametres object name; it repeats every fixed step until that object
        // exists.
        if (_niv == null)
        {
            _niv = GameObject.Find("Parametres").GetComponent<Niveau>();
        }

        //Systeme chronometrique pour le in Game Info
        if (affichageInGameInfoEnCours)
        {
            // Inside FixedUpdate, Time.deltaTime returns the fixed step, so the default 4.0 s
            // countdown lasts about 4 seconds of game time.
            tempsAffichageInGameInfo -= Time.deltaTime;
            if (tempsAffichageInGameInfo < 0.0f)
            {
                cacherInGameInfo();
                affichageInGameInfoEnCours = false;
            }
        }


    }

    public void showLogInUserPanel()
    {
        if (!isShowingLogInUserPanel)
        {
            isShowingLogInUserPanel = true;
            ToggleLogInUserPanel();
            if (logInUserDefaultButton != null)
            {
                StartCoroutine(selectSelectable(logInUserDefaultButton));
            }
        }
    }

    public void hideLogInUserPanel()
    {
        if (isShowingLogInUserPanel)
        {
            isShowingLogInUserPanel = false;
            ToggleLogInUserPanel();
        }
    }

    public void showCreateUserPanel()
    {
        if (!isShowingCreateUserPanel)
        {
            isShowingCreateUserPanel = true;
            ToggleCreateUserPanel();
            if (createUserDefaultButton != null)
            {
                StartCoroutine(selectSelectable(createUserDefaultButton));
            }
        }
    }

    public void hideCreateUserPanel()
    {
        if (isShowingCreateUserPanel)
        {
            isShowingCreateUserPanel = false;
            ToggleCreateUserPanel();
            // Clearing the four creation fields means the next showCreateUserPanel starts from an
            // empty form.
            PlayerInGameManager pigm = GetComponent<PlayerInGameManager>();
            pigm.nameCreationIF.text = string.Empty;
            pigm.firstNameCreationIF.text = string.Empty;
            pigm.mailCreationIF.text = string.Empty;
            pigm.pseudoCreationIF.text = string.Empty;
        }
    }

    public void ToggleCreateUserPanel()
    {
        TogglePanel(createUserPanel.GetComponent<Animator>());
    }

    public void setUTurnOn()
    {
        // MoonRunTurns is stored as 1 for on and 0 for off; both buttons then close the U-turn
        // panel.
        PlayerPrefs.SetInt("MoonRunTurns", 1);
        hideUTurnPanel();
    }

    public void setUTurnOff()
    {
        PlayerPrefs.SetInt("MoonRunTurns", 0);
        hideUTurnPanel();
    }

    public void showUTurnPanel()
    {
        if (!isShowingUTurnPanel)
        {
            // Flips the quit panel's Visible state first, so the U-turn panel replaces it, and
            // ToggleQuitPanel also queues focus on the quit panel's default selectable.
            ToggleQuitPanel();
            isShowingUTurnPanel = true;
            ToggleUTurnPanel();
            if (uturnDefaultButton != null && boutonUTurn != null)
            {
                // The U-turn button is shown only for stride type 4 when moonRunTrouve is true;
                // this reads the cached ant_stride field.
                if (ant_stride.strideType == 4 && ant_stride.moonRunTrouve)
                {
                    boutonUTurn.SetActive(true);
                }
                else
                {
                    boutonUTurn.SetActive(false);
                }
                StartCoroutine(selectSelectable(uturnDefaultButton));
            }
        }
    }

    public void hideUTurnPanel()
    {
        if (isShowingUTurnPanel)
        {
            isShowingUTurnPanel = false;
            ToggleUTurnPanel();
        }
    }

    public void ToggleUTurnPanel()
    {
        TogglePanel(uturnPanel.GetComponent<Animator>());
    }

    public void showAISpeedPanel()
    {
        if (!isShowingAISpeedPanel)
        {
            // Prefilled from the saved AILevel, default 6, so the +/- buttons start from the
            // current value.
            AISpeedInputField.text = PlayerPrefs.GetInt("AILevel", 6).ToString();

            isShowingAISpeedPanel = true;
            ToggleAISpeedPanel();
            if (AISpeedDefaultButton != null)
            {
                StartCoroutine(selectSelectable(AISpeedDefaultButton));
            }
        }
    }

    public void hideAISpeedPanel()
    {
        if (isShowingAISpeedPanel)
        {
            isShowingAISpeedPanel = false;
            ToggleAISpeedPanel();

        }
    }

    public void ToggleAISpeedPanel()
    {
        TogglePanel(AISpeedPanel.GetComponent<Animator>());
    }

    //Si on est en mode riding, on passe par le menu FTPPanel, 
    //sinon par celui de Run1h plus facile pour le performer d'apprendre une valeur de puissance en vitesse
    //et son FTP sera l'équivalent de la vitesse rentrée
    public void afficherFTPPanel()
    {
        if (Preferences.Instance.ridingMode)
        {
            showFTPPanel();
        }
        else
        {
            showRun1hPanel();
        }
    }

    public void showFTPPanel()
    {
        if (!isShowingFTPPanel)
        {
            // Prefilled with the saved FTP power, or Preferences.FTPDefaultValue when none is
            // stored.
            FTPInputField.text = PlayerPrefs.GetFloat("FTPValue", Preferences.FTPDefaultValue).ToString();
            isShowingFTPPanel = true;
            ToggleFTPPanel();
            if (FTPDefaultButton != null)
            {
                StartCoroutine(selectSelectable(FTPDefaultButton));
            }
        }
    }

    public void hideFTPPanel()
    {
        if (isShowingFTPPanel)
        {
            isShowingFTPPanel = false;
            ToggleFTPPanel();
        }
    }

    public void ToggleFTPPanel()
    {
        TogglePanel(FTPPanel.GetComponent<Animator>());
    }

    public void showRun1hPanel()
    {
        if (!isShowingRun1hPanel)
        {
            // The run panel stores nothing of its own: it shows the saved FTP power converted with
            // Preferences.powerToSpeed.
            Run1hInputField.text = Preferences.powerToSpeed(PlayerPrefs.GetFloat("FTPValue", Preferences.FTPDefaultValue)).ToString();
            isShowingRun1hPanel = true;
            ToggleRun1hPanel();
            if (Run1hDefaultButton != null)
            {
                StartCoroutine(selectSelectable(Run1hDefaultButton));
            }
        }
    }

    public void hideRun1hPanel()
    {
        if (isShowingRun1hPanel)
        {
            isShowingRun1hPanel = false;
            ToggleRun1hPanel();
        }
    }

    public void ToggleRun1hPanel()
    {
        TogglePanel(Run1hPanel.GetComponent<Animator>());
    }

    public void increaseRun1h()
    {
        // Steps by 0.1 with no upper bound; float.Parse throws if the field text is not a number.
        float temp = float.Parse(Run1hInputField.text) + 0.1f;
        Run1hInputField.text = temp.ToString();
    }

    public void dicreaseRun1h()
    {
        float temp = float.Parse(Run1hInputField.text) - 0.1f;
        // Only applies the step if the result stays above zero: from 0.1 the result 0 is rejected
        // and the field keeps 0.1.
        if (temp > 0)
        {
            Run1hInputField.text = temp.ToString();
        }
    }

    public void saveRun1h()
    {
        // The field value is taken as km/h and divided by 3.6 to give m/s before speedToPower, so
        // 12 km/h becomes about 3.333 m/s; the result is saved as FTP.
        PlayerPrefs.SetFloat("FTPValue", Preferences.speedToPower(float.Parse(Run1hInputField.text) / 3.6f));
        // Pushes the same converted power to a child TrainingIndicator, if there is one, so the
        // live display matches the saved value.
        TrainingIndicator ti = GetComponentInChildren<TrainingIndicator>();
        if (ti != null)
        {
            ti.updateFTP(Preferences.speedToPower(float.Parse(Run1hInputField.text) / 3.6f));
        }

        hideRun1hPanel();
    }

    public void increaseFTP()
    {
        // Steps FTP by 10, with no upper bound.
        float temp = float.Parse(FTPInputField.text) + 10f;
        FTPInputField.text = temp.ToString();
    }

    public void dicreaseFTP()
    {
        float temp = float.Parse(FTPInputField.text) - 10f;
        // From 10, the result 0 is rejected and the field keeps 10.
        if (temp > 0)
        {
            FTPInputField.text = temp.ToString();
        }
    }

    public void saveFTP()
    {
        // The field is saved as typed, with no conversion, unlike saveRun1h.
        PlayerPrefs.SetFloat("FTPValue", float.Parse(FTPInputField.text));
        TrainingIndicator ti = GetComponentInChildren<TrainingIndicator>();
        if (ti != null)
        {
            ti.updateFTP(float.Parse(FTPInputField.text));
        }
        hideFTPPanel();
    }

    public void showChangeUserPanel()
    {
        if (!isShowingChangeUserPanel)
        {
            isShowingChangeUserPanel = true;
            ToggleChangeUserPanel();
            if (changeUserDefaultButton != null)
            {
                StartCoroutine(selectSelectable(changeUserDefaultButton));
            }
        }
    }

    public void hideChangeUserPanel()
    {
        if (isShowingChangeUserPanel)
        {
            isShowingChangeUserPanel = false;
            ToggleChangeUserPanel();
        }
    }

    public void ToggleChangeUserPanel()
    {
        TogglePanel(changeUserPanel.GetComponent<Animator>());
    }

    public void showNoANTUSBPanel()
    {
        if (!isShowingNoANTUSBPanel)
        {
            isShowingNoANTUSBPanel = true;
            ToggleNoANTUSBPanel();
            if (noANTUSBDefaultButton != null)
            {
                StartCoroutine(selectSelectable(noANTUSBDefaultButton));
            }
        }
    }

    public void hideNoANTUSBPanel()
    {
        if (isShowingNoANTUSBPanel)
        {
            isShowingNoANTUSBPanel = false;
            ToggleNoANTUSBPanel();
        }
    }

    public void ToggleNoANTUSBPanel()
    {
        TogglePanel(noANTUSBPanel.GetComponent<Animator>());
    }

    public void showNoBLED112Panel()
    {
        if (!isShowingNoBLED112Panel)
        {
            isShowingNoBLED112Panel = true;
            ToggleNoBLED112Panel();
            if (bled112DefaultButton != null)
            {
                StartCoroutine(selectSelectable(bled112DefaultButton));
            }
        }
    }

    public void hideNoBLED112Panel()
    {
        if (isShowingNoBLED112Panel)
        {
            isShowingNoBLED112Panel = false;
            ToggleNoBLED112Panel();
        }
    }

    public void ToggleNoBLED112Panel()
    {
        TogglePanel(noBLED112Panel.GetComponent<Animator>());
    }

    public void increaseAISpeed()
    {
        // The step is applied only if checkAISpeed accepts it; otherwise the field is unchanged
        // and a four-second info message is shown.
        int temp = int.Parse(AISpeedInputField.text) + 1;
        Debug.Log("Want to increase AI speed : " + temp);
        if (checkAISpeed(temp))
        {
            AISpeedInputField.text = temp.ToString();
        }
        else
        {
            afficherInGameInfo("You need to increase your Fitness Level in order to set a higher AI speed value.");
        }
    }

    public void dicreaseAISPeed()
    {
        // No lower check here: the field can reach 0 or below, but setAISpeed then rejects such
        // values through checkAISpeed.
        int temp = int.Parse(AISpeedInputField.text) - 1;
        AISpeedInputField.text = temp.ToString();
    }

    public void setAISpeed()
    {
        int tempValue = int.Parse(AISpeedInputField.text);
        // A rejected value does nothing: nothing is saved and the panel stays open.
        if (checkAISpeed(tempValue))
        {
            PlayerPrefs.SetInt("AILevel", tempValue);
            // Every AISpeedModifier in the scene gets the new level and recalculates its speed at
            // once, not only new ones.
            AISpeedModifier[] objets = FindObjectsOfType<AISpeedModifier>();
            foreach (AISpeedModifier ainv in objets)
            {
                ainv.ailevel = tempValue;
                ainv.updatekSpeed();
            }
        }
    }
    public void uploadOnStravaWithoutAuthorization()
    {
        GameObject.FindGameObjectWithTag("Player").GetComponent<StravaMailService>().connectToStrava();
    }

    public bool checkAISpeed(int AIspeed)
    {
        if (Preferences.Instance.proVersion)
        {
            // In pro mode any level from 1 to 20 is allowed.
            if (AIspeed >= 1 && AIspeed <= 20)
            {
                return true;
            }
            return false;
        }
        else
        {
            // Otherwise the cap is also the saved FitnessLevel plus one: with the default fitness
            // 6, levels 1 to 7 pass and 8 fails.
            if (AIspeed >= 1 && AIspeed <= 20 && AIspeed <= (PlayerPrefs.GetInt("FitnessLevel", 6) + 1))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    public void cacherInGameInfo()
    {
        if (affichageInGameInfoEnCours)
        {
            // Only hides if the panel is marked visible, so calling this twice cannot flip it back
            // on.
            TogglePanel(inGameInfoPanel.GetComponent<Animator>());
            affichageInGameInfoEnCours = false;
        }
    }

    public void afficherInGameInfo(string s)
    {
        afficherInGameInfo(s, 4.0f);
    }

    public void afficherInGameInfo(string s, float temps)
    {
        inGameInfoText.text = s;
        // If the panel is already visible, only the text and the remaining time are replaced;
        // toggling again would hide it.
        if (!affichageInGameInfoEnCours)
        {
            TogglePanel(inGameInfoPanel.GetComponent<Animator>());
        }
        affichageInGameInfoEnCours = true;
        tempsAffichageInGameInfo = temps;
    }

    public void ToggleQuitPanel()
    {
        TogglePanel(quitPanel.GetComponent<Animator>());
        StartCoroutine(selectSelectable(quitterMileuDefaultSelectable));
    }


    public void ToggleMultiplayerPanel()
    {
        TogglePanel(multiplayerPanel.GetComponent<Animator>());
    }

    public void ToggleLogInUserPanel()
    {
        TogglePanel(logInUserPanel.GetComponent<Animator>());
    }

    public void ToggleDebugPanel()
    {
        TogglePanel(debugPanel.GetComponent<Animator>());
    }

    public void TogglePanel(Animator panelAnimator)
    {
        // Flips, rather than sets, the Visible bool, which is why callers keep their own isShowing
        // flags.
        panelAnimator.SetBool(visibleVariable, !panelAnimator.GetBool(visibleVariable));
    }

    public void verifierSiEnregistrerStrava()
    {
        Debug.Log("Dans verifier si Strava");
        // If the race has not started (depart_donne false) there is nothing to upload, so the game
        // quits at once.
        if (!GameObject.Find("Parametres").GetComponent<Niveau>().depart_donne)
        {
            quitterPourDeVrai();
        }
        else
        {
            // An upload is ordered only when automatic Strava upload is enabled (stravaAuto 1) and
            // none was ordered yet.
            if (PlayerPrefs.GetInt("stravaAuto", 0) == 1 && !ordreStravaEnvoye)
            {
                if (GameObject.FindGameObjectWithTag("Player") != null)
                {

                    //On vérifie que l'utilisateur est bien connecté à internet avant d'essayer d'envoyer les données
                    if (Application.internetReachability != NetworkReachability.NotReachable)
                    {
                        // On this branch the method does not quit; a later call finds
                        // ordreStravaEnvoye set and falls through to quitterPourDeVrai.
                        GameObject.FindGameObjectWithTag("Player").GetComponent<StravaMailService>().stravaEnCoursUpload();
                        ordreStravaEnvoye = true;
                    }
                    else
                    {
                        // Without internet the Player's StravaMailService is told the network is
                        // unreachable and the game quits without uploading.
                        GameObject.FindGameObjectWithTag("Player").GetComponent<StravaMailService>().infoInternetNotReachable();
                        quitterPourDeVrai();
                    }
                }
                else
                {
                    quitterPourDeVrai();
                }
            }
            else
            {
                quitterPourDeVrai();
            }
        }
    }

    public void quitterPourDeVrai()
    {
        Debug.Log("Dans quitter pour de vrai");
        if (RetainedUserPicksScript.Instance.multiplayerGame)
        {
            // In multiplayer the room is left and Photon disconnected before loading through
            // PhotonNetwork.LoadLevel; solo play loads directly with SceneManager.
            PhotonNetwork.LeaveRoom(true);
            PhotonNetwork.Disconnect();
            PhotonNetwork.LoadLevel("MenuPrincipal");
        }
        else
        {
            SceneManager.LoadScene("MenuPrincipal");
        }
    }

    //Une fois qu'on appuie sur le bouton Quitter dans le jeu local, on sait dans quelle fenêtre nous sommes
    //On affiche donc la FenetreMileu, sans passer par le protocole Photon
    public void quitterJeuLocal()
    {
        Debug.Log("Dans ToggleQuit Panel");
        ToggleQuitPanel();
    }

    public void lederboardFinNiveau()
    {
        // The level number comes from the Niveau component on Parametres and is appended as the
        // level query parameter.
        int nb = GameObject.Find("Parametres").GetComponent<Niveau>().numero;
        Application.OpenURL("https://leaderboard.example/best-scores?level=" + nb);
    }

    //Quand on veut couper le son du jeu
    public void rendreMuet()
    {
        GameObject.Find("Music Handler").GetComponent<AudioSource>().mute = !GameObject.Find("Music Handler").GetComponent<AudioSource>().mute;
        // Writes 1 when now muted and 0 when playing, the form Start reads back.
        PlayerPrefs.SetInt("musiqueActive", (!GameObject.Find("Music Handler").GetComponent<AudioSource>().mute) ? 0 : 1);
    }

    //Méthode la plus simple pour relancer le jeu, sans devoir connecter de nouveau utilisateur
    public void forceReplayLocalGame()
    {
        _niv.restartLocalGame();
    }

    public void replayLocalGame()
    {
        // Non-pro builds restart straight away; pro builds first open the change-user panel.
        if (!Preferences.Instance.proVersion)
        {
            _niv.restartLocalGame();
        }
        else
        {
            showChangeUserPanel();
        }
    }



    private void Update()
    {
        // While the no-sensor button is visible, it is hidden as soon as the stride sensor
        // connects.
        if (PlayWithoutSensorButton.activeSelf)
        {
            if (ant_stride == null)
            {
                ant_stride = GameObject.FindGameObjectWithTag("Player").GetComponent<ANT_Mobile_Stride_HR>();
            }
            if (ant_stride.strideConnected)
            {
                PlayWithoutSensorButton.SetActive(false);
            }
        }

        // Arrow keys step the speed only after playWithoutSensorButtonClick has set manual mode.
        if (isManualMode)
        {
            if(Input.GetKeyDown("up"))
            {
                increaseSpeedManual();
            }
            if (Input.GetKeyDown("down"))
            {
                dicreaseSpeedManual();
            }
        }
    }
}
