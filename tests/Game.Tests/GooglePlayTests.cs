/*
 * Drives the host's menu and race scenes to check the Google Play side of the game: the cloud
 * save, leaderboards, achievements, billing purchases and the coin shop. Tests seed a cloud file
 * with a packed 49-byte save, or seed owned purchases, before loading the menu. They then let
 * frames run and read the results back from Preferences, the UI texts and the rewritten cloud
 * file. Every test except the stats-label one goes through Start. That loads the menu with the
 * policy already accepted, so the sign-in and save read happen within the half second it runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using SA.Android.Vending.Billing;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Google Play (J38-J42) through the host's scenes: the cloud save, leaderboards and achievements kept by
    /// the Google Play Games stand-in in GooglePlayGames.json, the billing stand-in that answers unpaid, the coin shop.
    /// </summary>
    public class GooglePlayTests : GameTest
    {
        /// <summary>
        /// One day in milliseconds (86,400,000), the same unit as Now and the validity timestamps
        /// that Preferences keeps.
        /// </summary>
        const long Day = 24L * 3600L * 1000L;
        static Preferences Prefs { get { return Preferences.Instance; } }
        MenuControl Menu { get { return Find<MenuControl>("Interface"); } }
        string Info { get { return Menu.infoPanel.GetComponentInChildren<Text>().text; } }
        /// <summary>
        /// Local wall-clock time in milliseconds: DateTime ticks are 100 ns, so dividing by
        /// TicksPerMillisecond (10,000) gives the scale of validiteMultiplayer and validitePRO.
        /// </summary>
        static long Now { get { return DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond; } }
        static void Call(string handler) { Do("call Interface " + handler); }
        static bool Shown(GameObject panel) { return panel.GetComponent<Animator>().GetBool("Visible"); }

        /// <summary>The menu loaded, the local player signed in and the cloud save read.</summary>
        static void Start(float seconds = 0.5f)
        {
            // Marks the policy as accepted before the scene loads, so the policy panel does not
            // block selection and the shop during the test.
            PlayerPrefs.SetInt("ArcadeRunningPolicy", 1);
            Engine.LoadScene(Host.Scenes.Menu);
            Run(seconds);
        }

        /// <summary>The save's 49 bytes: coins, bombs, multiplayer validity, distance, time played, horse, Jason, frog, pig, users, updated, PRO validity.</summary>
        static byte[] Save(int coins = 0, int bombs = 0, long multi = 0, double dst = 0, long played = 0, byte horse = 0, byte bull = 0, byte frog = 0, byte pig = 0, int users = 0, byte updated = 0, long pro = 0)
        {
            // Packs the fields little-endian in a fixed order. Coins sit at 0-3, bombs at 4-7, the
            // multiplayer validity at 8-15, the distance at 16-23 and time played at 24-31. The
            // four avatar bytes follow at 32-35 (bull at 33), then users at 36-39, the updated
            // flag at 40 and the PRO validity at 41-48, 49 bytes in all. The offsets 8, 32, 33 and
            // 41 read elsewhere in this class rely on this order.
            return new[] { BitConverter.GetBytes(coins), BitConverter.GetBytes(bombs), BitConverter.GetBytes(multi), BitConverter.GetBytes(dst), BitConverter.GetBytes(played),
                new[] { horse, bull, frog, pig }, BitConverter.GetBytes(users), new[] { updated }, BitConverter.GetBytes(pro) }.SelectMany(b => b).ToArray();
        }

        /// <summary>What Google Play keeps for the player (GooglePlayGames.json); with a save, the player's cloud save before the game starts.</summary>
        JsonNode Cloud(byte[] save = null)
        {
            string file = Path.Combine(DataPath, "GooglePlayGames.json");
            // Only when a save is given is the file rewritten: a single player with one saved
            // game, its Data in Base64. Without one, the file is only read, so it must already
            // exist.
            if (save != null)
                File.WriteAllText(file, "{\"Players\":{\"Player\":{\"SavedGames\":{\"ArcadeRunningSavedGame\":{\"Filename\":\"ArcadeRunningSavedGame\",\"Description\":\"\",\"Data\":\"" + Convert.ToBase64String(save) + "\"}}}}}");
            // Returns the node for the player "Player", under which the saved games, leaderboards
            // and achievements are read back.
            return JsonNode.Parse(File.ReadAllText(file))["Players"]["Player"];
        }

        /// <summary>
        /// Decodes the saved game's Data back to the raw bytes the game last wrote, for comparison
        /// with Save(...) layouts.
        /// </summary>
        byte[] Saved { get { return Convert.FromBase64String((string)Cloud()["SavedGames"]["ArcadeRunningSavedGame"]["Data"]); } }

        /// <summary>Track 100 m from the menu's play button (an ANT foot pod, no training), run at 10 m/s to the finish.</summary>
        static void Race()
        {
            // Preset settings and an ANT foot pod with training off, so onPlayGame goes straight
            // to the level without the stride, training or sensor prompts.
            PlayerPrefs.SetInt("ArcadeRunningSettings", 1);
            PlayerPrefs.SetInt("isTrainingModeOn", 0);
            PlayerPrefs.SetInt("strideType", 0);
            foreach (string h in new[] { "MenuControl.TogglePlaySoloPanel", "NavigationMenuPrincipal.selectTrack", "NavigationMenuPrincipal.select100", "NavigationMenuPrincipal.onPlayGame" }) Call(h);
            Do("sensor 10");
            // Waits up to 30 s for the spawned player to report arrival. At 10 m/s the 100 m track
            // takes about 10 s.
            Assert.True(Engine.RunUntil(() => GameObject.FindWithTag("Player") != null && GameObject.FindWithTag("Player").GetComponent<PlayerExtras>().arrive, 30f), "finished");
            Run(0.1f);
        }

        [Fact]
        public void J38_TheSaveLoadsAtSignInAndIsWrittenAfterARace()
        {
            // Seeds the cloud before Start, so the sign-in reads 300 coins and 2500 m as the "Old"
            // values.
            Cloud(Save(coins: 300, dst: 2500));
            Start();
            Assert.True(Prefs.savedGameLoaded);
            Assert.Equal(300, Prefs.nbPiecesOld);
            Assert.Equal(2500.0, Prefs.dstParcourueOld);
            Assert.False(Shown(Menu.googleLoadingPanel));
            Race();
            // The end-of-game object records that the cloud write happened after the race.
            Assert.True(Find<MainMenuControl>("Interface").temoinFinJeu.googleSaved);
            Assert.StartsWith("Saved Game at", (string)Cloud()["SavedGames"]["ArcadeRunningSavedGame"]["Description"]);
            // The written save equals the seeded one: nothing in this race changed the stored
            // fields.
            Assert.Equal(Save(coins: 300, dst: 2500), Saved);

            Do("call Interface MainMenuControl.quitterPourDeVrai");
            Run(0.5f);
            // Counts successful loads logged so far, so the picker check below can show that
            // choosing the saved game triggers exactly one more load.
            int loads = Engine.Log.Count(l => l.StartsWith("SaveGameLoaded, success=Success"));
            Call("NiveauGoogle.showSavedGames");
            Assert.True(Logged("the player picks 'ArcadeRunningSavedGame'"));
            Assert.Equal(loads + 1, Engine.Log.Count(l => l.StartsWith("SaveGameLoaded, success=Success")));
            NoScriptErrors();
        }

        [Fact]
        public void TheSaveIsReadFieldByFieldAndWrittenBackAndTheStoreDecidesJason()
        {
            // Validity dates in the future (5 and 30 days), so the multiplayer pass and PRO read
            // back as active.
            long multi = Now + 5 * Day, pro = Now + 30 * Day;
            byte[] save = Save(1234, 56, multi, 7890.5, 4321, 1, 1, 1, 1, 3, 1, pro);
            Cloud(save);
            Start();
            // Each packed field maps to its Preferences "Old" value or flag. The bull byte is not
            // among them, because the store decides it.
            Assert.Equal(new object[] { 1234, 56, multi, 7890.5, 4321L, true, true, true, 3, true, pro },
                new object[] { Prefs.nbPiecesOld, Prefs.nbBombesOld, Prefs.validiteMultiplayer, Prefs.dstParcourueOld, Prefs.timePlayedOld, Prefs.horseUnlockedOld,
                    Prefs.frogUnlockedOld, Prefs.pigUnlockedOld, Prefs.nbUserCreatedAndroid, Prefs.playerUpdatedAndroid, Prefs.validitePRO });
            // The save says Jason, the store (connected first) owns no bull_jason: the store's answer stands.
            Assert.False(Prefs.bullUnlocked);
            // A PRO validity 30 days ahead turns PRO on, which shows the PRO configuration lock
            // panel.
            Assert.True(Prefs.proVersion);
            Assert.True(Shown(Menu.PROConfigurationLockPanel));

            // Forces a write-back to check the round trip of every field.
            Call("NiveauGoogle.SaveToCloud");
            byte[] written = Saved;
            Assert.Equal(49, written.Length);
            // Bytes 32-35 are the avatar flags, so everything else must come back exactly as
            // seeded.
            Assert.Equal(save.Take(32).Concat(save.Skip(36)), written.Take(32).Concat(written.Skip(36)));
            // Byte 33 is the bull: the save said 1, but the store owns no bull_jason, so 0 is
            // written back.
            Assert.Equal(0, written[33]);
            NoScriptErrors();
        }

        [Fact]
        public void J39_TheRaceTimeReachesItsLeaderboardAndDistanceAchievementsUnlock()
        {
            Start();
            // 42,100 m plus the race's 100 m gives 42,200 m, past every distance threshold checked
            // below, the marathon included.
            Prefs.dstParcourue = 42100;
            Race();
            JsonNode cloud = Cloud();
            // 100 m at 10 m/s is about 10,000 ms. The range allows for frame timing around the
            // finish.
            Assert.InRange((long)cloud["Leaderboards"]["YOUR_LEADERBOARD_TRACK100_ID"], 9900L, 10200L);
            foreach (string a in new[] { "5KM", "10KM", "20KM", "HALF_MARATHON", "MARATHON", "HIDDEN" })
                Assert.Equal(100.0, (double)cloud["Achievements"]["ACHIEVEMENT_" + a + "_ID"]);
            Assert.True(Prefs.horseUnlocked);
            // Byte 32 is the horse flag, written as 1 now that the total distance unlocks it.
            Assert.Equal(1, Saved[32]);

            // An enemy breaks a crate: Descructible's achievement.
            Descructible crate = new GameObject("Crate", typeof(BoxCollider)).AddComponent<Descructible>();
            // Fills the crate's serialized fields the way the inspector would, before the
            // collision.
            Engine.FillInspector(crate);
            // A tagged enemy with a collider and a Rigidbody placed on the crate. Running frames
            // lets the physics contact reach the Descructible.
            new GameObject("Enemy", typeof(BoxCollider), typeof(Rigidbody)) { tag = "Enemy" };
            Run(0.1f);
            // Breaking the crate unlocks its achievement in the same cloud file.
            Assert.Equal(100.0, (double)Cloud()["Achievements"]["ACHIEVEMENT_ID_PLACEHOLDER"]);

            Do("call Interface MainMenuControl.quitterPourDeVrai");
            Run(0.5f);
            // Each menu button must open the matching Play Games UI, checked through the log lines
            // below.
            foreach (string h in new[] { "onLeaderBoardShow", "onShowAchievments", "onStatisticsView" }) Call("NavigationMenuPrincipal." + h);
            Assert.True(Logged("leaderboards UI shown (all leaderboards)") && Logged("achievements UI shown") && Logged("leaderboard UI shown (LEADERBOARD_ID)"));
            NoScriptErrors();
        }

        [Fact]
        public void OnlinePointsAddUpOnTheStreetRunnersBoard()
        {
            Start();
            // Points go to the street-runners board as a running total, here 7 after the first
            // call.
            Call("NiveauGoogle.majPointsJoueur 2.4 true 3");
            Assert.Equal(7L, (long)Cloud()["Leaderboards"]["LEADERBOARD_STREET_RUNNERS_ID"]);
            // The next two calls add 4 between them, one with the second argument false, for a
            // total of 11.
            Call("NiveauGoogle.majPointsJoueur 0.8 true 0");
            Call("NiveauGoogle.majPointsJoueur 1.2 false 1");
            Assert.Equal(11L, (long)Cloud()["Leaderboards"]["LEADERBOARD_STREET_RUNNERS_ID"]);
            NoScriptErrors();
        }

        [Fact]
        public void J40_BuyButtonsAnswerUnpaidAndGrantNothing()
        {
            Start();
            foreach ((string buy, string product) in new[] { ("purchase50BombPack", "bomb_pack_50"), ("purchaseJason", "bull_jason"), ("purchaseFullLicence", "full_version"),
                ("purchase6MMulti", "multiplayer_6months_pass"), ("purchase1YMulti", "multiplayer_year_pass"), ("wantToSubscribeMultiAbo", "multiplayer_month_abo"),
                ("wantToSubscribePRO2", "pro_2_subscription"), ("purchase3MPRO_10", "pro_3months_pass_10") })
            {
                // The billing side refuses every purchase. The info panel must quote the product
                // id in the refusal.
                Call("NiveauGoogle." + buy);
                Assert.StartsWith("Purchase failed: Purchase of " + product + " refused", Info);
            }
            // A refused purchase leaves nothing in the inventory and grants no flag, bomb or
            // validity.
            Assert.Empty(AN_Billing.Inventory.Purchases);
            Assert.False(Prefs.bullUnlocked || Prefs.licencePurchased || Prefs.proVersion || Prefs.abonnementMultiplayerEnCours);
            Assert.Equal(new long[] { 0, 0, 0 }, new long[] { Prefs.nbBombes, Prefs.validiteMultiplayer, Prefs.validitePRO });
            // No cloud file appears: nothing was saved for the player in this test.
            Assert.False(File.Exists(Path.Combine(DataPath, "GooglePlayGames.json")));
            NoScriptErrors();
        }

        [Fact]
        public void OwnedProductsAreRestoredConsumedAndCreditedOnceTheSaveIsLoaded()
        {
            // A multiplayer pass with 10 days left in the save. Purchases below extend it from
            // there.
            Cloud(Save(multi: Now + 10 * Day));
            string[] kept = { "bull_jason", "full_version" }, consumed = { "bomb_pack_50", "multiplayer_year_pass", "multiplayer_6months_pass", "pro_3months_pass_2", "pro_3months_pass_5", "pro_3months_pass_10" };
            // Two non-consumables stay owned. The six consumables (bombs, two multiplayer passes,
            // three PRO passes) are credited and then consumed.
            foreach (string p in kept.Concat(consumed)) AN_Billing.AddOwnedPurchaseForTest(p, AN_ProductType.inapp);
            AN_Billing.AddOwnedPurchaseForTest("multiplayer_month_abo", AN_ProductType.subs);
            AN_Billing.AddOwnedPurchaseForTest("pro_5_subscription", AN_ProductType.subs);
            PlayerPrefs.SetInt("ArcadeRunningPolicy", 1);
            Engine.LoadScene(Host.Scenes.Menu);
            // Signed in and billing connected, the save not read yet: the passes wait, still owned.
            Assert.True(Engine.RunUntil(() => Prefs.googleConnected, 1f));
            Assert.False(Prefs.savedGameLoaded);
            // All ten purchases (eight in-app, two subscriptions) are still held. Consuming waits
            // for the save, so the credits are not lost when the save overwrites them.
            Assert.Equal(10, AN_Billing.Inventory.Purchases.Count);
            Run(0.3f);

            // Once the save is read, the bull and licence come from kept products, and the
            // multiplayer and PRO flags from their subscriptions.
            Assert.True(Prefs.bullUnlocked && Prefs.licencePurchased && Prefs.abonnementMultiplayerEnCours && Prefs.proVersion);
            Assert.Equal(50, Prefs.nbBombes);
            // The 10 days left plus a year pass (366 days) plus a 6-month pass (183 days) come to
            // 559 days. The minute of slack covers the time between crediting and reading Now.
            Assert.InRange(Prefs.validiteMultiplayer - Now, (10 + 366 + 183) * Day - 60000, (10 + 366 + 183) * Day);
            // Three 3-month PRO passes of 92 days each come to 276 days, counted from now since
            // the save had no PRO validity.
            Assert.InRange(Prefs.validitePRO - Now, 3 * 92 * Day - 60000, 3 * 92 * Day);
            // The six consumables are gone, and only the kept in-app products and the two
            // subscriptions remain, in that order.
            Assert.Equal(kept.Concat(new[] { "multiplayer_month_abo", "pro_5_subscription" }), AN_Billing.Inventory.Purchases.Select(p => p.ProductId));
            byte[] saved = Saved;
            // The new validities are written back to the cloud save at offsets 8 and 41.
            Assert.Equal(new[] { Prefs.validiteMultiplayer, Prefs.validitePRO }, new[] { BitConverter.ToInt64(saved, 8), BitConverter.ToInt64(saved, 41) });
            // The owned bull_jason sets the bull byte in the save.
            Assert.Equal(1, saved[33]);
            Call("MenuControl.showShoppingsPanel");
            Assert.Equal("Item already owned", Menu.googleJasonText.text);
            Assert.Equal("Your subscription is active", Menu.googleMultiplayerSubscriptionText.text);
            NoScriptErrors();
        }

        [Fact]
        public void SignedOutTheCoinShopSellsNothing()
        {
            Start();
            // Signing out leaves the coin shop with no account to charge.
            Call("NavigationMenuPrincipal.onPreSignOut");
            foreach (string h in new[] { "addPieces", "buy10DaysMultiWithCoins", "buyOneBombeWithCoins" })
            {
                Call("NiveauGoogle." + h);
                Assert.Equal("You need to be connected to Google Play Game services to be able to buy something with your coins !", Info);
            }
            Assert.Equal(new long[] { 0, 0, 0 }, new long[] { Prefs.nbPieces, Prefs.nbBombes, Prefs.validiteMultiplayer });
            NoScriptErrors();
        }

        [Fact]
        public void J41_TheCoinShopSellsForCoins()
        {
            Start();
            // addPieces credits 1000 coins.
            Call("NiveauGoogle.addPieces");
            Assert.Equal("1000", Find<Text>("nbPieces").text);
            Call("NiveauGoogle.buyBombesPackWithCoins");
            Call("NiveauGoogle.buy10DaysMultiWithCoins");
            Call("NiveauGoogle.buyOneBombeWithCoins");
            Assert.Equal("Item successfully bought !", Info);
            // The purchases cost 200, 100 and 20: 1000 - 320 = 680.
            Assert.Equal("680", Find<Text>("nbPieces").text);
            // A 50-bomb pack plus one bomb gives 51.
            Assert.Equal("51", Find<Text>("nbBombes").text);
            // Ten days of multiplayer from now, with a minute of slack for the time the calls
            // take.
            Assert.InRange(Prefs.validiteMultiplayer - Now, 10 * Day - 60000, 10 * Day);
            NoScriptErrors();
        }

        [Fact]
        public void CoinShopSellsAtTheExactPriceAndRefusesOneCoinShort()
        {
            Start();
            foreach ((string buy, int price) in new[] { ("buyBombesPackWithCoins", 200), ("buy10DaysMultiWithCoins", 100), ("buyOneBombeWithCoins", 20) })
            {
                // One coin short must be refused and leave the balance untouched.
                Prefs.nbPieces = price - 1;
                Call("NiveauGoogle." + buy);
                Assert.Equal("Not enough coins to buy this pack !", Info);
                Assert.Equal(price - 1, Prefs.nbPieces);
                Prefs.nbPieces = price;
                Call("NiveauGoogle." + buy);
                // At the exact price the sale goes through and leaves 0 coins.
                Assert.Equal(0, Prefs.nbPieces);
            }
            // The 50-bomb pack plus the single bomb.
            Assert.Equal(51, Prefs.nbBombes);
            Assert.True(Prefs.validiteMultiplayer > Now + 9 * Day);
            NoScriptErrors();
        }

        [Fact]
        public void J42_TheStatsLabelsShowTimeDistanceCoinsAndBombs()
        {
            // A logged-in player's account, as PlayerManager's log-in leaves it.
            Prefs.userLoggedIn = true;
            // 3725 s is 1 h 2 min 5 s, shown as "1:02". 12,345 m is shown as "12.3 km".
            Prefs.timePlayed = 3725;
            Prefs.dstParcourue = 12345;
            Prefs.nbPieces = 40;
            Prefs.nbBombes = 3;
            Start();
            // These labels must show the local account's values with no cloud save read.
            Assert.Equal(new[] { "1:02", "12.3 km", "40", "3" }, new[] { "timePlayed", "dstParcourue", "nbPieces", "nbBombes" }.Select(n => Find<Text>(n).text));
            Assert.False(Shown(Menu.googleLoadingPanel));
            NoScriptErrors();
        }
    }
}
