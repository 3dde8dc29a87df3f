/*
 * Drives the settings screens of the menu scene through the test host, then loads a race to check
 * that saved values reach the running game. OpenSettings opens settings as their button does; with
 * restart false it reopens on the already loaded menu, which refills the fields from what was
 * saved. Set writes a SettingsScript field by name, and Save stores it without closing the panel,
 * while Sauvegarder also closes the settings panel. Race sets only type and distance, so sensor
 * type, ids and modes come solely from what the settings saved.
 */
using System;
using com.tordalor.bike.flicbuttonservice;
using com.tordalor.running.xiaomimiband;
using Leguar.DotMatrix;
using SA.Android.Content.Pm;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ANTHrReceiver = bike.tordalor.hrservice.ANTHrReceiver;

namespace Game.Tests
{
    /// <summary>Settings, sensor and Flic pairing (J23-J28), through the host's "Settings" objects, then the next race.</summary>
    public class SettingsTests : GameTest
    {
        static MenuControl Menu { get { return Find<MenuControl>("Interface"); } }
        static SettingsScript Settings { get { return Find<SettingsScript>("Settings"); } }
        static SettingsMenuControl Pages { get { return Find<SettingsMenuControl>("Settings"); } }
        static string Info { get { return Menu.infoPanel.GetComponentInChildren<Text>().text; } }
        static bool Shown(GameObject panel) { return panel.GetComponent<Animator>().GetBool("Visible"); }
        /// <summary>
        /// The host command takes the field name and a single value after it, so values cannot
        /// contain spaces.
        /// </summary>
        static void Set(string field, string value) { Do("set Settings SettingsScript." + field + " " + value); }
        static void Save() { Do("call Settings SettingsScript.SauvegarderSansPanel"); }

        /// <summary>The menu a second after start, the policy accepted, and the settings opened as their button does.</summary>
        static void OpenSettings(bool restart = true)
        {
            PlayerPrefs.SetInt("ArcadeRunningPolicy", 1);
            if (restart) Engine.LoadScene(Host.Scenes.Menu);
            // One second of menu start-up runs before the settings button is pressed.
            Run(1f);
            Do("call Interface MenuControl.PROCheckPreSettings");
        }

        /// <summary>The level that the menu then loads, with the settings saved.</summary>
        static Niveau Race(string type, string distance)
        {
            Preferences.Instance.levelType = type;
            Preferences.Instance.levelDistance = distance;
            Engine.LoadScene(type + distance);
            Run(0.1f);
            return Find<Niveau>("Parametres");
        }

