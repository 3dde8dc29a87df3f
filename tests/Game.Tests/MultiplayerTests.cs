/*
 * Drives the menu and level scenes through online play with Photon and checks what the game shows,
 * stores and sends. Helpers build the starting state: Bob sets preferences and logs in,
 * AliceInBobsRoom makes a Track 100 room and joins alice with her racer, and RaceStarted answers
 * the start round so the countdown ends. Tests then act as bob through handlers, keys and sensor
 * input, or as alice through injected RPCs, stream samples and player joins or leaves. They check
 * the messages bob sent to the others, the level state and the saved workout.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Servers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Game.Tests
{
    /// <summary>
    /// Online play (J43, J44) through the menu and level scenes, on the Photon stand-in: the player "bob"
    /// (an ANT foot pod paired, a level finished) and, where a rule needs one, "alice", a player whom
    /// the stand-in joins to the room, with her racer, her stream and her RPCs.
    /// </summary>
    public class MultiplayerTests : GameTest
    {
        /// <summary>
        /// Read on each use, so after a scene load it returns the current menu.
        /// </summary>
        static MenuControl Menu { get { return Play.Menu; } }
        /// <summary>
        /// Looked up on every access because the level object only exists once a level scene is
        /// loaded.
        /// </summary>
        static Niveau Level { get { return Find<Niveau>("Parametres"); } }
        /// <summary>
        /// Whole seconds in UTC on DateTime's scale, the same scale as the start time inside room
        /// names, which the assertions compare with it.
        /// </summary>
        static long Now { get { return DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond; } }
        static void Call(string handler) { Do("call Interface " + handler); }

        /// <summary>
        /// Uses the same three custom property keys that J43 reads back from bob's own player.
        /// </summary>
        static Hashtable Props(int spawn, int character, int fitlev)
        {
            return new Hashtable { { "spawn", spawn }, { "character", character }, { "fitlev", fitlev } };
        }

        /// <summary>The menu of bob, who finished a level and paired a sensor of that type, logged in.</summary>
        static void Bob(int strideType = 0, bool finished = true, bool logIn = true)
        {
            // Preferences are set before StartMenu so they are in place when the menu starts;
            // whether bob logs in is chosen afterwards.
            Store.AddUser("bob", "s3cret");
            PlayerPrefs.SetInt("oneLevelFinished", finished ? 1 : 0);
            PlayerPrefs.SetInt("strideType", strideType);
            Play.StartMenu();
            if (logIn) Play.LogIn("bob", "s3cret");
        }

        /// <summary>Bob online in the Track 100 room that he made, the level loaded; alice joins it (slot 1) with her Cow.</summary>
        static PhotonPlayer AliceInBobsRoom(int strideType = 0)
        {
            Bob(strideType);
            Call("NavigationMenuPrincipal.onPlayMultiplayerGame");
            // Creating a room comes only after the connection is up, waiting at most 3 s.
            Play.RunUntil(() => PhotonNetwork.connected, 3f);
            Call("MenuControl.createNewMultiplayerRoom");
            Call("NavigationMenuPrincipal.onPlayGame");
            // Gives the Track100 scene time to load before alice's racer is made, so the level can
            // take her in.
            Run(0.2f);
            // Spawn 1 puts her in slot 1, which leaves slot 0 to bob as room maker; character 2 is
            // the one that comes out as a Cow.
            PhotonPlayer alice = PhotonNetwork.AddPlayerForTest(PhotonNetwork.room.Name, "alice", Props(1, 2, 5));
            PhotonNetwork.InstantiateForTest(alice, "Player2", Vector3.zero, Quaternion.identity);
            Run(0.1f);
            return alice;
        }

        /// <summary>
        /// Only human racers carry NetworkPlayer; the AI racers share the tag without it. Single
        /// fails the test if there is none or more than one.
        /// </summary>
        static GameObject Alice { get { return GameObject.FindGameObjectsWithTag("OtherPlayers").Single(g => g.GetComponent<NetworkPlayer>() != null); } }
        static int AliceView { get { return Alice.GetComponent<PhotonView>().viewID; } }
        /// <summary>
        /// Returns the arguments of the most recent message with that key; Last throws if it was
        /// never sent, so an empty array still proves the message went out.
        /// </summary>
        static object[] Sent(string rpc) { return PhotonNetwork.SentToOthers.Last(m => m.Key == rpc).Value; }

        /// <summary>Bob runs, alice answers the start round at once: the countdown ends.</summary>
        static void RaceStarted(PhotonPlayer alice)
        {
            // Sensor input makes bob run, which opens the start round; the 0.2 s lets its request
            // go out before alice answers.
            Do("sensor 5");
            Run(0.2f);
            PhotonNetwork.RpcForTest(alice, 1, "reponseDecalageDepart", 2, 0.05f);
            // The countdown runs from -10 s, so 11 s leaves one second of margin.
            Play.RunUntil(() => Level.depart_donne, 11f);
        }

        [Fact]
        public void J43_AfterTheSensorCheckTheLobbyListsTheRoomsAndBobJoinsAFreeSlot()
        {
            // Room names read type;distance;start second;maker. Carol's room starts 600 s from now
            // and alice's 90 s from now, which the list shows as 10 min and 2 min.
            PhotonNetwork.AddPlayerForTest("Steeple;400;" + (Now + 600) + ";carol", "carol", Props(0, 1, 4));
            PhotonPlayer alice = PhotonNetwork.AddPlayerForTest("Track;100;" + (Now + 90) + ";alice", "alice", Props(0, 2, 5));
            Bob();
            Call("NavigationMenuPrincipal.onPlayMultiplayerGame");
            Assert.True(Play.Shown(Menu.sensorCheckPanel));
            Play.RunUntil(() => Play.Info == "Sensor found!", 3f);
            Assert.Equal("Connected", Menu.sensorCheckStatus.text);
            Assert.False(Play.Shown(Menu.sensorCheckPanel));
            Assert.True(Play.Shown(Menu.multiplayerRoomsPanel));
            Assert.True(PhotonNetwork.connected);
            Assert.Equal("bob", PhotonNetwork.playerName);
            RoomJoiner[] rooms = Enumerable.Range(1, 3).Select(i => Find<RoomJoiner>("Room" + i)).ToArray();
            // Three list rows for two rooms: the third stays blank, transparent and not clickable.
            Assert.Equal(new[] { "Steeple 400 m - carol - 1/6 - start in 10 min", "Track 100 m - alice - 1/6 - start in 2 min", "" }, rooms.Select(r => r.texte.text));
            Assert.Equal(new[] { "steeple", "track", "transparent" }, rooms.Select(r => r.icone.sprite.name));
            Assert.Equal(new[] { true, true, false }, rooms.Select(r => r.bouton.interactable));

            // Nothing bought: only Track 100 is open online.
            Do("call Room1 RoomJoiner.Join");
            // Joining the Steeple room stops at the buy invite panel, and no room is joined.
            Assert.True(Play.Shown(Menu.multiBuyInvitePanel));
            Assert.Null(PhotonNetwork.room);
            Call("MenuControl.hideMultiplayerBuyInvitePanel");
            // Choosing the Cow before joining gives bob character 2, as the property and name
            // checks below expect.
            Call("NavigationMenuPrincipal.selectCow");
            Do("call Room2 RoomJoiner.Join");
            // Her racer comes with the room's level (slot 0, her Cow).
            Play.RunUntil(() => Engine.ActiveScene == "Track100", 0.1f);
            // Alice's racer is made only after the level is active, so the level can register it
            // in her slot.
            PhotonNetwork.InstantiateForTest(alice, "Player2", Vector3.zero, Quaternion.identity);
            Run(0.2f);
            // Alice spawned in slot 0, so she sits first in the level's racer table and in the
            // player list.
            Assert.Same(Alice.GetComponent<PlayerExtras>(), Level.TableauJoueur[0]);
            Assert.Equal(new[] { alice, PhotonNetwork.player }, PhotonNetwork.playerList);
            Assert.False(PhotonNetwork.isMasterClient);
            // Bob takes spawn 1 because alice holds 0; his fitness level is the stored one, or 3
            // when none is stored.
            Assert.Equal(new object[] { 1, 2, PlayerPrefs.GetInt("FitnessLevel", 3) }, new[] { "spawn", "character", "fitlev" }.Select(k => PhotonNetwork.player.CustomProperties[k]));
            Assert.Equal("Cow(Clone)", Play.Me.name);
            Assert.Equal(2, Play.Me.number);
            // Slot 1 sets bob one lane width aside, compared to three decimals.
            Assert.Equal(Host.Scenes.LaneWidth, Play.Me.transform.position.z, 3);
            NoScriptErrors();
        }

        [Fact]
        public void J44_BobMakesATrack100RoomRacesTheAIToTheResultsAndLeaves()
        {
            Bob();
            PlayerPrefs.SetInt("HRActive", 1);
            Call("NavigationMenuPrincipal.onPlayMultiplayerGame");
            Play.RunUntil(() => PhotonNetwork.connected, 3f);
            Call("MenuControl.createNewMultiplayerRoom");
            Do("call Start5Min InfoStartButton.onSetInfo5Min");
            Call("NavigationMenuPrincipal.onPlayGame");
            string[] room = PhotonNetwork.room.Name.Split(';');
            Assert.Equal(new[] { "Track", "100", "bob" }, new[] { room[0], room[1], room[3] });
            // A 5-minute start is 300 s; the lower bound allows for truncation and for time
            // passing between naming the room and this check.
            Assert.InRange(long.Parse(room[2]) - Now, 298, 300);
            Run(0.2f);
            Assert.Equal("Track100", Engine.ActiveScene);
            Assert.True(Play.Me.GetComponent<PhotonView>().isMine);
            Assert.Equal(1, Play.Me.number);
            Assert.Equal(1, Find<PUNMultiplayerManager>("PUNManager").loadedPlayers);

            // The second sensor value is the heart rate, which appears as 150 once HRActive is on.
            Do("sensor 5 150");
            Play.RunUntil(() => Level.depart_donne, 11f);
            // With bob alone, five AI racers fill the other slots of a six-racer level.
            Assert.Equal(5, GameObject.FindGameObjectsWithTag("OtherPlayers").Length);
            Assert.Equal(6, Level.nbJoueurs);
            Play.RunUntil(() => Play.Me.arrive, 25f);
            Assert.Equal("150", Find<Text>("HRjl").text);
            // The finish message carries bob's racer number 1 and his final time.
            Assert.Equal(new object[] { 1, Play.Me.ftempsFinal }, Sent("arriveeJoueur"));
            Run(1.5f);
            JsonObject w = Store.Workouts.Single().Parsed;
            Assert.Equal(PhotonNetwork.room.Name, (string)w["id_workout"]);
            // Only bob is counted, not the AI racers, so he is first of one.
            Assert.Equal(1, (int)w["nb_players"]);
            Assert.Equal(1, (int)w["rank"]);

            Do("call Interface MainMenuControl.quitterPourDeVrai");
            Run(0.5f);
            Assert.Equal("MenuPrincipal", Engine.ActiveScene);
            // Quitting goes back to the main menu, disconnects, and no room is left listed.
            Assert.False(PhotonNetwork.connected);
            Assert.Empty(PhotonNetwork.GetRoomList());
            NoScriptErrors();
        }

        [Fact]
        public void OnlineNeedsAFinishedLevelALogInAndASensorFoundWithin30s()
        {
            Bob(strideType: 4, finished: false, logIn: false);
            // Hides the log-in panel first, so its later showing can only come from the log-in
            // check, after the finished-level rule has been met.
            Call("MenuControl.hideProLogInPanel");
            Call("NavigationMenuPrincipal.onPlayMultiplayerGame");
            Assert.Equal("You need to complete a level in Training Mode before being able to play Online.", Play.Info);
            PlayerPrefs.SetInt("oneLevelFinished", 1);
            Call("NavigationMenuPrincipal.onPlayMultiplayerGame");
            Assert.True(Play.Shown(Menu.proLogInPanel));
            Assert.False(Play.Shown(Menu.sensorCheckPanel));

            // A BLE foot pod never paired: nothing answers the scan.
            Play.LogIn("bob", "s3cret");
            Call("NavigationMenuPrincipal.onPlayMultiplayerGame");
            // After 30 s the scan is still running; the test then expects "Not Found" within the
            // next 1.5 s.
            Run(30f);
            Assert.Equal("Scanning", Menu.sensorCheckStatus.text);
            Play.RunUntil(() => Play.Info == "Sensor not found, please try again", 1.5f);
            Assert.Equal("Not Found", Menu.sensorCheckStatus.text);
            Assert.False(PhotonNetwork.connected);
            Assert.False(Play.Shown(Menu.multiplayerRoomsPanel));
            // Going to settings from a failed scan closes the sensor check and opens the settings
            // panel.
            Do("call SensorManager SensorManager.stopAndHideGoToSettings");
            Assert.True(Play.Shown(Menu.settingsPanel));
            Assert.False(Play.Shown(Menu.sensorCheckPanel));
            Call("MenuControl.hideToggleSettingsPanel");

            // An FTMS bike with its address is searched as the race would, then a new room is made.
            PlayerPrefs.SetInt("strideType", 9);
            PlayerPrefs.SetString("btleFTMSBikeAdress", "AA:BB:CC:DD:EE:0F");
            Call("NavigationMenuPrincipal.onPlayMultiplayerGame");
            Play.RunUntil(() => Play.Info == "Sensor found!", 3f);
            Play.RunUntil(() => PhotonNetwork.connected, 3f);
            Call("MenuControl.createNewMultiplayerRoom");
            Assert.True(Play.Shown(Menu.selectionPanel));
            // Escape closes the selection panel without opening the quit panel.
            Do("key Escape");
            Assert.False(Play.Shown(Menu.selectionPanel));
            Assert.False(Play.Shown(Menu.quitterPanel));
            NoScriptErrors();
        }

        [Fact]
        public void TheMasterStartsOnceEveryPlayerSentItsDelayAndEachStartsShiftedByItsOwn()
        {
            // Bob's sensor is what the Bluetooth search finds (a BLE foot pod); its AI pace rule runs while slots are still empty.
            PhotonPlayer alice = AliceInBobsRoom(7);
            Do("sensor 5");
            Run(1f);
            // Bob's start round asks the others for their delays with an empty argument list.
            Assert.Empty(Sent("calculDecalageDepart"));
            // The master does not start while a player's delay is still missing.
            Assert.False(Level.force_depart);
            PhotonNetwork.RpcForTest(alice, 1, "reponseDecalageDepart", 2, 0.05f);
            Run(0.1f);
            // One delay per slot: bob's, then alice's 0.05 s, then zeros for the four AI slots.
            Assert.Equal(new object[] { 0.015f, 0.05f, 0f, 0f, 0f, 0f }, Sent("forceStartChrono"));
            Assert.True(Level.force_depart && Level.footpodConnected);
            Assert.Equal(0.015f, Level.decalageDepart);
            // The clock starts at -10 s shifted by bob's own delay; the lower bound allows for the
            // 0.1 s just run.
            Assert.InRange(Level.ftemps_course, -10f + 0.015f - 0.1f, -9.9f);
            Assert.Equal(4, GameObject.FindGameObjectsWithTag("OtherPlayers").Count(g => g.GetComponent<NetworkPlayer>() == null));
            NoScriptErrors();
        }

        [Fact]
        public void ARemoteRacerFollowsItsStreamAndItsFinishRpcRanksIt()
        {
            PhotonPlayer alice = AliceInBobsRoom();
            PlayerExtras her = Alice.GetComponent<PlayerExtras>();
            Assert.Equal("Cow(Clone)", Alice.name);
            Assert.False(Alice.GetComponent<PhotonView>().isMine);
            Assert.False(Alice.GetComponent<ANT_Mobile_Stride_HR>().enabled);
            Assert.Same(her, Level.TableauJoueur[1]);
            Assert.Equal("alice", her.nom);
            Assert.Equal("5 alice", Alice.GetComponent<NetworkPlayer>().text1.text);
            RaceStarted(alice);

            // Her samples: 30 units at 2.5 s of race, 42 at 3.5 s (12 units a second).
            PhotonNetwork.SerializeForTest(AliceView, new Vector3(30f, 0f, 1.5f), true, 1, 0.5f, 4f, false, 30f, 2.5f);
            PhotonNetwork.SerializeForTest(AliceView, new Vector3(42f, 0f, 1.5f), true, 2, 0.1f, 4f, false, 42f, 3.5f);
            Assert.Equal(12f, Alice.GetComponent<NetworkPlayer>().estimatedSpeed, 3);
            Run(0.5f);
            // Half a second after the sample at 42, she should be past 40, showing her racer
            // follows the stream rather than standing still.
            Assert.True(her.distanceParcourue > 40f, "follows her stream: " + her.distanceParcourue);
            // Bob's own stream writes eight values per sample, the same count that alice's
            // injected samples carry.
            Assert.Equal(8, PhotonNetwork.SerializeForTest(Play.Me.GetComponent<PhotonView>().viewID).Length);

            // The first argument is the racer's number, as in bob's own finish message; the second
            // is her time.
            PhotonNetwork.RpcForTest(alice, AliceView, "arriveeJoueur", 2, 15.5f);
            Assert.Equal(1, her.classementFinal);
            Assert.Equal("alice ranked 1", Play.Info);
            Assert.EndsWith("alice", Find<Text>("1arrive").text);
            Play.RunUntil(() => Play.Me.arrive, 25f);
            Assert.Equal(2, Play.Me.classementFinal);
            NoScriptErrors();
        }

        [Fact]
        public void BombsAreRelayedAndAHitOnAnotherPlayerCountsForItsThrower()
        {
            PhotonPlayer alice = AliceInBobsRoom();
            RaceStarted(alice);
            // Alice's bomb explodes on bob (her process says when): bob tells her it hit him.
            PhotonNetwork.RpcForTest(alice, 1, "instanciePetard", Play.Me.transform.position, "alice", 2500, Quaternion.identity);
            PhotonNetwork.RpcForTest(alice, 2500, "explodeMulti", 2501);
            Run(0.1f);
            // Arguments are thrower then victim: alice's bomb hit bob.
            Assert.Equal(new object[] { "alice", "bob" }, Sent("impactPositifPetard"));

            // Bob's bomb goes to all through PUNManager and explodes here; alice tells him it hit her.
            Preferences.Instance.nbBombes = 1;
            Do("key Petard");
            Assert.Equal("bob", Sent("instanciePetard")[1]);
            Play.RunUntil(() => PhotonNetwork.SentToOthers.Any(m => m.Key == "explodeMulti"), 2f);
            int hits = Play.Me.nbImpactPetard;
            // Alice reports that bob's bomb hit her, so the point goes to bob as its thrower.
            PhotonNetwork.RpcForTest(alice, 1, "impactPositifPetard", "bob", "alice");
            Assert.Equal(hits + 1, Play.Me.nbImpactPetard);
            Assert.Equal("alice has been touched, you got 1 extra point !", Play.Info);
            NoScriptErrors();
        }

        [Fact]
        public void APlayerLeavingIsAnnouncedAndTheRaceGoesOnToTheResults()
        {
            PhotonPlayer alice = AliceInBobsRoom();
            RaceStarted(alice);
            Run(2f);
            // Alice leaves mid-race, two seconds after the start.
            PhotonNetwork.RemovePlayerForTest(alice);
            Run(0.1f);
            Assert.Equal("alice disconnected...", Play.Info);
            // Her racer is removed, and only bob stays in the player list.
            Assert.DoesNotContain(GameObject.FindGameObjectsWithTag("OtherPlayers"), g => g.GetComponent<NetworkPlayer>() != null);
            Assert.Equal(new[] { PhotonNetwork.player }, PhotonNetwork.playerList);
            Play.RunUntil(() => Play.Me.arrive, 25f);
            // With her gone, bob still finishes and reaches the end-of-game panel.
            Assert.True(Play.Shown(Play.InGame.finJeuPanel));
            NoScriptErrors();
        }
    }
}
