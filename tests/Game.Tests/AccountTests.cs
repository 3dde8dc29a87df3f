using System;
using System.Linq;
using System.Text.Json.Nodes;
using SA.Android.Vending.Billing;
using Servers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>How the account and export tests drive the game: the menu, its log-in, a level raced to the finish.</summary>
    static class Play
    {
        /// <summary>
        /// The component is looked up on every access, so it always reads the current scene's
        /// "Interface" object. In a scene without MenuControl the lookup gives Unity's null.
        /// </summary>
        public static MenuControl Menu { get { return Host.Commands.Find("Interface").GetComponent<MenuControl>(); } }
        public static MainMenuControl InGame { get { return Host.Commands.Find("Interface").GetComponent<MainMenuControl>(); } }
        /// <summary>
        /// Reads whichever info text the current scene has: the menu's info panel when MenuControl
        /// is present, otherwise the in-game info text. The same assertion therefore works before
        /// and after a level loads.
        /// </summary>
        public static string Info { get { return Menu != null ? Menu.infoPanel.GetComponentInChildren<Text>().text : InGame.inGameInfoText.text; } }
        public static PlayerExtras Me { get { return GameObject.FindWithTag("Player").GetComponent<PlayerExtras>(); } }
        /// <summary>
        /// A panel counts as shown when its Animator's Visible parameter is set; the GameObject's
        /// active state is not consulted.
        /// </summary>
        public static bool Shown(GameObject panel) { return panel.GetComponent<Animator>().GetBool("Visible"); }

        /// <summary>The menu started and signed in to Google, as a player finds it a second after start.</summary>
        public static void StartMenu()
        {
            // Set before the menu scene loads, so the value is already in PlayerPrefs when the
            // scene's scripts start.
            PlayerPrefs.SetInt("ArcadeRunningPolicy", 1);
            Engine.LoadScene(Host.Scenes.Menu);
            Engine.RunFor(1f);
        }

        /// <summary>
        /// manager names an object and a component, e.g. "Interface PlayerInGameManager" for the
        /// in-game form; the default is the menu's PlayerManager.
        /// </summary>
        public static void LogIn(string pseudo, string pass, string manager = "Interface PlayerManager")
        {
            Host.Commands.Execute("set " + manager + ".pseudoLogInIF " + pseudo);
            Host.Commands.Execute("set " + manager + ".passLogInIF " + pass);
            // The fields are set first and wantToLogIn is called last, because the call reads the
            // form.
            Host.Commands.Execute("call " + manager + ".wantToLogIn");
            // Half a second covers the server reply; callers assert on Info or userLoggedIn
            // straight after, with no further wait.
            Engine.RunFor(0.5f);
        }

        /// <summary>The level as the menu loads it (levelType + levelDistance, the saved sensor type).</summary>
        public static Niveau Level(string type = "Track", string distance = "100", int strideType = 0)
        {
            // Preferences are written before LoadScene so the level reads them as it starts; the
            // defaults load the scene "Track100".
            PlayerPrefs.SetInt("strideType", strideType);
            Preferences.Instance.levelType = type;
            Preferences.Instance.levelDistance = distance;
            Engine.LoadScene(type + distance);
            // A tenth of a second lets the scene start, so the "Parametres" object and its Niveau
            // exist when looked up.
            Engine.RunFor(0.1f);
            return Host.Commands.Find("Parametres").GetComponent<Niveau>();
        }

        public static void Finish(string sensor = "10")
        {
            // The player must arrive within 40 s of game time after the sensor reading is fed, or
            // the test fails with "no finish".
            Host.Commands.Execute("sensor " + sensor);
            Assert.True(Engine.RunUntil(() => Me.arrive, 40f), "no finish");
        }

        /// <summary>
        /// Unlike Engine.RunUntil, a timeout fails the test and reports the current info text,
        /// which usually holds the server's refusal.
        /// </summary>
        public static void RunUntil(Func<bool> condition, float seconds) { Assert.True(Engine.RunUntil(condition, seconds), "timed out; info: " + Info); }
    }

    /// <summary>Accounts, club log-in and the game's server (J12, J13, J29-J33) against the servers' stand-ins.</summary>
    public class AccountTests : GameTest
    {
        static Preferences Prefs { get { return Preferences.Instance; } }
        static string Info { get { return Play.Info; } }

        [Fact]
        public void J12_ANewerVersionOffersTheDownload()
        {
            // Set before the menu starts, because the version check runs at start; a newer version
            // shows the download panel and clears versionUpToDate.
            Store.Version = "5.1";
            Play.StartMenu();
            Assert.True(Play.Shown(Play.Menu.downloadPanel));
            Assert.False(Prefs.versionUpToDate);
            // The download call opens the download address, recorded in Engine.OpenedUrls, and
            // hides the panel again.
            Do("call Interface NavigationMenuPrincipal.downloadNewVersion");
            Assert.Equal("https://tordalor.example/download-arcade-fitness-windows", Engine.OpenedUrls.Last());
            Assert.False(Play.Shown(Play.Menu.downloadPanel));
            NoScriptErrors();
        }

        [Fact]
        public void J13_TheClubCommentIsShown()
        {
            // The club comment is fetched at start and shown unchanged in CommentaireTordalor.
            Store.Comment = "Club race on Friday, 7 pm";
            Play.StartMenu();
            Assert.Equal("Club race on Friday, 7 pm", Find<Text>("CommentaireTordalor").text);
        }

        [Fact]
        public void J29_ANewPlayerFindsItsSettingsOnTheServerAfterLoggingInAgain()
        {
            Play.StartMenu();
            // A fresh start with no one logged in shows the PRO log-in panel.
            Assert.True(Play.Shown(Play.Menu.proLogInPanel));
            Do("set Interface PlayerManager.pseudoCreationIF bob");
            Do("set Interface PlayerManager.passCreationIF s3cret");
            Do("set Interface PlayerManager.mailCreationIF bob@example.org");
            Do("call Interface PlayerManager.wantToCreatePlayer");
            Run(0.5f);
            // The Store holds the account as created; the game keeps its id and the latest token
            // the Store issued, not the password.
            UserRecord bob = Store.FindUser("bob");
            Assert.Equal("s3cret", bob.Password);
            Assert.Equal("User bob connected", Info);
            Assert.True(Prefs.userLoggedIn);
            Assert.Equal(bob.Id, Prefs.tordalorUserId);
            Assert.Equal(bob.Tokens.Last(), Prefs.tordalorUserToken);
            Assert.False(Play.Shown(Play.Menu.proLogInPanel));

            // Heart rate and mail on in the settings: saved on the server, encrypted under the players' key.
            Do("set Settings SettingsScript.strideIDTxt 12345");
            Do("set Settings SettingsScript.HROn true");
            Do("set Settings SettingsScript.mailAutoOn true");
            // 1.5 s covers the save request; the last settings payload the Store received,
            // decrypted, and the user's stored Data must both carry the new flags.
            Do("call Settings SettingsScript.SauvegarderSansPanel");
            Run(1.5f);
            JsonObject saved = Store.Settings.Last().Parsed;
            Assert.True((bool)saved["hr_strap_active"] && (bool)saved["send_f_i_t_per_mail"]);
            Assert.True((bool)Store.FindUser("bob").Data["hr_strap_active"]);

            // Log-out clears the device copy (HRActive back to 0) and shows the log-in panel
            // again. Logging back in restores HRActive, mailAuto and mailAdress from the server,
            // which proves they round-trip.
            Do("call Interface PlayerManager.wantToLogOut");
            Assert.False(Prefs.userLoggedIn);
            Assert.Equal(0, PlayerPrefs.GetInt("HRActive"));
            Assert.True(Play.Shown(Play.Menu.proLogInPanel));
            Play.LogIn("bob", "s3cret");
            Assert.True(Prefs.userLoggedIn);
            Assert.Equal(1, PlayerPrefs.GetInt("HRActive"));
            Assert.Equal(1, PlayerPrefs.GetInt("mailAuto"));
            Assert.Equal("bob@example.org", PlayerPrefs.GetString("mailAdress"));
            NoScriptErrors();
        }

        [Fact]
        public void PlayerAccountRefusalsAndServerMessagesAreShown()
        {
            // Only one account exists, so each log-in below meets a different refusal: wrong
            // password, unknown user, empty pseudo.
            Store.AddUser("bob", "s3cret");
            Play.StartMenu();
            Play.LogIn("bob", "wrong");
            Assert.Equal("Wrong password", Info);
            Play.LogIn("alice", "s3cret");
            Assert.Equal("Unknown user", Info);
            Play.LogIn("", "");
            Assert.Equal("Pseudo is required", Info);
            Assert.False(Prefs.userLoggedIn);
            // A save while logged out: the server's message, in the menu's info.
            Do("call Interface PlayerManager.savePlayerSettings");
            // 1.5 s covers the save request; the server's text replaces the earlier refusal in
            // Info.
            Run(1.5f);
            Assert.Equal("Authentication required, please log in", Info);

            // The pseudo differs from the stored one only by case, yet creation is refused as a
            // duplicate. The password field is cleared and the Store still holds one user.
            Do("set Interface PlayerManager.pseudoCreationIF Bob");
            Do("set Interface PlayerManager.passCreationIF other");
            Do("call Interface PlayerManager.wantToCreatePlayer");
            Run(0.5f);
            Assert.Equal("Pseudo already exists", Info);
            Assert.Equal("", Find<PlayerManager>("Interface").passCreationIF.text);
            Assert.Single(Store.Users);

            // Auto log-in refused with PRO: the message names the user of the log-in form.
            Prefs.proVersion = true;
            Do("set Interface PlayerManager.autoLoginT true");
            Do("set Interface PlayerManager.pseudoLogInIF bob");
            Do("set Interface PlayerManager.passLogInIF s3cret");
            Do("call Interface PlayerManager.saveAutoLogin");
            // The log-in itself succeeds, then the auto log-in is refused, so Info holds both
            // messages on two lines and PlayerAutoLogin stays 0.
            Assert.StartsWith("User bob connected\nUser auto Log In not allowed", Info);
            Assert.Equal(0, PlayerPrefs.GetInt("PlayerAutoLogin", 0));
            NoScriptErrors();
        }

        [Fact]
        public void PlayerAutoLogInAtStart()
        {
            Store.AddUser("bob", "s3cret");
            // ftp is set on the server record only, so the 250 read back after the restart can
            // only have come from the server.
            Store.SetUserFields("bob", new JsonObject { ["ftp"] = 250 });
            Play.StartMenu();
            Do("set Interface PlayerManager.autoLoginT true");
            Do("set Interface PlayerManager.pseudoLogInIF bob");
            Do("set Interface PlayerManager.passLogInIF s3cret");
            Do("call Interface PlayerManager.saveAutoLogin");
            Run(0.5f);
            Assert.True(Prefs.userLoggedIn);
            // The device keeps the session's token for the next start, not the password.
            Assert.Equal(Store.FindUser("bob").Tokens.Last(), PlayerPrefs.GetString("PlayerDefaultPass"));

            // userLoggedIn is cleared and FTPValue lowered to 100 before restarting. The second
            // StartMenu must then log in and fetch the settings on its own.
            Prefs.userLoggedIn = false;
            PlayerPrefs.SetFloat("FTPValue", 100f);
            Play.StartMenu();
            Assert.True(Prefs.userLoggedIn);
            Assert.Equal(250f, PlayerPrefs.GetFloat("FTPValue"));
            // After the second start PlayerDefaultPass still matches the Store's latest token.
            Assert.Equal(Store.FindUser("bob").Tokens.Last(), PlayerPrefs.GetString("PlayerDefaultPass"));
            NoScriptErrors();
        }

        [Fact]
        public void WithTheServersDownNothingLogsIn()
        {
            Play.StartMenu();
            // The servers are stopped and waited for synchronously so every request below fails.
            // The finally block restarts them the same way so later tests find them running.
            System.Threading.Tasks.Task.Run(() => Servers.Program.StopAsync()).Wait();
            try
            {
                Do("set Interface PlayerManager.pseudoCreationIF bob");
                Do("call Interface PlayerManager.wantToCreatePlayer");
                Run(0.5f);
                // Player creation reports the connection failure text, while the club log-in
                // reports its own generic error.
                Assert.Equal("Cannot connect to destination host", Info);
                Do("set Interface ClientManager.mailLogInIF club@example.org");
                Do("call Interface ClientManager.wantToLogIn");
                Run(0.5f);
                Assert.Equal("Error during Log In", Info);
                Assert.False(Prefs.userLoggedIn || Prefs.windowsClientLoggedIn);
                NoScriptErrors();
            }
            finally { System.Threading.Tasks.Task.Run(() => Servers.Program.StartAsync()).Wait(); }
        }

        [Fact]
        public void J30_AClubIsCreatedAndLogsInWithNoLicence()
        {
            Play.StartMenu();
            Do("set Interface ClientManager.firstNameCreationIF Anna");
            Do("set Interface ClientManager.nameCreationIF Martin");
            Do("set Interface ClientManager.mailCreationIF club@example.org");
            Do("set Interface ClientManager.passCreationIF pw");
            // All four club fields are set before wantToCreateClients; success is reported by the
            // mail address.
            Do("call Interface ClientManager.wantToCreateClients");
            Run(0.5f);
            Assert.Equal("club@example.org account successfully created", Info);
            Assert.NotNull(Store.FindClub("club@example.org"));

            // autoLoginT is set before the log-in, which makes the log-in store WindowsAutoLogin
            // as 1.
            Do("set Interface ClientManager.autoLoginT true");
            Do("call Interface ClientManager.wantToLogIn");
            Run(0.5f);
            Assert.True(Prefs.windowsClientLoggedIn);
            Assert.Equal("Connected with Anna Martin client account", Find<ClientManager>("Interface").connectionText.text);
            // The client LED takes the menu's green sprite once a club is connected.
            Assert.Same(Play.Menu.greenLed, Play.Menu.clientLed.GetComponent<Image>().sprite);
            // A club account alone grants no licence, unlock, PRO or multiplayer subscription.
            Assert.False(Prefs.licencePurchased || Prefs.bullUnlocked || Prefs.proVersion || Prefs.abonnementMultiplayerEnCours);
            Assert.Equal(1, PlayerPrefs.GetInt("WindowsAutoLogin"));
            // Kept for the auto log-in: the session's token, not the password.
            Assert.Equal(Store.FindClub("club@example.org").Tokens.Last(), PlayerPrefs.GetString("WindowsPass"));
            Assert.True(Play.Shown(Play.Menu.proLogInPanel));
            NoScriptErrors();
        }

        [Fact]
        public void ClubAutoLogInAndRefusals()
        {
            // These prefs mimic a device set for club auto log-in, with the plain password in
            // WindowsPass.
            Store.AddClub("club@example.org", "pw", "Anna", "Martin", "Fit Club");
            PlayerPrefs.SetInt("WindowsAutoLogin", 1);
            PlayerPrefs.SetString("WindowsMail", "club@example.org");
            PlayerPrefs.SetString("WindowsPass", "pw");
            Play.StartMenu();
            Assert.True(Prefs.windowsClientLoggedIn);
            Assert.Equal("Fit Club", Prefs.tordalorClientCompany);
            Assert.False(Prefs.licencePurchased || Prefs.proVersion);
            // A password kept by an earlier version still logs in, and the token takes its place.
            Assert.Equal(Store.FindClub("club@example.org").Tokens.Last(), PlayerPrefs.GetString("WindowsPass"));

            // The second log-in script of the menu, refused.
            Do("call Interface ClientManager.wantToLogout");
            // The in-game client script has its own form fields, set separately from
            // ClientManager's.
            Do("set Interface ClientInGameManager.mailLogInIF club@example.org");
            Do("set Interface ClientInGameManager.passLogInIF nope");
            Do("call Interface ClientInGameManager.wantToLogIn");
            Run(0.5f);
            Assert.Equal("Wrong password", Info);
            Assert.False(Prefs.windowsClientLoggedIn);

            // With only a first name set in ClientManager's form, creation is refused at once with
            // no request, so no Run is needed before the assertion.
            Do("set Interface ClientManager.firstNameCreationIF Al");
            Do("call Interface ClientManager.wantToCreateClients");
            Assert.Equal("You need to specify firstname!", Info);
            // The mail differs from the stored one only by case and is still refused as existing;
            // Store.Clubs keeps one club.
            foreach (string field in new[] { "firstNameCreationIF Anna", "nameCreationIF Martin", "mailCreationIF CLUB@example.org", "passCreationIF x" })
                Do("set Interface ClientInGameManager." + field);
            Do("call Interface ClientInGameManager.wantToCreateClients");
            Run(0.5f);
            Assert.Equal("Mail already exists", Info);
            Assert.Single(Store.Clubs);
            NoScriptErrors();
        }

        [Fact]
        public void J31_CreatingAnAccountInGameReplaysTheLevelForThatPlayer()
        {
            // Played logged out, so the account created after the finish takes over the level.
            Play.Level();
            Play.Finish();
            Do("call Interface MainMenuControl.showCreateUserPanel");
            Do("set Interface PlayerInGameManager.pseudoCreationIF ann");
            Do("set Interface PlayerInGameManager.passCreationIF pw");
            Do("call Interface PlayerInGameManager.wantToCreatePlayer");
            Run(0.5f);
            Assert.NotNull(Store.FindUser("ann"));
            Assert.Equal("User ann connected", Info);
            Assert.True(Prefs.userLoggedIn);
            // The player's name becomes the new pseudo and the level restarts: both panels are
            // hidden, arrive is cleared, distance is back to 0 and the form is emptied.
            Assert.Equal("ann", Play.Me.nom);
            Assert.False(Play.Shown(Play.InGame.createUserPanel) || Play.Shown(Play.InGame.finJeuPanel));
            Assert.False(Play.Me.arrive);
            Assert.Equal(0f, Play.Me.distanceParcourue);
            Assert.Equal("", Find<PlayerInGameManager>("Interface").pseudoCreationIF.text);
            NoScriptErrors();
        }

        [Fact]
        public void InGameLogInRefusedAndMessagesShown()
        {
            Store.AddUser("bob", "s3cret");
            Play.Level();
            // Logged out, the stats at the finish get the server's message.
            Play.Finish();
            // The refusal text may arrive up to 2 s after the finish, and Store.Received must stay
            // empty.
            Play.RunUntil(() => Info == "Authentication required, please log in", 2f);
            Assert.Empty(Store.Received);
            // The in-game form goes through PlayerInGameManager by passing that manager to
            // Play.LogIn.
            Play.LogIn("bob", "wrong", "Interface PlayerInGameManager");
            Assert.Equal("Wrong password", Info);
            Do("set Interface PlayerInGameManager.pseudoCreationIF bob");
            Do("set Interface PlayerInGameManager.passCreationIF pw");
            Do("call Interface PlayerInGameManager.wantToCreatePlayer");
            Run(0.5f);
            Assert.Equal("Pseudo already exists", Info);
            Assert.False(Preferences.Instance.userLoggedIn);
            NoScriptErrors();
        }

        [Fact]
        public void J32_TheStatsReachTheServerEncryptedAtTheFinish()
        {
            UserRecord bob = Store.AddUser("bob", "s3cret");
            Play.StartMenu();
            Play.LogIn("bob", "s3cret");
            Play.Level();
            Play.Finish();
            // 1.5 s after the finish covers the stats request.
            Run(1.5f);
            ReceivedPayload stats = Store.Stats.Single();
            // The stats carry the account's id, and total_distance equals the 100 of the loaded
            // level, both in the payload and in the stored record.
            Assert.Equal("game-server.example", stats.Host);
            Assert.Equal(bob.Id, stats.UserId);
            Assert.Equal(PlayerPrefs.GetInt("FitnessLevel"), (int)stats.Parsed["fitness_level"]);
            Assert.Equal(100, (int)stats.Parsed["total_distance"]);
            Assert.Equal(100, (int)Store.FindUser("bob").Data["total_distance"]);
            // Without PRO no workout is sent.
            Assert.Empty(Store.Workouts);
            NoScriptErrors();
        }

        [Fact]
        public void J33_AProPlayersWorkoutReachesTheServer()
        {
            AN_Billing.AddOwnedPurchaseForTest("pro_2_subscription", AN_ProductType.subs);
            UserRecord bob = Store.AddUser("bob", "s3cret");
            Play.StartMenu();
            Assert.True(Prefs.proVersion);
            Play.LogIn("bob", "s3cret");
            Play.Level();
            Play.Finish();
            Run(1.5f);
            JsonObject w = Store.Workouts.Single().Parsed;
            Assert.Equal("Off", (string)w["id_workout"]);
            Assert.Equal(bob.Id, (int)w["id_player"]);
            Assert.Equal(1, (int)w["id_level"]);
            Assert.Equal(1, (int)w["rank"]);
            // The race time is bracketed around ten seconds for the 100 level at sensor 10.
            Assert.InRange((float)w["time"], 9.9f, 10.2f);
            Assert.Equal(PlayerPrefs.GetInt("FitnessLevel"), (int)w["fitness_level"]);
            // A PRO finish also sends stats with a positive point count.
            Assert.True((int)Store.Stats.Single().Parsed["nb_points"] > 0);
            NoScriptErrors();
        }
    }
}