        [Fact]
        public void J23_SettingsAreSavedAndRestoredAndTheInstalledAppsShown()
        {
            OpenSettings();
            Assert.True(Shown(Menu.settingsPanel) && Shown(Pages.sensorPanel));
            Assert.Equal("Select later while playing", Settings.strideIDTxt.text);
            Assert.Equal("OK", Pages.antRadioTextStatus.text);
            Assert.Equal("Not installed", Pages.antUSBTextStatus.text);
            Do("call Settings SettingsMenuControl.showHRFlicPanel");
            Assert.True(Shown(Pages.hrflicPanel) && !Shown(Pages.sensorPanel));
            Assert.Equal("Not installed", Pages.flicAppTextStatus.text);
            // The default of -1 separates a key never written from one written as 0.
            Assert.Equal(0, PlayerPrefs.GetInt("ArcadeFlicInstalled", -1));

            // The dropdown is set by its label here, and by index in other tests.
            Set("strideTypeDropDown", "ANT+ Footpod");
            foreach (string s in new[] { "strideIDTxt 4321", "HRIdTxt 777", "HROn 1", "mailAdressTxt me@example.org", "mailAutoOn 1", "stravaAutoOn 1", "trainingModeOn 0", "cycling 1", "ftpTxt 250" })
                Set(s.Split(' ')[0], s.Split(' ')[1]);
            Do("call Settings SettingsScript.Sauvegarder");
            Assert.False(Shown(Menu.settingsPanel));
            foreach (string k in new[] { "strideId 4321", "strideType 0", "HRId 777", "HRActive 1", "mailAuto 1", "stravaAuto 1", "isTrainingModeOn 0", "playingMode 1" })
                Assert.True(PlayerPrefs.GetInt(k.Split(' ')[0], -1) == int.Parse(k.Split(' ')[1]), k);
            Assert.Equal("me@example.org", PlayerPrefs.GetString("mailAdress"));
            Assert.Equal(250f, PlayerPrefs.GetFloat("FTPValue"));
            // Saving cycling as 1 also switches the current session into riding mode.
            Assert.True(Preferences.Instance.ridingMode);

            Set("strideIDTxt", "1");
            Set("mailAdressTxt", "");
            Set("mailAutoOn", "0");
            // The unsaved edits above are discarded when the settings reopen from the saved
            // values.
            OpenSettings(restart: false);
            Assert.Equal("4321", Settings.strideIDTxt.text);
            Assert.Equal("me@example.org", Settings.mailAdressTxt.text);
            // Because training was saved as off, the reopened page turns on the trainingModeOff
            // toggle.
            Assert.True(Settings.mailAutoOn.isOn && Settings.HROn.isOn && Settings.trainingModeOff.isOn);
            Assert.Equal("250", Settings.ftpTxt.text);
            NoScriptErrors();
        }

        [Fact]
        public void J24_AnAiLevelAboveTheFitnessLevelIsRefused()
        {
            OpenSettings();
            Do("call Settings SettingsMenuControl.showUsersPanel");
            Image[] levels = Settings.AILevelSelectors;
            Assert.Equal("3", Settings.mainFitnessIndicator.text);
            Do("call AILevel2 AILevelSelector.onClickAILevelButton");
            Assert.Equal(2, Settings.AILevel);
            // At fitness 3 the chosen level 2 is blue, levels 1 and 3 are white, and level 4 is
            // grey.
            Assert.Equal(new[] { Color.white, Color.blue, Color.white, Color.grey }, new[] { levels[0].color, levels[1].color, levels[2].color, levels[3].color });
            Do("call AILevel5 AILevelSelector.onClickAILevelButton");
            // Level 5 is refused, so the selection stays at 2.
            Assert.Equal(2, Settings.AILevel);
            Assert.Equal(Color.blue, levels[1].color);
            Do("call Settings SettingsScript.Sauvegarder");
            Assert.Equal(2, PlayerPrefs.GetInt("AILevel"));

            // Raising fitness to 5 lets level 5 be chosen after reopening.
            PlayerPrefs.SetInt("FitnessLevel", 5);
            OpenSettings(restart: false);
            Do("call AILevel5 AILevelSelector.onClickAILevelButton");
            Assert.Equal(5, Settings.AILevel);
            Assert.Equal(Color.blue, levels[4].color);
            Do("call Settings SettingsScript.Sauvegarder");
            Race("Track", "100");
            // Every rival in the next race carries the saved AI level.
            Assert.All(GameObject.FindGameObjectsWithTag("OtherPlayers"), ai => Assert.Equal(5, ai.GetComponent<AISpeedModifier>().ailevel));
            NoScriptErrors();
        }

