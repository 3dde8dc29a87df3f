// The "MenuPrincipal" scene: what its scene file holds for the scripts. "Interface" carries the menu's
// scripts and, under it, the panels (each with the Animator whose "Visible" bool the menu flips), the
// avatar, level and distance buttons and the named objects that the scripts find; "Settings" carries
// the settings scripts, "SensorManager" the sensor bridge. The default buttons that Enter presses hold
// their persistent listeners; the rest of the inspector is left to Engine.FillInspector's blanks.
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Builds the menu scene in code. Later steps read objects made by earlier ones (panels
        /// before their contents, the settings fields before the searches that share them), so the
        /// order inside Build matters.
        /// </summary>
        static class MenuScene
        {
            internal static void Build()
            {
                new GameObject("EventSystem").AddComponent<EventSystem>();
                GameObject ui = new GameObject("Interface");
                Transform root = ui.transform;
                MenuControl menu = ui.AddComponent<MenuControl>();
                NavigationMenuPrincipal nav = ui.AddComponent<NavigationMenuPrincipal>();
                ui.AddComponent<NiveauGoogle>();
                PlayerManager players = ui.AddComponent<PlayerManager>();
                ui.AddComponent<ClientManager>();
                // The club log-in's other script: it answers through MenuControl and NavigationMenuPrincipal, so it sits beside them.
                ui.AddComponent<ClientInGameManager>();
                ui.AddComponent<PUNMenu>();
                ui.AddComponent<MainMenuInput>();
                MainMenuGamePadController pad = ui.AddComponent<MainMenuGamePadController>();

                // The object carries the "Sensor" tag, set before its SensorManager is added.
                new GameObject("SensorManager") { tag = "Sensor" }.AddComponent<SensorManager>();

                // The panels: every GameObject field of MenuControl named *Panel/*Pannel, "Settings" among them.
                foreach (FieldInfo f in typeof(MenuControl).GetFields().Where(f => f.FieldType == typeof(GameObject) && f.Name.ToLowerInvariant().Contains("pan")))
                    f.SetValue(menu, Panel(f.Name == "settingsPanel" ? "Settings" : f.Name, root));
                Make<Text>("InfoText", menu.infoPanel.transform);
                menu.infoPanel.AddComponent<AfficheurPanel>();
                new GameObject("connectingToGoogle").transform.SetParent(menu.googleLoadingPanel.transform, false);
                Make<Text>("timePlayed", root);
                Make<Text>("dstParcourue", root);
                Make<Text>("CommentaireTordalor", root).gameObject.AddComponent<commentaireTordalor>();
                // The coins and bombs labels (NiveauGoogle.majAffichage), GetScore, the shop's price texts.
                ui.GetComponent<NiveauGoogle>().nbPieces = Make<Text>("nbPieces", root);
                ui.GetComponent<NiveauGoogle>().nbBombes = Make<Text>("nbBombes", root);
                Make<GetScore>("Score", root);
                // Each public Text field of MenuControl whose name starts with "google" gets a
                // text of the same name under the shop panel.
                foreach (FieldInfo f in typeof(MenuControl).GetFields().Where(f => f.FieldType == typeof(Text) && f.Name.StartsWith("google")))
                    f.SetValue(menu, Make<Text>(f.Name, menu.shoppingPanel.transform));
                menu.googleButton = Make<Text>("Google Sign In", root).gameObject;
                menu.userLed = Make<Image>("UserLed", root).gameObject;
                menu.clientLed = Make<Image>("ClientLed", root).gameObject;
                // Named sprites so that PrintChanges and "show" print a readable name when an
                // image switches to them.
                menu.redLed = new Sprite { name = "redLed" };
                menu.greenLed = new Sprite { name = "greenLed" };
                menu.running = new Sprite { name = "running" };
                menu.cycling = new Sprite { name = "cycling" };
                menu.sensorCheckNextButton = Make<Image>("SensorCheckNext", root).gameObject;
                menu.sensorCheckNextButton.AddComponent<Button>();
                menu.trainerResistanceSlider = Slider100("TrainerResistance", menu.trainerLevelPanel.transform, menu, "sliderTrainerResistanceOnValueChanged");
                menu.trainerMaxResistanceSlider = Slider100("TrainerMaxResistance", menu.trainerLevelPanel.transform, menu, "sliderMaxTrainerResistanceOnValueChanged");

                // The selection panel: avatars, levels (found by name), distances, padlocks and grey masks.
                Transform sel = menu.selectionPanel.transform;
                nav.spriteLocked = new Sprite { name = "locked" };
                nav.spriteUnlocked = new Sprite { name = "unlocked" };
                // Every public Image field of NavigationMenuPrincipal gets an object named after
                // the field, so "call" and "set" can reach it by that name.
                foreach (FieldInfo f in typeof(NavigationMenuPrincipal).GetFields().Where(f => f.FieldType == typeof(Image)))
                    f.SetValue(nav, Make<Image>(f.Name, sel));
                // Many numbers from 0, so the avatars are Avatar0 to Avatar13 and the padlocks
                // Padlock0 to Padlock7.
                nav.playerButtons = Many<Image>("Avatar", 14, sel).Select(i => i.gameObject).ToArray();
                nav.masquesGrisPlayer = Many<Image>("AvatarMask", 14, sel);
                nav.imageCadenasNiveau = Many<Image>("Padlock", 8, sel);
                nav.masquesGrisDistances = Many<Image>("DistanceMask", 8, sel);
                nav.texteNiveau = Many<Text>("DistanceLabel", 8, sel);
                // These are only created, never stored, because the scripts look them up by name.
                foreach (string level in new[] { "Track", "Steeple", "Trail", "Castle", "Space" }) Make<Image>(level, sel);
                // Every public GameObject field whose name starts with "d" becomes an Image object
                // of the same name.
                foreach (FieldInfo f in typeof(NavigationMenuPrincipal).GetFields().Where(f => f.FieldType == typeof(GameObject) && f.Name.StartsWith("d")))
                    f.SetValue(nav, Make<Image>(f.Name, sel).gameObject);
                nav.txtSelection = Make<Text>("TxtSelection", sel).gameObject;
                // Online: the start-delay buttons beside Play, and the rooms panel's entries (PUNMenu fills them from the lobby's list).
                Make<InfoStartButton>("Start1Min", sel);
                Make<InfoStartButton>("Start5Min", sel);
                // Five entries, Room1 to Room5, each with its own Button, Icon image and Text.
                for (int i = 1; i <= 5; i++)
                {
                    RoomJoiner room = Make<RoomJoiner>("Room" + i, menu.multiplayerRoomsPanel.transform);
                    room.bouton = room.gameObject.AddComponent<Button>();
                    room.icone = Make<Image>("Icon", room.transform);
                    room.texte = Make<Text>("Text", room.transform);
                }

                // The buttons that the menu selects and that Enter then presses, with their listeners.
                Button play = Wire("mainMenuSelectedButton", menu, root, (menu, "TogglePlaySoloPanel"));
                pad.firstButton = play;
                Wire("privacyPolicyDefaultButton", menu, menu.policyPanel.transform, (menu, "AcceptPolicy"));
                Wire("strideTypePanelDefaultButton", menu, menu.strideTypePanel.transform, (menu, "continueWithANT"));
                Wire("playerSelectionSelectedButton", menu, sel, (nav, "onPlayGame"));
                // Two listeners on one button run in the order they are added: the permission
                // request first, then hiding the panel.
                Wire("needLocationPermissionDefaultButton", menu, menu.locationPermissionPanel.transform, (nav, "askForLocationPermission"), (menu, "hideLocationPermissionPanel"));
                Wire("withoutSensorAskDefaultButton", menu, menu.withoutSensorAskPanel.transform, (nav, "playWithSensor"));
                Wire("quitterDefaultButton", menu, menu.quitterPanel.transform, (nav, "onQuitApp"));
                Wire("rateDefaultButton", menu, menu.ratePanel.transform, (menu, "rateAppClick"));
                Wire("trainerLevelDefaultButton", menu, menu.trainerLevelPanel.transform, (menu, "saveTrainerResistance"));
                Wire("downloadDefaultButton", menu, menu.downloadPanel.transform, (nav, "downloadNewVersion"));

                // The player log-in fields: Escape on a field moves to its button below, Enter logs in.
                Button logIn = Make<Button>("LogIn", menu.proLogInPanel.transform);
                players.pseudoLogInIF = Make<InputField>("Pseudo", menu.proLogInPanel.transform);
                players.passLogInIF = Make<InputField>("Password", menu.proLogInPanel.transform);
                SelectCustomButton pseudoNav = players.pseudoLogInIF.gameObject.AddComponent<SelectCustomButton>();
                SelectCustomButton passNav = players.passLogInIF.gameObject.AddComponent<SelectCustomButton>();
                // The password field moves down or right to LogIn and left to the pseudo field;
                // the pseudo field moves down to LogIn and right to the password field.
                pseudoNav.bottomButton = passNav.bottomButton = passNav.rightButton = logIn;
                pseudoNav.rightButton = players.passLogInIF;
                passNav.leftButton = players.pseudoLogInIF;
                menu.userLoginDefaultButtonAndroid = players.pseudoLogInIF;

                // The training selector: a panel a distance, one workout an intensity and distance.
                TrainingSelectorMenuControl trainings = menu.trainingSelectorPanel.AddComponent<TrainingSelectorMenuControl>();
                Transform tsp = menu.trainingSelectorPanel.transform;
                // A GameObject field becomes a panel; a TrainingSelector[] field becomes a
                // one-element array whose intensity is the digit in the field name's second
                // character, so a field named "s2" gives intensity 2 and the title "Intensity 2".
                foreach (FieldInfo f in typeof(TrainingSelectorMenuControl).GetFields())
                {
                    if (f.FieldType == typeof(GameObject)) f.SetValue(trainings, Panel(f.Name, tsp));
                    if (f.FieldType != typeof(TrainingSelector[])) continue;
                    TrainingSelector t = Make<Image>(f.Name, tsp).gameObject.AddComponent<TrainingSelector>();
                    t.intensityLevel = f.Name[1] - '0';
                    t.linkedTraining = t.intensityLevel;
                    t.titleTraining = "Intensity " + t.intensityLevel;
                    t.menuControlSelector = trainings;
                    f.SetValue(trainings, new[] { t });
                }
                // Six texts each, named TrainingSelected0 to 5 and TrainingComment0 to 5.
                trainings.commentaireBas = Many<Text>("TrainingSelected", 6, tsp);
                trainings.commentaireTraining = Many<Text>("TrainingComment", 6, tsp);
                // On Play the chosen intensity is saved first, then the game is launched.
                Button trainingPlay = Wire("trainingSelectorDefaultButton", menu, tsp, (trainings, "saveLastIntesity"), (nav, "launchGame"));
                trainings.playButton = trainingPlay.gameObject.AddComponent<SelectCustomButton>();
                trainings.backButton = Make<Button>("TrainingBack", tsp).gameObject.AddComponent<SelectCustomButton>();

                // "Settings": the settings scripts and their four pages, whose tabs open them when focused.
                GameObject settings = menu.settingsPanel;
                SettingsScript settingsScript = settings.AddComponent<SettingsScript>();
                SettingsMenuControl settingsMenu = settings.AddComponent<SettingsMenuControl>();
                settings.AddComponent<SettingsPanelDown>().settingsMenu = settingsMenu;
                settingsScript.menuC = menu;
                settingsScript.running = menu.runningMenuSettings = Make<Toggle>("Running", settings.transform);
                settingsScript.cycling = menu.cyclingMenuSettings = Make<Toggle>("Cycling", settings.transform);
                // One ToggleGroup over both toggles lets only one of Running and Cycling be on at
                // a time.
                settingsScript.running.group = settingsScript.cycling.group = settings.AddComponent<ToggleGroup>();
                // Both scripts share one dropdown, so a pick seen by one is seen by the other.
                settingsScript.strideTypeDropDown = settingsMenu.sensorTypeDropDown = Make<Dropdown>("SensorType", settings.transform);
                settingsMenu.sensorPanel = Panel("SensorPage", settings.transform);
                settingsMenu.hrflicPanel = Panel("HRFlicPage", settings.transform);
                settingsMenu.uploadPanel = Panel("UploadPage", settings.transform);
                settingsMenu.usersPanel = Panel("UsersPage", settings.transform);
                string[] tabs = { "SensorTab", "HRFlicTab", "UploadTab", "UsersTab" };
                for (int i = 0; i < tabs.Length; i++)
                {
                    SettingsMenuMove move = Make<Button>(tabs[i], settings.transform).gameObject.AddComponent<SettingsMenuMove>();
                    // Tabs are numbered from 1 in page order: 1 Sensor, 2 HRFlic, 3 Upload, 4
                    // Users.
                    move.type1 = i + 1;
                    move.settingsMenu = settingsMenu;
                }

                // The settings' fields, each named after its field, on its page (else on "Settings"); the ANT
                // statuses in the sensor help box are shown by both scripts. The sensor types in SettingsScript.majType's order.
                settingsScript.strideTypeDropDown.options.AddRange(new[] { "ANT+ Footpod", "Xiaomi MI 1 Band", "Xiaomi MI 2 Band", "Garmin Watch", "BLE Speed Sensor",
                    "ANT+ Power", "BLE Power", "All Bluetooth devices", "ANT+ FEC Trainer", "FTMS Bike", "FTMS Treadmill" }.Select(o => new Dropdown.OptionData(o)));
                settingsMenu.garminBox = Make<Image>("garminBox", settingsMenu.sensorPanel.transform).gameObject;
                settingsMenu.garminWatchAppButton = Make<Button>("garminWatchAppButton", settingsMenu.sensorPanel.transform).gameObject;
                // One Text object is stored in both scripts, so a status written by either shows
                // in the same place.
                settingsScript.ANTRadioSensorOk = settingsMenu.antRadioTextStatus = Make<Text>("antRadioTextStatus", settingsMenu.garminBox.transform);
                settingsScript.ANTUSBSensorOk = settingsMenu.antUSBTextStatus = Make<Text>("antUSBTextStatus", settingsMenu.garminBox.transform);
                settingsScript.ANTPluginSensorOk = settingsMenu.antPluginTextStatus = Make<Text>("antPluginTextStatus", settingsMenu.garminBox.transform);
                // pages[i] is the parent for the names in onPage[i]. The names are padded with
                // spaces so that Contains(" " + name + " ") matches only a whole name, never a
                // part of a longer one.
                GameObject[] pages = { settingsMenu.sensorPanel, settingsMenu.hrflicPanel, settingsMenu.uploadPanel, settingsMenu.usersPanel, menu.playerCreatePanel };
                string[] onPage = { " strideIDTxt ftpTxt labelFTP trainingModeOn trainingModeOff garminBoxText ", " HRIdTxt HROn HROff buttonIdTxt buttonName flicOn flicOff flicAppTextStatus ",
                    " mailAdressTxt mailAutoOn mailAutoOff stravaAutoOn stravaAutoOff ", " selectedPlayerText numberOfPlayerText mainFitnessIndicator askForPlayerSelectionOn askForPlayerSelectionOff ", " createPInputField " };
                foreach (Component c in new Component[] { settingsScript, settingsMenu })
                    foreach (FieldInfo f in c.GetType().GetFields().Where(f => f.GetValue(c) == null && (f.FieldType == typeof(Text) || f.FieldType.IsSubclassOf(typeof(Selectable)))))
                    {
                        int page = System.Array.FindIndex(onPage, names => names.Contains(" " + f.Name + " "));
                        // The GameObject constructor with a type adds that component, and
                        // GetComponent returns it for the field.
                        f.SetValue(c, new GameObject(f.Name, f.FieldType).GetComponent(f.FieldType));
                        ((Component)f.GetValue(c)).transform.SetParent(page < 0 ? settings.transform : pages[page].transform, false);
                    }

                // The sensor type picked shows its id or address and its help; the sensor search on "Settings", the Flic search on "Flic".
                settingsScript.strideTypeDropDown.onValueChanged.AddListener(v => Engine.Call(settingsScript, "majType", new object[0]));
                settingsScript.strideTypeDropDown.onValueChanged.AddListener(v => Engine.Call(settingsMenu, "majTextSensor", new object[0]));
                ANT_Search search = settings.AddComponent<ANT_Search>();
                // strideIDTxt and HRIdTxt exist only after the loop above, which is why the
                // searches are wired here; both stride fields share the same input.
                search.ifStride = search.strideIdInput = settingsScript.strideIDTxt;
                search.ifHR = settingsScript.HRIdTxt;
                search.dropdownmenu = settingsScript.strideTypeDropDown;
                settingsScript.flicObject = Make<Image>("Flic", settingsMenu.hrflicPanel.transform).gameObject;
                FlicSearch flic = settingsScript.flicObject.AddComponent<FlicSearch>();
                // buttonIdTxt and buttonName also come from that loop.
                flic.t1 = settingsScript.buttonIdTxt;
                flic.t2 = settingsScript.buttonName;
                menu.backGroundScanningPanel.AddComponent<BackgroundScanning>().settingsObject = settingsScript;

                // The AI levels 1 to 20 (the level in each button's text) and the four local players' selectors.
                settingsScript.AILevelSelectors = new Image[20];
                for (int i = 0; i < 20; i++)
                {
                    // The selector array holds each Image, and its AILevelSelector sits on the
                    // same object, named AILevel1 to AILevel20.
                    AILevelSelector ai = (settingsScript.AILevelSelectors[i] = Make<Image>("AILevel" + (i + 1), settingsMenu.usersPanel.transform)).gameObject.AddComponent<AILevelSelector>();
                    Make<Text>("Level", ai.transform).text = (i + 1).ToString();
                    ai.availableColor = Color.white;
                    ai.selectedColor = Color.blue;
                    ai.unavailableColor = Color.grey;
                }
                settingsScript.TableauPlayerSelector = new PlayerSelector[4];
                for (int i = 0; i < 4; i++)
                {
                    // Four selectors numbered 1 to 4 under the player selector panel, each with
                    // its name text and a fitness image holding its label.
                    PlayerSelector p = settingsScript.TableauPlayerSelector[i] = Make<Image>("PlayerSelector" + (i + 1), menu.playerSelectorPanel.transform).gameObject.AddComponent<PlayerSelector>();
                    p.playerNumber = i + 1;
                    p.settingsScript = settingsScript;
                    p.labelPlayer = Make<Text>("Name", p.transform);
                    p.fitnessLevelI = Make<Image>("FitnessLevel", p.transform);
                    p.fitnessLevelText = Make<Text>("FitnessLevelText", p.fitnessLevelI.transform);
                    p.availableColor = Color.white;
                    p.selectedColor = Color.blue;
                    p.unavailableColor = Color.grey;
                }
            }

            static T Make<T>(string name, Transform parent) where T : Component
            {
                GameObject go = new GameObject(name);
                // False keeps the new object's local position rather than its world position.
                go.transform.SetParent(parent, false);
                return go.AddComponent<T>();
            }

            static T[] Many<T>(string name, int n, Transform parent) where T : Component
            {
                return Enumerable.Range(0, n).Select(i => Make<T>(name + i, parent)).ToArray();
            }

            static GameObject Panel(string name, Transform parent)
            {
                // A panel is an object with only an Animator, whose "Visible" bool Commands
                // reports as shown or hidden.
                return Make<Animator>(name, parent).gameObject;
            }

            static Slider Slider100(string name, Transform parent, Component c, string method)
            {
                Slider s = Make<Slider>(name, parent);
                s.maxValue = 100;
                // The slider's value is not passed: the method is called by name with no arguments
                // on each change.
                s.onValueChanged.AddListener(v => Engine.Call(c, method, new object[0]));
                return s;
            }

            /// <summary>A MenuControl default button (the field's name), with the persistent listeners of its onClick.</summary>
            static Button Wire(string field, MenuControl menu, Transform parent, params (Component c, string method)[] listeners)
            {
                Button b = Make<Button>(field, parent);
                // The field is looked up by name among MenuControl's public instance fields, so
                // the name must match a field there.
                typeof(MenuControl).GetField(field).SetValue(menu, b);
                // foreach variables are new on each iteration, so each lambda calls its own
                // component and method.
                foreach ((Component c, string method) in listeners) b.onClick.AddListener(() => Engine.Call(c, method, new object[0]));
                return b;
            }
        }
    }
}
