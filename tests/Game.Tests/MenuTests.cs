/*
 * Drives the main menu scene the way a player would, through handler calls, key presses and
 * selectable focus, then checks panel visibility, Preferences, PlayerPrefs and the UI texts. Start
 * loads the menu and runs a second so that sign-in, ANT detection, billing and the save read have
 * finished. Tests pass policyAccepted false when the policy flow itself is under test. A panel
 * counts as shown when its Animator's "Visible" bool is set. The Rule_ tests call the static
 * Preferences checks directly to pin down the unlock and multiplayer rules without a scene.
 */
using System;
using System.Linq;
using SA.Android.Vending.Billing;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The main menu's jobs (J1-J11), driven through the host's "MenuPrincipal" scene as a player drives them.</summary>
    public class MenuTests : GameTest
    {
        /// <summary>
        /// Both menu components live on the "Interface" object, looked up again on every access so
        /// that each test reads the current scene.
        /// </summary>
        MenuControl Menu { get { return Find<MenuControl>("Interface"); } }
        NavigationMenuPrincipal Nav { get { return Find<NavigationMenuPrincipal>("Interface"); } }
        static Preferences Prefs { get { return Preferences.Instance; } }

        /// <summary>The menu loaded and signed in (the saved game read), as a player finds it a second after start.</summary>
        void Start(bool policyAccepted = true)
        {
            if (policyAccepted) PlayerPrefs.SetInt("ArcadeRunningPolicy", 1);
            Engine.LoadScene(Host.Scenes.Menu);
            // One second is enough for the silent sign-in, the billing connection and the save
            // read to finish.
            Run(1f);
        }

        static void Call(string handler) { Do("call Interface " + handler); }

        static bool Shown(GameObject panel) { return panel.GetComponent<Animator>().GetBool("Visible"); }

        /// <summary>
        /// The text of the info toast, where refusals and confirmations appear.
        /// </summary>
        string Info { get { return Menu.infoPanel.GetComponentInChildren<Text>().text; } }

        /// <summary>
        /// The selectable that has keyboard focus, used by the key-navigation tests.
        /// </summary>
        static GameObject Selected { get { return EventSystem.current.currentSelectedGameObject; } }

        [Fact]
        public void J1_StartShowsThePolicyFindsAntSignsInAndConnectsBilling()
        {
            Start(policyAccepted: false);
            // With the policy not yet accepted, the menu opens on the policy panel.
            Assert.True(Shown(Menu.policyPanel));
            // Start records that the ANT radio and plugin services are installed, and the ANT gate
            // in the play flow reads these flags.
            Assert.Equal(1, PlayerPrefs.GetInt("ArcadeANTRadioInstalled", 0));
            Assert.Equal(1, PlayerPrefs.GetInt("ArcadeANTPluginInstalled", 0));
            Assert.True(Logged("Silently signed in! Welcome Player"));
            Assert.True(Prefs.googleConnected && Prefs.savedGameLoaded);
            // A green LED sprite on the client indicator marks a signed-in player.
            Assert.Same(Menu.greenLed, Menu.clientLed.GetComponent<Image>().sprite);
            // All twelve store products are listed, and nothing is owned, so no paid flag is set.
            Assert.Equal(12, AN_Billing.Inventory.Products.Count);
            Assert.Empty(AN_Billing.Inventory.Purchases);
            Assert.False(Prefs.licencePurchased || Prefs.bullUnlocked || Prefs.proVersion);
            NoScriptErrors();
        }

        [Fact]
        public void J2_SelectionAndShopWaitForThePolicy()
        {
            Start(policyAccepted: false);
            Call("MenuControl.DeclinePolicy");
            // Declining writes 0, distinct from the -1 default, so a refusal is remembered.
            Assert.Equal(0, PlayerPrefs.GetInt("ArcadeRunningPolicy", -1));
            Assert.False(Shown(Menu.policyPanel));
            // Both the play and shop buttons must bounce back to the policy panel while the policy
            // is unaccepted.
            Call("MenuControl.TogglePlaySoloPanel");
            Call("MenuControl.showShoppingsPanel");
            Assert.True(Shown(Menu.policyPanel));
            Assert.Equal("You need to accept our Policy before playing.", Info);
            Assert.False(Shown(Menu.selectionPanel) || Shown(Menu.strideTypePanel) || Shown(Menu.shoppingPanel));
            Call("MenuControl.AcceptPolicy");
            Assert.Equal(1, PlayerPrefs.GetInt("ArcadeRunningPolicy", 0));
            Call("MenuControl.showShoppingsPanel");
            Assert.True(Shown(Menu.shoppingPanel));
            // The shop shows prices from billing, here in euros.
            Assert.Contains("EUR", Menu.googleFullVersionText.text);
            NoScriptErrors();
        }

        [Fact]
        public void J3_FreeAvatarsAreChosenLockedOnesSaySo()
        {
            Start();
            Call("NavigationMenuPrincipal.selectCow");
            // Cow is avatar index 2 and its button sits at playerButtons[1]. The previous button
            // turns grey.
            Assert.Equal(2, Prefs.joueurChoisi);
            Assert.Equal(Prefs.CouleurBleu, Nav.playerButtons[1].GetComponent<Image>().color);
            Assert.Equal(Prefs.CouleurGris, Nav.playerButtons[0].GetComponent<Image>().color);
            Assert.StartsWith("Selected : Betty on Steeple", Nav.txtSelection.GetComponent<Text>().text);
            Call("NavigationMenuPrincipal.selectHorse");
            // The horse is locked until the total distance reaches a marathon. The toast says how
            // to earn it.
            Assert.Equal("Run a marathon in total distance to unlock Juny", Info);
            Call("NavigationMenuPrincipal.selectBull");
            // The bull is sold, not earned: selecting it opens the buy panel and leaves the
            // current avatar selected.
            Assert.True(Shown(Menu.buyJasonPanel));
            Assert.Equal(2, Prefs.joueurChoisi);
            Call("NiveauGoogle.purchaseJason");
            Assert.StartsWith("Purchase failed", Info);
            // The purchase is refused, so the bull stays locked.
            Assert.False(Prefs.bullUnlocked);
            NoScriptErrors();
        }

        [Fact]
        public void J4_LevelsAndDistancesFollowTheFreeList()
        {
            Start();
            Call("NavigationMenuPrincipal.selectTrack");
            Call("NavigationMenuPrincipal.select2000");
            Assert.Equal("Track", Prefs.levelType);
            Assert.Equal("2000", Prefs.levelDistance);
            Assert.Equal("Selected : Bob on Track level for 2000 m", Nav.txtSelection.GetComponent<Text>().text);
            Assert.Equal(Prefs.CouleurBleu, GameObject.Find("Track").GetComponent<Image>().color);
            // The selected level type and distance buttons turn blue.
            Assert.Equal(Prefs.CouleurBleu, Nav.d2000.GetComponent<Image>().color);
            // Without a licence, lock image 3 is open and image 4 is locked.
            Assert.Same(Nav.spriteUnlocked, Nav.imageCadenasNiveau[3].sprite);
            Assert.Same(Nav.spriteLocked, Nav.imageCadenasNiveau[4].sprite);
            // A locked distance is refused, and the previous distance stays selected.
            Call("NavigationMenuPrincipal.select5000");
            Assert.Equal("2000", Prefs.levelDistance);
            Assert.StartsWith("Item is locked", Info);
            Call("NavigationMenuPrincipal.selectCastle");
            // Switching type falls back to a distance that type allows, here 400.
            Assert.Equal("400", Prefs.levelDistance);
            Assert.Same(Nav.spriteLocked, Nav.imageCadenasNiveau[2].sprite);
            NoScriptErrors();
        }

        [Fact]
        public void J4_TheFullLicenceUnlocksMoreButNotTheMarathons()
        {
            // An owned full_version purchase sets licencePurchased once billing connects.
            AN_Billing.AddOwnedPurchaseForTest("full_version", AN_ProductType.inapp);
            Start();
            Assert.True(Prefs.licencePurchased);
            Call("NavigationMenuPrincipal.selectTrack");
            Call("NavigationMenuPrincipal.select5000");
            Assert.Equal("5000", Prefs.levelDistance);
            // With the licence, every distance lock shows as open.
            Assert.All(Nav.imageCadenasNiveau, i => Assert.Same(Nav.spriteUnlocked, i.sprite));
            // Even with a licence, the half-marathon distance is refused as under development.
            Call("NavigationMenuPrincipal.select21097");
            Assert.Equal("5000", Prefs.levelDistance);
            Assert.Equal("Level is currently under development !", Info);
            NoScriptErrors();
        }

        [Fact]
        public void J5_CyclingRelabelsTheDistancesAndConvertsTheFtp()
        {
            Start();
            SettingsScript settings = Find<SettingsScript>("Settings");
            // In running mode the FTP field shows 180 converted by powerToSpeed, compared to two
            // decimals.
            Assert.Equal(Preferences.powerToSpeed(180f), float.Parse(settings.ftpTxt.text), 2);
            Call("MenuControl.switchPlayingMode");
            // Cycling mode is saved as playingMode 1. The distance labels switch to cycling
            // values, and the FTP shows 180 again.
            Assert.True(Prefs.ridingMode);
            Assert.Equal(1, PlayerPrefs.GetInt("playingMode", 0));
            Assert.Same(Menu.cycling, Menu.iconePlayingMode.sprite);
            Assert.Equal("250m", Nav.texteNiveau[0].text);
            Assert.Equal("Selected : Bob on Steeple level for 1k", Nav.txtSelection.GetComponent<Text>().text);
            Assert.Equal(180f, float.Parse(settings.ftpTxt.text), 1);
            // Setting the settings toggle to running makes the next toggle handler switch back.
            Do("set Interface MenuControl.runningMenuSettings 1");
            Call("MenuControl.switchPlayingModeForToggleCheckBox");
            Assert.False(Prefs.ridingMode);
            Assert.Equal(0, PlayerPrefs.GetInt("playingMode", 1));
            Assert.Same(Menu.running, Menu.iconePlayingMode.sprite);
            Assert.Equal("100", Nav.texteNiveau[0].text);
            NoScriptErrors();
        }

        [Fact]
        public void J5_TheSettingsCheckBoxesConvertTheFtpOnceAChange()
        {
            PlayerPrefs.SetInt("playingMode", 1);
            Start();
            SettingsScript settings = Find<SettingsScript>("Settings");
            Assert.Equal(180f, float.Parse(settings.ftpTxt.text), 1);
            // Sets the running check box from cycling mode. Calling the handler twice still
            // converts the FTP only once, because only a real mode change converts.
            Do("set Settings SettingsScript.running 1");
            Assert.False(settings.cycling.isOn);
            Call("MenuControl.switchPlayingModeForToggleCheckBox");
            Call("MenuControl.switchPlayingModeForToggleCheckBox");
            Assert.False(Prefs.ridingMode);
            Assert.Equal(Preferences.powerToSpeed(180f), float.Parse(settings.ftpTxt.text), 2);
            // Saving stores the mode and keeps the FTP value in its stored form, 180.
            Do("call Settings SettingsScript.Sauvegarder");
            Assert.Equal(0, PlayerPrefs.GetInt("playingMode", 1));
            Assert.Equal(180f, PlayerPrefs.GetFloat("FTPValue", 0f), 0);
            NoScriptErrors();
        }

        [Fact]
        public void J6_PlaySoloGoesThroughTheChecksToTheLevelLoad()
        {
            Start();
            Call("MenuControl.TogglePlaySoloPanel");
            Assert.True(Shown(Menu.strideTypePanel));
            Call("MenuControl.continueWithANT");
            Assert.True(Shown(Menu.selectionPanel));
            // Picks an avatar, a level and a distance, then plays. The first play stops at the
            // location permission panel.
            foreach (string pick in new[] { "selectCow", "selectTrack", "select1000", "onPlayGame" }) Call("NavigationMenuPrincipal." + pick);
            Assert.True(Shown(Menu.locationPermissionPanel));
            Call("NavigationMenuPrincipal.askForLocationPermission");
            Call("MenuControl.hideLocationPermissionPanel");
            // With the permission asked, playing again moves on to the training selector for 1000
            // m.
            Call("NavigationMenuPrincipal.onPlayGame");
            TrainingSelectorMenuControl trainings = Menu.trainingSelectorPanel.GetComponent<TrainingSelectorMenuControl>();
            Assert.True(Shown(Menu.trainingSelectorPanel) && Shown(trainings.trainings1000Panel));
            Assert.StartsWith("Selected : Intensity", trainings.commentaireBas[2].text);
            // Launching asks about the sensor, and answering with a sensor shows the loading panel
            // and logs the level start.
            Call("NavigationMenuPrincipal.launchGame");
            Assert.True(Shown(Menu.withoutSensorAskPanel));
            Call("NavigationMenuPrincipal.playWithSensor");
            Assert.True(Shown(Menu.loadingGamePanel));
            Assert.True(Logged("LogLevelStart Track1000"));
            NoScriptErrors();
            Run(0.5f);
            // The level scene may not exist in the host. The log line proves the load was
            // requested either way.
            Assert.True(Engine.ActiveScene == "Track1000" || Logged("Scene 'Track1000' couldn't be loaded"));
        }

        [Fact]
        public void J6_AnAntPlayerNeedsItsServicesThenSkipsTrainingAndQuestions()
        {
            // Preset settings, an ANT foot pod and training off, so play skips the stride,
            // training, sensor and permission panels.
            PlayerPrefs.SetInt("ArcadeRunningSettings", 1);
            PlayerPrefs.SetInt("strideType", 0);
            PlayerPrefs.SetInt("isTrainingModeOn", 0);
            Start();
            // With the plugin flag cleared after start, the play button demands the ANT+ service
            // and opens nothing.
            PlayerPrefs.SetInt("ArcadeANTPluginInstalled", 0);
            Call("MenuControl.TogglePlaySoloPanel");
            Assert.StartsWith("You absolutely need to install: ANT+ Plugin Service", Info);
            Assert.False(Shown(Menu.selectionPanel));
            PlayerPrefs.SetInt("ArcadeANTPluginInstalled", 1);
            Call("MenuControl.TogglePlaySoloPanel");
            Assert.True(Shown(Menu.selectionPanel));
            Call("NavigationMenuPrincipal.onPlayGame");
            Assert.True(Shown(Menu.loadingGamePanel));
            Assert.False(Shown(Menu.trainingSelectorPanel) || Shown(Menu.withoutSensorAskPanel) || Shown(Menu.locationPermissionPanel));
            // With no choice made, the default level and distance are Track and 100.
            Assert.True(Logged("LogLevelStart Track100"));
            NoScriptErrors();
        }

        [Fact]
        public void J7_EscapeLeavesAFieldThenClosesWhatIsOpenElseAsksToQuit()
        {
            Start(policyAccepted: false);
            // Extra time lets the log-in panel take focus on its pseudo field.
            Run(0.5f);
            PlayerManager players = Find<PlayerManager>("Interface");
            Assert.Same(players.pseudoLogInIF.gameObject, Selected);
            Do("key Tab");
            Assert.Same(players.passLogInIF.gameObject, Selected);
            // The first Escape only leaves the text field. Focus moves to the LogIn button, and
            // the panel stays open.
            Do("key Escape");
            Run(1f);
            Assert.Equal("LogIn", Selected.name);
            Assert.True(Shown(Menu.proLogInPanel));
            Call("NavigationMenuPrincipal.selectBull");
            Call("MenuControl.showGarminWatchPanel");
            Call("MenuControl.showShareMailPanel");
            Call("MenuControl.showShareMailPanel");
            // One Escape closes every open panel at once, without opening the quit prompt.
            Do("key Escape");
            GameObject[] panels = { Menu.proLogInPanel, Menu.policyPanel, Menu.buyJasonPanel, Menu.garminWatchPanel, Menu.shareMailPanel };
            Assert.All(panels, p => Assert.False(Shown(p), p.name));
            Assert.False(Shown(Menu.quitterPanel));
            // With nothing open, Escape asks to quit, and Escape again dismisses the question.
            Do("key Escape");
            Assert.True(Shown(Menu.quitterPanel));
            Do("key Escape");
            Assert.False(Shown(Menu.quitterPanel));
            Call("MenuControl.showGarminWatchPanel");
            Call("MenuControl.clickYesGarmin");
            Assert.False(Shown(Menu.garminWatchPanel));
            // Answering yes on the watch panel closes it and stores 2 in nbGarminWarning.
            Assert.Equal(2, PlayerPrefs.GetInt("nbGarminWarning", 0));
            NoScriptErrors();
        }

        [Fact]
        public void J7_ArrowsScrollThePolicyAndEnterPressesTheFocusedButton()
        {
            // Loaded without accepting the policy, so the keys act on the policy panel.
            Engine.LoadScene(Host.Scenes.Menu);
            Run(0.1f);
            Scrollbar policy = Find<MainMenuInput>("Interface")._policyScroll;
            Do("key UpArrow");
            Do("key UpArrow");
            Do("key DownArrow");
            // Arrow keys move the policy scrollbar. Two up and one down leave it at 0.1.
            Assert.Equal(0.1f, policy.value, 3);
            Assert.Same(Menu.mainMenuSelectedButton.gameObject, Selected);
            // Return presses the focused menu button, which the unaccepted policy refuses.
            Do("key Return");
            Assert.Equal("You need to accept our Policy before playing.", Info);
            // After six seconds focus moves to the policy's default button, and Return then
            // accepts.
            Run(6f);
            Assert.Same(Menu.privacyPolicyDefaultButton.gameObject, Selected);
            Do("key Return");
            Assert.Equal(1, PlayerPrefs.GetInt("ArcadeRunningPolicy", 0));
            Assert.False(Shown(Menu.policyPanel));
            NoScriptErrors();
        }

        [Fact]
        public void J7_SettingsPagesOpenWhereTheFocusGoes()
        {
            Start();
            Call("MenuControl.PROCheckPreSettings");
            SettingsMenuControl settings = Find<SettingsMenuControl>("Settings");
            Assert.True(Shown(Menu.settingsPanel) && Shown(settings.sensorPanel));
            // Selecting a tab opens its page and closes the previous one.
            Do("call UsersTab Button.Select");
            Assert.True(Shown(settings.usersPanel));
            Assert.False(Shown(settings.sensorPanel));
            // A click on empty space leaves nothing selected: the down key opens nothing.
            EventSystem.current.SetSelectedGameObject(null);
            Do("key DownArrow");
            Assert.True(Shown(settings.usersPanel));
            Do("call HRFlicDefaultSelectable Selectable.Select");
            // The down key opens the page of the focused selectable. With no selection it leaves
            // the page as it is.
            Do("key DownArrow");
            Assert.True(Shown(settings.hrflicPanel));
            Assert.False(Shown(settings.usersPanel));
            NoScriptErrors();
        }

        [Fact]
        public void J7_AToastShowsForItsTimeThenHides()
        {
            Start();
            Call("MenuControl.clickMAJSensorButton");
            Assert.True(Shown(Menu.infoPanel));
            Assert.Equal("Info updated", Info);
            // The toast is still visible at 0.8 s and hidden by 1.2 s, so its time lies between
            // the two.
            Run(0.8f);
            Assert.True(Shown(Menu.infoPanel));
            Run(0.4f);
            Assert.False(Shown(Menu.infoPanel));
        }

        [Fact]
        public void J8_TheProLockAsksItsPasswordForSettingsAndSignOut()
        {
            // An owned PRO subscription turns PRO on, which the lock feature requires.
            AN_Billing.AddOwnedPurchaseForTest("pro_2_subscription", AN_ProductType.subs);
            Start();
            Assert.True(Prefs.proVersion);
            Do("set Interface MenuControl.PROConfigurationPassInput abc");
            Do("set Interface MenuControl.PROConfigurationPassRepeat abd");
            Call("MenuControl.savePROConfigurationLockSettings");
            Assert.Equal("Both Passwords needs to be the same.", Info);
            // A mismatch clears the first password field and saves nothing.
            Assert.Equal("", Menu.PROConfigurationPassInput.text);
            Do("set Interface MenuControl.PROConfigurationPassInput abc");
            Do("set Interface MenuControl.PROConfigurationPassRepeat abc");
            Call("MenuControl.savePROConfigurationLockSettings");
            // Matching passwords enable the lock, store the password and mark the lock as asked.
            Assert.Equal(1, PlayerPrefs.GetInt("PROConfigurationLock", 0));
            Assert.Equal("abc", PlayerPrefs.GetString("PROLockPassword", ""));
            Assert.Equal(1, PlayerPrefs.GetInt("PROLockAsked", 0));
            // With the lock on, settings open only after the password. A wrong one shows "Wrong
            // password".
            Call("MenuControl.PROCheckPreSettings");
            Assert.True(Shown(Menu.PROSettingsPassPanel));
            Assert.False(Shown(Menu.settingsPanel));
            Do("set Interface MenuControl.PROSettingsPass abd");
            Call("MenuControl.PROSettingsPassSend");
            Assert.Equal("Wrong password", Info);
            Do("set Interface MenuControl.PROSettingsPass abc");
            Call("MenuControl.PROSettingsPassSend");
            Assert.True(Shown(Menu.settingsPanel));
            Assert.False(Shown(Menu.PROSettingsPassPanel));
            // Sign-out is also locked: the player stays connected until the password is sent.
            Call("NavigationMenuPrincipal.onPreSignOut");
            Assert.True(Shown(Menu.PROLogoutPassPanel));
            Assert.True(Prefs.googleConnected);
            Do("set Interface MenuControl.PROLogoutPass abc");
            Call("MenuControl.PROLogoutPassSend");
            Assert.False(Prefs.googleConnected);
            NoScriptErrors();
        }

        [Fact]
        public void J8_TwentyOnePressesResetTheProLock()
        {
            AN_Billing.AddOwnedPurchaseForTest("pro_2_subscription", AN_ProductType.subs);
            PlayerPrefs.SetInt("PROConfigurationLock", 1);
            PlayerPrefs.SetString("PROLockPassword", "abc");
            Start();
            // Twenty presses leave the lock in place. The reset happens on the twenty-first.
            for (int i = 0; i < 20; i++) Call("MenuControl.resetPROConfigurationSettings");
            Assert.Equal(1, PlayerPrefs.GetInt("PROConfigurationLock", 0));
            Call("MenuControl.resetPROConfigurationSettings");
            Assert.Equal(0, PlayerPrefs.GetInt("PROConfigurationLock", 1));
            // The reset clears both the lock flag and the stored password.
            Assert.Equal("", PlayerPrefs.GetString("PROLockPassword", "x"));
            Assert.Equal("PRO password settings have been reset...", Info);
        }

        [Fact]
        public void J9_TheTrainerRangeStepsStaysInOrderAndIsSaved()
        {
            Start();
            Call("MenuControl.showTrainerLevelPanel");
            // One step raises the resistance to 30 %. Three steps of the maximum reach 100.
            Call("MenuControl.increaseTrainerResistance");
            Assert.Equal("30 % of trainer resistance", Menu.trainerResistanceText.text);
            for (int i = 0; i < 3; i++) Call("MenuControl.increaseMaxTrainerResistance");
            Assert.Equal(100f, Menu.trainerMaxResistanceSlider.value);
            // Nine decreases stop at 30, the current resistance, so the maximum never falls below
            // it.
            for (int i = 0; i < 9; i++) Call("MenuControl.decreaseMaxTrainerResistance");
            Assert.Equal(30f, Menu.trainerMaxResistanceLevel);
            Do("set Interface MenuControl.trainerResistanceSlider 25");
            Assert.Equal(25f, Menu.trainerResistanceLevel);
            // Saving closes the panel and stores both values as the trainer defaults.
            Call("MenuControl.saveTrainerResistance");
            Assert.False(Shown(Menu.trainerLevelPanel));
            Assert.Equal(25f, PlayerPrefs.GetFloat("defaultResistanceTrainer", 0));
            Assert.Equal(30f, PlayerPrefs.GetFloat("defaultMaxResistanceTrainer", 0));
            NoScriptErrors();
        }

        [Fact]
        public void J10_TheRatePromptComesAfterFiveKmUntilAnswered()
        {
            Start();
            // More than 5 km in total brings up the rate prompt.
            Prefs.dstParcourue = 6000;
            Call("NiveauGoogle.checkAffichageRateApp");
            Assert.True(Shown(Menu.ratePanel));
            // Skipping sets the 5 km flag, so the same check no longer shows the prompt.
            Call("MenuControl.skiprateAppClick");
            Call("NiveauGoogle.checkAffichageRateApp");
            Assert.False(Shown(Menu.ratePanel));
            Assert.Equal(1, PlayerPrefs.GetInt("5kparcourusRate", 0));
            // A larger distance brings the prompt back once more.
            Prefs.dstParcourue = 16000;
            Call("NiveauGoogle.checkAffichageRateApp");
            Assert.True(Shown(Menu.ratePanel));
            // Rating opens the store page and sets the second flag, after which the prompt never
            // returns.
            Call("MenuControl.rateAppClick");
            Assert.False(Shown(Menu.ratePanel));
            Assert.Contains("market://details?id=com.tordalor.arcade.running", Engine.OpenedUrls);
            Assert.Equal(1, PlayerPrefs.GetInt("30kparcourusRate", 0));
            Call("NiveauGoogle.checkAffichageRateApp");
            Assert.False(Shown(Menu.ratePanel));
        }

        [Fact]
        public void J10_LinksOpenTheirPagesAndQuitEndsTheGame()
        {
            Start();
            foreach (string link in new[] { "NavigationMenuPrincipal.onFacebookPageLoad", "NavigationMenuPrincipal.onDiscordPageLoad",
                "NavigationMenuPrincipal.onStravaPageLoad", "NavigationMenuPrincipal.onInfo", "MenuControl.openFlicWebsite", "MenuControl.GarminClickNo", "MenuControl.FacebookClick",
                "MenuControl.TwitterClick", "MenuControl.YoutubeClick", "MenuControl.WebsiteClick" })
                Call(link);
            // Each link handler must open its own page, in call order, and GarminClickNo opens the
            // watch app page.
            Assert.Equal(new[] { "fb://page/PAGE_ID", "https://discord.gg/INVITE_CODE", "https://www.strava.com/clubs/arcade-fitness-cycling",
                "https://tordalor.example/arcade-running-howto", "https://flic.io", "https://apps.garmin.com/us-US/apps/5dac2183-eedc-4a42-9814-01f59bca31a2",
                "https://www.facebook.com/gamestrapui/", "https://twitter.com/EmeralDigEnt", "https://www.youtube.com/channel/UC8b_9eMveC6W0hl5RJkCvyQ",
                "http://gamestrapui.emerald-digital.com" },
                Engine.OpenedUrls);
            // Quitting asks the engine to end the game.
            Call("NavigationMenuPrincipal.onQuitApp");
            Assert.True(Engine.QuitRequested);
            NoScriptErrors();
        }

        [Fact]
        public void J11_SignOutResetsTheAccountAndStaysOfflineUntilSignIn()
        {
            AN_Billing.AddOwnedPurchaseForTest("full_version", AN_ProductType.inapp);
            Start();
            // A changed FTP must be reset to 180 by the sign-out.
            PlayerPrefs.SetFloat("FTPValue", 250f);
            // Sign-out clears the connection and the licence, turns the LED red, resets the FTP
            // and the AI level to 6, and shows the offline toast.
            Call("NavigationMenuPrincipal.onPreSignOut");
            Assert.True(Logged("Player signed out"));
            Assert.False(Prefs.googleConnected || Prefs.licencePurchased);
            Assert.Same(Menu.redLed, Menu.clientLed.GetComponent<Image>().sprite);
            Assert.Equal("Non connected", Find<ClientManager>("Interface").connectionText.text);
            Assert.Equal(180f, PlayerPrefs.GetFloat("FTPValue", 0));
            Assert.Equal(6, PlayerPrefs.GetInt("AILevel", 0));
            Assert.StartsWith("You are offline", Info);
            // The player stays offline through a second of frames, with no automatic sign-in.
            Run(1f);
            Assert.False(Prefs.googleConnected);
            // Signing in again restores the licence from the still-owned purchase.
            Call("NavigationMenuPrincipal.onSignOut");
            Run(0.2f);
            Assert.True(Prefs.googleConnected && Prefs.licencePurchased);
            NoScriptErrors();
        }

        [Fact]
        public void Rule_LevelUnlocked_FreeListThenLicenceThenOnlineRights()
        {
            // The free list opens some levels. Others, such as Steeple2000 and Castle1000, need
            // the licence.
            Assert.True(Preferences.levelUnlocked("Trail1000"));
            Assert.False(Preferences.levelUnlocked("Steeple2000") || Preferences.levelUnlocked("Castle1000"));
            Prefs.licencePurchased = true;
            Assert.True(Preferences.levelUnlocked("Steeple2000") && Preferences.levelUnlocked("Castle1000"));
            // The half-marathon and marathon levels stay closed even with the licence.
            Assert.False(Preferences.levelUnlocked("Track21097") || Preferences.levelUnlocked("Space42195"));
            // In a multiplayer game only Track100 is open, until PRO also opens the rest.
            RetainedUserPicksScript.Instance.multiplayerGame = true;
            Assert.True(Preferences.levelUnlocked("Track100"));
            Assert.False(Preferences.levelUnlocked("Track400"));
            Prefs.proVersion = true;
            Assert.True(Preferences.levelUnlocked("Track400"));
        }

        [Fact]
        public void Rule_JoueurUnlocked_ThreeFreeAvatarsTheOthersByTheirFlag()
        {
            int[] free = { 0, 2, 5 }, earned = { 1, 3, 4, 6 };
            // Avatars 0, 2 and 5 are always free. 1, 3, 4 and 6 each follow their own flag.
            Assert.True(free.All(Preferences.joueurUnlocked));
            Assert.All(earned, n => Assert.False(Preferences.joueurUnlocked(n)));
            Prefs.bullUnlocked = Prefs.horseUnlocked = Prefs.pigUnlocked = Prefs.frogUnlocked = true;
            Assert.True(earned.All(Preferences.joueurUnlocked));
            // An index past the last avatar is never unlocked, even with every flag set.
            Assert.False(Preferences.joueurUnlocked(7));
        }

        [Fact]
        public void Rule_MultiplayerOk_APassASubscriptionOrProOpensTheOnlineLevels()
        {
            Start();
            Call("NavigationMenuPrincipal.onPlayMultiplayerGame");
            // Multiplayer requires a finished training level first.
            Assert.StartsWith("You need to complete a level in Training Mode", Info);
            Call("NavigationMenuPrincipal.selectTrail");
            // Without multiplayer rights, an online level other than Track opens the buy
            // invitation and leaves Steeple selected.
            Assert.True(Shown(Menu.multiBuyInvitePanel));
            Assert.Equal("Steeple", Prefs.levelType);
            Call("NavigationMenuPrincipal.selectTrack");
            Assert.Equal("Track100", Prefs.levelType + Prefs.levelDistance);
            // Ticks divided by 10,000 gives milliseconds, the unit of validiteMultiplayer.
            long now = DateTime.Now.Ticks / 10000;
            // A pass that expired one second ago grants nothing. One valid for another day opens
            // Trail.
            Prefs.validiteMultiplayer = now - 1000;
            Assert.False(Preferences.multiplayerOk());
            Prefs.validiteMultiplayer = now + 86400000;
            Call("NavigationMenuPrincipal.selectTrail");
            Assert.Equal("Trail100", Prefs.levelType + Prefs.levelDistance);
            // With no pass, an active subscription or PRO alone is enough.
            Prefs.validiteMultiplayer = 0;
            Prefs.abonnementMultiplayerEnCours = true;
            Assert.True(Preferences.multiplayerOk());
            Prefs.abonnementMultiplayerEnCours = false;
            Prefs.proVersion = true;
            Assert.True(Preferences.multiplayerOk());
            NoScriptErrors();
        }
    }
}