        [Fact]
        public void J25_LocalPlayersAreCreatedAndEachBringsItsFitnessLevel()
        {
            OpenSettings();
            Do("call Interface MenuControl.showPlayerCreatePanel");
            foreach (string name in new[] { "Alice", "Bob" })
            {
                Set("createPInputField", name);
                Do("call Settings SettingsScript.createPlayer");
            }
            Assert.False(Shown(Menu.playerCreatePanel));
            Assert.Equal("2", Settings.numberOfPlayerText.text);
            // The most recently created player becomes the selected one.
            Assert.Equal("Bob", Settings.selectedPlayerText.text);
            Set("createPInputField", "Alice");
            Do("call Settings SettingsScript.createPlayer");
            Assert.Equal("Player already exists.", Info);
            Set("createPInputField", new string('x', 21));
            Do("call Settings SettingsScript.createPlayer");
            Assert.Equal("Your name needs to be less than 20 characters.", Info);
            // Neither refused name was stored, so the count stays at 2.
            Assert.Equal(2, PlayerPrefs.GetInt("numberOfPlayers"));

            // Selecting player 1 copies its stored fitness of 8 into FitnessLevel.
            PlayerPrefs.SetInt("FitnessLevel1", 8);
            Do("call Interface MenuControl.showPlayerSelectorPanel");
            Assert.Equal(new[] { "Alice", "Bob" }, new[] { Settings.TableauPlayerSelector[0].labelPlayer.text, Settings.TableauPlayerSelector[1].labelPlayer.text });
            Do("call PlayerSelector1 PlayerSelector.onclickPlayerSelector");
            Assert.False(Shown(Menu.playerSelectorPanel));
            Assert.Equal(1, PlayerPrefs.GetInt("selectedPlayer"));
            Assert.Equal(8, PlayerPrefs.GetInt("FitnessLevel"));
            Assert.Equal("8", Settings.mainFitnessIndicator.text);
            Assert.Equal("Alice", Settings.selectedPlayerText.text);
            // With only two players, the fourth selector opens the create panel instead and leaves
            // the selection at 1.
            Do("call PlayerSelector4 PlayerSelector.onclickPlayerSelector");
            Assert.True(Shown(Menu.playerCreatePanel));
            Assert.Equal(1, PlayerPrefs.GetInt("selectedPlayer"));
            NoScriptErrors();
        }

        [Fact]
        public void J26_AnAntFootPodAndStrapAreFoundSavedAndUsedInTheNextRace()
        {
            OpenSettings();
            Do("call Settings ANT_Search.wantToScan");
            Assert.True(Shown(Menu.sensorTypeSelectScanPanel));
            Do("call Settings ANT_Search.androidScanANTFootpod");
            Assert.False(Shown(Menu.sensorTypeSelectScanPanel));
            Do("call Settings ANT_Search.scannerHR");
            // The simulated scans report their ids after about a second and a half.
            Run(1.5f);
            Assert.Equal("12345", Settings.strideIDTxt.text);
            Assert.Equal("54321", Settings.HRIdTxt.text);
            Set("HROn", "1");
            Do("call Settings SettingsScript.Sauvegarder");
            Assert.Equal(12345, PlayerPrefs.GetInt("strideId"));
            Assert.Equal(54321, PlayerPrefs.GetInt("HRId"));

            Race("Track", "400");
            Assert.Equal(0, ANTHrReceiver.StrideType);
            Assert.Equal(12345, ANTHrReceiver.instance.numIdStride);
            Assert.Equal(54321, ANTHrReceiver.instance.numId);
            // The next race connects the saved foot pod and starts the strap.
            Assert.True(ANTHrReceiver.connected == 1 && ANTHrReceiver.HRStarted);

            // Back in the settings (the ANT receiver loaded for the saved foot pod), a sensor chosen later.
            OpenSettings();
            Do("call Settings ANT_Search.wantToScan");
            Do("call Settings ANT_Search.androidScanLater");
            Run(0.2f);
            // Choosing to pick a sensor later replaces the shown id with the "later" text.
            Assert.Equal("Select later while playing", Settings.strideIDTxt.text);
            NoScriptErrors();
        }

        [Fact]
        public void Rule_ABluetoothScanAsksForLocationThenItsAddressReachesTheRace()
        {
            OpenSettings();
            Do("call Settings ANT_Search.androidScanBluetooth");
            // The first Bluetooth scan only asks for location; the second, after permission, finds
            // the device.
            Assert.True(Shown(Menu.locationPermissionPanel));
            Do("call Interface NavigationMenuPrincipal.askForLocationPermission");
            Do("call Interface MenuControl.hideLocationPermissionPanel");
            Do("call Settings ANT_Search.androidScanBluetooth");
            Run(1.5f);
            Assert.Equal(SmartBandManager.FoundAddress, Settings.strideIDTxt.text);
            Save();
            // Bluetooth addresses are saved under btleGeneralAdress.
            Assert.Equal(SmartBandManager.FoundAddress, PlayerPrefs.GetString("btleGeneralAdress"));
            Race("Track", "400");
            Assert.Equal(SmartBandManager.FoundAddress, SmartBandManager.macAdress);
            Assert.Equal(1, SmartBandManager.connected);

            // An FTMS treadmill's address is read back under the key that the settings wrote.
            OpenSettings();
            Set("strideTypeDropDown", "FTMS Treadmill");
            Set("strideIDTxt", "AA:BB:CC:DD:EE:0F");
            Save();
            Race("Track", "400");
            // The treadmill type reaches the race as SmartBandManager type 10 with the saved
            // address.
            Assert.Equal(10, SmartBandManager.type);
            Assert.Equal("AA:BB:CC:DD:EE:0F", SmartBandManager.macAdress);
            Assert.Equal(1, SmartBandManager.connected);
            NoScriptErrors();
        }

        [Fact]
        public void Rule_AntScansNeedTheRadioAndPluginServices()
        {
            AN_PackageManager.UninstallForTest("com.dsi.ant.plugins.antplus");
            OpenSettings();
            Set("strideTypeDropDown", "ANT+ Footpod");
            // With the plugin service removed, its status reads "Not installed" and the foot pod
            // scan is refused.
            Assert.Equal("Not installed", Pages.antPluginTextStatus.text);
            Do("call Settings ANT_Search.androidScanANTFootpod");
            Assert.StartsWith("You absolutely need to install: ANT+ Plugin Service if you want to use Arcade Fitness", Info);
            AN_PackageManager.UninstallForTest("com.dsi.ant.service.socket");
            OpenSettings(restart: false);
            Set("strideTypeDropDown", "ANT+ Footpod");
            Do("call Settings ANT_Search.scannerHR");
            Assert.StartsWith("You absolutely need to install: ANT RADIO Service if you want to use Arcade Running with any ANT+ Heart Rate strap", Info);
            Run(1.5f);
            Assert.Equal("0", Settings.strideIDTxt.text);
            // Both refused scans leave the ids at "0".
            Assert.Equal("0", Settings.HRIdTxt.text);
            Set("strideTypeDropDown", "BLE Power");
            Do("call Settings ANT_Search.scannerHR");
            // A heart-rate scan is refused for a Bluetooth power sensor.
            Assert.StartsWith("Heart rate is only available with ANT+", Info);
            Run(0.2f);
            NoScriptErrors();
        }

        [Fact]
        public void Rule_EachSensorTypeKeepsItsOwnIdOrAddress()
        {
            OpenSettings();
            // One value per dropdown index from 0 to 10; the fourth exceeds the int range yet
            // still round-trips as text.
            string[] saved = { "101", "C4:00:00:00:00:01", "C4:00:00:00:00:02", "3860187438", "C4:00:00:00:00:04", "105",
                "C4:00:00:00:00:06", "C4:00:00:00:00:07", "108", "C4:00:00:00:00:09", "C4:00:00:00:00:0A" };
            for (int t = 0; t < saved.Length; t++)
            {
                Set("strideTypeDropDown", t.ToString());
                Set("strideIDTxt", saved[t]);
                Save();
            }
            OpenSettings();
            // Reopening shows the last saved type, index 10, and its value.
            Assert.Equal(saved[10], Settings.strideIDTxt.text);
            for (int t = 0; t < saved.Length; t++)
            {
                Set("strideTypeDropDown", t.ToString());
                // Switching the dropdown brings back the value saved for that type.
                Assert.Equal(saved[t], Settings.strideIDTxt.text);
            }
            Set("strideTypeDropDown", "1");
            // Index 1 shows its own help text in the same box.
            Assert.StartsWith("Use your Xiaomi MI smartband 1A, 1S or 2 to run on a treadmill and play Arcade Fitness.\nYou need", Pages.garminBoxText.text);
            NoScriptErrors();
        }

        [Fact]
        public void Rule_ABadIdOrAddressStopsTheSaveButABadStrapIdOnlyWarns()
        {
            OpenSettings();
            Set("strideTypeDropDown", "ANT+ Power");
            Set("strideIDTxt", "abc");
            Set("mailAdressTxt", "me@example.org");
            Save();
            Assert.StartsWith("WARNING : Invalid sensor ID.", Info);
            // A non-numeric ANT id aborts the whole save, so even the e-mail address is not
            // stored.
            Assert.Equal("", PlayerPrefs.GetString("mailAdress"));
            Set("strideTypeDropDown", "BLE Power");
            Set("strideIDTxt", "C4-7C-8D-6A-2B-10");
            Save();
            Assert.True(Shown(Menu.invalidMACPanel));
            // A dash-separated address opens the invalid-address panel and leaves strideType
            // unwritten.
            Assert.Equal(-1, PlayerPrefs.GetInt("strideType", -1));
            Set("strideTypeDropDown", "All Bluetooth devices");
            Set("strideIDTxt", "my treadmill");
            Set("HRIdTxt", "strap");
            Save();
            Assert.StartsWith("WARNING : Invalid HR ID.", Info);
            Assert.Equal("Select later while playing", PlayerPrefs.GetString("btleGeneralAdress"));
            Assert.Equal("me@example.org", PlayerPrefs.GetString("mailAdress"));
            // A free-text device name saves as the "later" text, and a bad strap id only warns
            // while the rest is saved.
            Assert.Equal(7, PlayerPrefs.GetInt("strideType"));
            NoScriptErrors();
        }

        [Fact]
        public void Rule_AClubKeepsItsOwnAntPowerAndTrainerIdsEverywhere()
        {
            OpenSettings();
            PlayerPrefs.SetInt("ANTPowerId", 1);
            PlayerPrefs.SetInt("ANTFECId", 2);
            Preferences.Instance.windowsClientLoggedIn = true;
            // A logged-in client with id 7 stores ANT ids under keys ending in 7 and leaves the
            // plain keys untouched.
            Preferences.Instance.tordalorClientId = 7;
            foreach (string s in new[] { "ANT+ Power 111", "ANT+ FEC Trainer 222" })
            {
                // The last four characters, a space and the three-digit id, are split from the
                // label.
                Set("strideTypeDropDown", s.Substring(0, s.Length - 4));
                Set("strideIDTxt", s.Substring(s.Length - 3));
                Save();
            }
            Assert.Equal(new[] { 111, 222, 1, 2 }, new[] { PlayerPrefs.GetInt("ANTPowerId7"), PlayerPrefs.GetInt("ANTFECId7"), PlayerPrefs.GetInt("ANTPowerId"), PlayerPrefs.GetInt("ANTFECId") });
            Race("Track", "400");
            // The race uses the trainer id, the type saved last.
            Assert.Equal(222, ANTHrReceiver.instance.numIdStride);

            OpenSettings();
            Assert.Equal("222", Settings.strideIDTxt.text);
            Set("strideTypeDropDown", "ANT+ Power");
            Assert.Equal("111", Settings.strideIDTxt.text);
            Do("call Interface MenuControl.majSensorCheckInfo");
            // The sensor check shows the client's trainer id, not the plain key's 2.
            Assert.Equal("222", Menu.sensorCheckId.text);
            Do("call SensorManager SensorManager.searchSensor");
            Run(1.5f);
            // A manual sensor search keeps that id.
            Assert.Equal(222, ANTHrReceiver.instance.numIdStride);
            NoScriptErrors();
        }

        [Fact]
        public void J27_TheFlicButtonPairsThenJumpsTurnsAndThrowsABomb()
        {
            OpenSettings();
            Do("call Settings SettingsMenuControl.showHRFlicPanel");
            Do("call Flic FlicSearch.grab");
            Run(1.5f);
            // The first grab finds nothing and leaves the id empty; the second finds the button.
            Assert.Equal("", Settings.buttonIdTxt.text);
            Do("call Flic FlicSearch.grab");
            Run(1.5f);
            Assert.Equal(FlicManageur.FoundAddress, Settings.buttonIdTxt.text);
            Assert.Equal(FlicManageur.FoundName, Settings.buttonName.text);
            Set("flicOn", "1");
            Do("call Settings SettingsScript.Sauvegarder");
            Assert.Equal(FlicManageur.FoundAddress, PlayerPrefs.GetString("flicButtonId"));
            Assert.Equal(1, PlayerPrefs.GetInt("flicButtonActive"));

            // One bomb is available, so a hold can throw it.
            Preferences.Instance.nbBombes = 1;
            Do("sensor 3");
            Niveau n = Race("Track", "400");
            // The race starts once the 10 s countdown ends, within 12 s.
            Assert.True(Engine.RunUntil(() => n.depart_donne, 12f));
            GameObject me = GameObject.FindWithTag("Player");
            Do("flic click");
            Run(0.1f);
            // A click jumps, a double click turns round, and a hold throws the bomb and uses it
            // up.
            Assert.True(me.transform.position.y > 1.5f, "jumps");
            Run(2f);
            float before = me.GetComponent<PlayerExtras>().distanceParcourue;
            Do("flic double");
            Run(1f);
            Assert.True(me.GetComponent<PlayerExtras>().distanceParcourue < before, "turned round");
            Do("flic hold");
            Run(0.1f);
            Assert.Equal(0, Preferences.Instance.nbBombes);
            Assert.NotNull(GameObject.Find("petard(Clone)"));
            NoScriptErrors();
        }

        [Fact]
        public void Rule_FlicSearchConnectsToTheSavedButton()
        {
            PlayerPrefs.SetString("flicButtonId", "80:E4:DA:70:99:99");
            PlayerPrefs.SetInt("strideType", 0);
            OpenSettings();
            Do("call Flic FlicSearch.grab");
            Run(1.5f);
            // A grab first points the manager at the found button.
            Assert.Equal(FlicManageur.FoundAddress, FlicManageur.buttonId);
            Do("call Flic FlicSearch.connectToBoutonAvecAdresse");
            // Connecting by address switches it to the id saved in PlayerPrefs.
            Assert.Equal("80:E4:DA:70:99:99", FlicManageur.buttonId);
            NoScriptErrors();
        }

        [Fact]
        public void J28_TheTrackBoardsBlinkTheDistanceToGo()
        {
            Race("Track", "10000");
            DotMatrix board = Find<DotMatrix>("DistanceBoard");
            SpriteRenderer led = Find<SpriteRenderer>("LEDBoard");
            // The board shows text for half a second and blank for the next half; each check falls
            // a quarter second into a phase.
            foreach (string shown in new[] { "5k to go", "", "5k to go" })
            {
                Run(0.25f);
                Assert.Equal(shown, board.CurrentText);
                Assert.Equal(shown == "" ? "LEDBlank" : "LEDText", led.sprite.name);
                Run(0.25f);
            }
            Preferences.Instance.ridingMode = true;
            Race("Track", "10000");
            Run(0.1f);
            // In riding mode the same level shows "12.5k to go".
            Assert.Equal("12.5k to go", Find<DotMatrix>("DistanceBoard").CurrentText);
            NoScriptErrors();
        }
    }
}
