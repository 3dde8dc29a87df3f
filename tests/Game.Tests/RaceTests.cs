/*
 * Drives the race scenes end to end through the test host. Each test sets the PlayerPrefs and
 * Preferences values the menu would leave, then loads a level scene named by type plus distance.
 * It feeds simulated sensor readings with Do commands, advances game time with Run or RunUntil,
 * and reads racer state and HUD text. Level must run before the Player, Me, Device and Menu
 * accessors, because they search whatever scene is loaded. PlayerPrefs and the Preferences
 * singleton keep their values across Level calls within a test, so a second Level inherits earlier
 * settings unless they are written again.
 */
using System;
using System.Linq;
using com.tordalor.running.xiaomimiband;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ANTHrReceiver = bike.tordalor.hrservice.ANTHrReceiver;

namespace Game.Tests
{
    /// <summary>
    /// The solo race (J14-J22) through the host's level scenes, with Preferences and PlayerPrefs as the
    /// menu leaves them. A racer covers 3 units a second per m/s, a level of d metres is 3 d units long.
    /// </summary>
    public class RaceTests : GameTest
    {
        /// <summary>Loads a level as the menu does (levelType + levelDistance, the avatar, the saved sensor type).</summary>
        internal static Niveau Level(string type, string distance, int strideType = 0, int avatar = 0)
        {
            // All four values are written before LoadScene so the level sees them while it starts,
            // as it would after leaving the menu.
            PlayerPrefs.SetInt("strideType", strideType);
            Preferences.Instance.levelType = type;
            Preferences.Instance.levelDistance = distance;
            Preferences.Instance.joueurChoisi = avatar;
            // The scene name is the plain concatenation, so "Track" and "400" load "Track400".
            Engine.LoadScene(type + distance);
            // A tenth of a second lets scene start-up spawn the player and rivals before Find
            // looks for "Parametres".
            Run(0.1f);
            return Find<Niveau>("Parametres");
        }

        /// <summary>
        /// This is looked up on every access, so after a second Level call it returns the new
        /// scene's player, not a destroyed one.
        /// </summary>
        internal static GameObject Player { get { return GameObject.FindWithTag("Player"); } }
        internal static PlayerExtras Me { get { return Player.GetComponent<PlayerExtras>(); } }
        static ANT_Mobile_Stride_HR Device { get { return Player.GetComponent<ANT_Mobile_Stride_HR>(); } }
        internal static MainMenuControl Menu { get { return Find<MainMenuControl>("Interface"); } }
        internal static string Info { get { return Menu.inGameInfoText.text; } }
        static string Shown(string name) { return Find<Text>(name).text; }
        /// <summary>
        /// Panels are shown and hidden through the Animator bool "Visible" rather than by
        /// activation, so visibility is read from that bool.
        /// </summary>
        static bool Visible(GameObject panel) { return panel.GetComponent<Animator>().GetBool("Visible"); }
        /// <summary>
        /// This fails the test when the condition is still false after the given simulated seconds,
        /// instead of returning false as Engine.RunUntil does.
        /// </summary>
        internal static void RunUntil(Func<bool> condition, float seconds) { Assert.True(Engine.RunUntil(condition, seconds), "timed out"); }

        [Fact]
        public void LevelStartPlacesTheChosenAvatarAndFiveRivals()
        {
            // Avatar 2 is expected to spawn the Cow prefab in lane 2, with the five rivals filling
            // the remaining lanes.
            Niveau n = Level("Track", "400", 0, 2);
            Assert.Equal(2, n.numero);
            Assert.Equal("Cow(Clone)", Player.name);
            Assert.Equal(2 * Host.Scenes.LaneWidth, Player.transform.position.z, 3);
            GameObject[] rivals = GameObject.FindGameObjectsWithTag("OtherPlayers");
            // Each rival's z is divided by the lane width, rounded and sorted, so lanes 0, 1, 3, 4
            // and 5 confirm that the player's lane 2 was skipped.
            Assert.Equal(new[] { 0f, 1f, 3f, 4f, 5f }, rivals.Select(r => r.transform.position.z / Host.Scenes.LaneWidth).OrderBy(z => z).Select(z => (float)Math.Round(z)));
            Assert.DoesNotContain(rivals, r => r.name.StartsWith("Cow"));
            Assert.Equal(6, n.nbJoueurs);
            Assert.Same(Me, n.TableauJoueur[2]);
            // The player sits at index 2 of TableauJoueur but carries number 3, so number is one
            // higher than the array index.
            Assert.Equal(3, Me.number);
            Assert.Same(Player.transform, Find<SmoothFollow2D>("Player Camera").target);
            Assert.Same(Player.transform, Find<InfoJoueursRace>("BandeauBas").joueurLocal);
            Assert.Same(Player, Find<MobileInput>("Mobile Canvas").input);
            Assert.Equal("Run to activate\nfoot pod", Info);
            // Without any sensor speed the countdown stays at its starting value of -10.
            Assert.Equal(-10f, n.ftemps_course);

            // ridingMode stays set into the next Level call; stride type 5 then selects the rider
            // prefabs and the trainer prompt.
            Preferences.Instance.ridingMode = true;
            Level("Track", "400", 5, 2);
            Assert.Equal("CowRider(Clone)", Player.name);
            Assert.True(Player.GetComponent<MoveOnPath3>().isBike);
            Assert.All(GameObject.FindGameObjectsWithTag("OtherPlayers"), r => Assert.Contains("RiderAI", r.name));
            Assert.Equal("Start workout to activate\ntrainer or power sensor", Info);
            NoScriptErrors();
        }

        [Fact]
        public void FirstSpeedStartsTheTenSecondCountdown()
        {
            Niveau n = Level("Track", "100");
            Run(3f);
            // Three seconds without speed still leave the foot pod unconnected and the clock
            // untouched.
            Assert.False(n.footpodConnected);
            Assert.Equal(-10f, n.ftemps_course);

            Do("sensor 3");
            RunUntil(() => n.footpodConnected, 0.1f);
            // The connection moment and the standing distance are both recorded, so the countdown
            // length and the absence of movement during it can be checked.
            float connected = Time.time, standing = Me.distanceParcourue;
            Assert.Equal("Device connected !", Info);
            RunUntil(() => Info.StartsWith("Tap screen on the right"), 3f);
            RunUntil(() => n.ftemps_course > -0.1f, 10f);
            // During the countdown the racer must not advance, even though the sensor reports 3
            // m/s.
            Assert.Equal(standing, Me.distanceParcourue);
            RunUntil(() => Info == "Start !", 0.2f);
            // The clock runs from -10 to 0, so "Start !" appears about ten seconds after the
            // connection.
            Assert.InRange(Time.time - connected, 9.95f, 10.1f);
            Run(1f);
            // One second at 3 m/s is 9 units, and the range of 8 to 10 allows for frame timing.
            Assert.InRange(Me.distanceParcourue, 8f, 10f);
            NoScriptErrors();
        }

        [Fact]
        public void RacerRunsAtTheSensorSpeedAndTheHudFollows()
        {
            PlayerPrefs.SetInt("HRActive", 1);
            // Heart rate 150 and cadence 170 are supplied before the level loads, so the first
            // connection already carries them.
            Do("sensor 3 150 170");
            Niveau n = Level("Track", "400");
            // Race time 20 is reached about 30 s after loading: a 10 s countdown followed by 20 s
            // of running.
            RunUntil(() => n.ftemps_course >= 20f, 31f);
            Run(0.35f);
            // At 3 m/s the racer covers 9 units a second, so 20.35 s gives about 183.2 units,
            // checked within 2 units either way.
            Assert.InRange(Me.distanceParcourue, 9f * 20.35f - 2f, 9f * 20.35f + 2f);
            // 3 m/s times 3.6 gives the 10.8 km/h shown on the HUD.
            Assert.Equal("10.8", Shown("Speedjl"));
            Assert.Equal("150", Shown("HRjl"));
            Assert.Equal("170", Shown("Cadjl"));
            Assert.Equal(" 0:00:20", Shown("Temps"));
            // Running 3 m/s for 20.35 s covers about 61 m, which the HUD shows as 0.06 km.
            Assert.Equal("0.06", Shown("Distance"));
            Assert.Equal("1", Shown("Rang"));
            // With no finish time yet, the player's ranking line shows "-:-:--" in place of a
            // time.
            Assert.StartsWith("1 You  -:-:--\n2 ", Shown("ClassementText"));

            Do("key Jump");
            Run(0.1f);
            Assert.True(Player.transform.position.y > 1.5f, "jumps");
            Run(2f);
            float before = Me.distanceParcourue;
            Do("key UTurn");
            Run(1f);
            // After a UTurn the racer runs back along the course, so the distance covered shrinks.
            Assert.True(Me.distanceParcourue < before, "turned round");
            Assert.True(Menu.uturnIndicator.activeSelf);

            Do("sensor 0");
            // Half a second lets the zero speed take hold before the distance is sampled and
            // compared one second later.
            Run(0.5f);
            before = Me.distanceParcourue;
            Run(1f);
            Assert.Equal(before, Me.distanceParcourue);
            NoScriptErrors();
        }

        [Theory]
        [InlineData(0, "10.8")]
        [InlineData(3, "10.8")]
        [InlineData(4, "10.8")]
        [InlineData(5, "194")]
        [InlineData(7, "10.8")]
        [InlineData(8, "194")]
        public void EachSensorTypeFeedsTheRace(int strideType, string speedShown)
        {
            // The address is saved so that sensor types connecting by address find the simulated
            // device.
            PlayerPrefs.SetString("btleFootpodAdress", SmartBandManager.FoundAddress);
            Do("sensor 3");
            Niveau n = Level("Track", "400", strideType);
            Run(15f);
            Assert.True(n.footpodConnected);
            // Whatever the type, the device reads the 3 m/s sent by the sensor command.
            Assert.Equal(3f, Device.valeurSpeed, 3);
            // Types 5 and 8 put 194 in the speed field, while the other types show 10.8 km/h.
            Assert.Equal(speedShown, Shown("Speedjl"));
            // The sensor distance counts each metre once (trainers: speed times time).
            Assert.InRange(Device.valeurdst, 3f * Time.time - 4f, 3f * Time.time + 1f);
            // After the 10 s countdown, about 5 s remain in the 15 s run, and more than 36 units
            // means at least 4 s at 9 units a second.
            Assert.True(Me.distanceParcourue > 9f * 4f);
            NoScriptErrors();
        }

        [Fact]
        public void FinishShowsTimeAndRankAndSavesTheRewards()
        {
            // At 10 m/s the 100 m level, which is 300 units long, takes 10 s at 30 units a second.
            Do("sensor 10");
            Niveau n = Level("Track", "100");
            RunUntil(() => Me.arrive, 25f);
            Assert.Equal(1, Me.classementFinal);
            Assert.InRange(Me.ftempsFinal, 9.9f, 10.2f);
            // The first row of the finish board, "1arrive", begins with the player's formatted
            // finish time.
            Assert.StartsWith(InfoJoueursRace.retourneTempsComplet(Me.ftempsFinal), Shown("1arrive"));
            Assert.True(Visible(Menu.finJeuPanel));
            Assert.Equal(1, PlayerPrefs.GetInt("oneLevelFinished"));
            // After the win, the fitness level, the AI level and the FitnessLevel1 copy are all
            // set to 15.
            Assert.Equal(15, PlayerPrefs.GetInt("FitnessLevel"));
            Assert.Equal(15, PlayerPrefs.GetInt("AILevel"));
            Assert.Equal(15, PlayerPrefs.GetInt("FitnessLevel1"));
            // The run's totals are added: 100 m for the level and 10 s of play.
            Assert.Equal(100.0, Preferences.Instance.dstParcourue);
            Assert.Equal(10, Preferences.Instance.timePlayed);
            RunUntil(() => Info.StartsWith("Great"), 5f);
            Assert.Equal("Great, level intensity was 15\nYour fitness level is 15", Info);
            // finNiveau stays false while only the player has finished.
            Assert.False(n.finNiveau);
            NoScriptErrors();
        }

        [Fact]
        public void RanksFollowDistanceThenFinishTimes()
        {
            // 3.5 m/s gives the player 10.5 units a second.
            Do("sensor 3.5");
            Niveau n = Level("Track", "100");
            // Five rivals of distinct paces around the player's (10.5 units a second): 9.6 to 17.3.
            PlayerExtras[] rivals = n.TableauJoueur.Where(p => p != Me).ToArray();
            // kSpeed runs 1.0, 1.2, 1.4, 1.6 and 1.8 for rivals 0 to 4.
            for (int i = 0; i < rivals.Length; i++) rivals[i].kSpeed = 1f + 0.2f * i;
            RunUntil(() => n.ftemps_course >= 5f, 16f);
            foreach (PlayerExtras p in n.TableauJoueur)
                Assert.Equal(1 + n.TableauJoueur.Count(q => q.distanceParcourue > p.distanceParcourue), p.rang);
            // The four rivals with kSpeed 1.2 to 1.8 lead and rival 0 trails, which puts the
            // player fifth.
            Assert.Equal(5, Me.rang);
            Assert.Equal("5", Shown("Rang"));

            RunUntil(() => n.finNiveau, 40f);
            // Finishing order runs opposite to kSpeed: rival 0 finishes sixth and rival 4 finishes
            // first.
            Assert.Equal(new[] { 6, 4, 3, 2, 1 }, rivals.Select(p => p.classementFinal));
            Assert.Equal(5, Me.classementFinal);
            foreach (PlayerExtras p in n.TableauJoueur)
                Assert.EndsWith("  " + p.nom, Shown(p.classementFinal + "arrive"));
            // The last message announces the final finisher.
            Assert.Equal(rivals[0].nom + " ranked 6", Info);
            NoScriptErrors();
        }

        [Fact]
        public void ReplayRunsAFreshRaceAndQuitGoesBackToTheMenu()
        {
            // The menu scene is registered so that quitting has a scene to load.
            Engine.RegisterScene(Host.Scenes.Menu, () => new GameObject("Menu"));
            PlayerPrefs.SetInt("AILevel", 20);
            Do("sensor 10");
            Niveau n = Level("Track", "100");
            RunUntil(() => n.finNiveau, 30f);
            Assert.Equal(1, Me.classementFinal);
            // The first win raises the fitness level to 15, the value later checked to survive the
            // slow replay.
            Assert.Equal(15, PlayerPrefs.GetInt("FitnessLevel"));

            // Slow rivals for the next race; the last race's rival times must not count.
            Do("set Interface MainMenuControl.AISpeedInputField 1");
            // setAISpeed commits the field's 1 to AILevel before the replay starts.
            Do("call Interface MainMenuControl.setAISpeed");
            Do("call Interface MainMenuControl.replayLocalGame");
            Assert.False(Visible(Menu.finJeuPanel));
            // Replay resets every racer's time, rank, arrival flag and distance in place, on the
            // same Niveau instance.
            Assert.All(n.TableauJoueur, p => Assert.True(p.ftempsFinal == 0 && p.classementFinal == 0 && !p.arrive && p.distanceParcourue == 0));
            Assert.All(n.tempsFinaux, t => Assert.Equal(0f, t));
            // At 4 m/s, 100 m takes 25 s, which is the range checked below.
            Do("sensor 4");
            RunUntil(() => Me.arrive, 40f);
            Assert.InRange(Me.ftempsFinal, 24.9f, 25.2f);
            Assert.Equal(1, Me.classementFinal);
            Assert.StartsWith(InfoJoueursRace.retourneTempsComplet(Me.ftempsFinal), Shown("1arrive"));
            // A slower race keeps the fitness level it reached.
            Assert.Equal(15, PlayerPrefs.GetInt("FitnessLevel"));
            // AILevel stays at the 1 chosen before the replay rather than rising after the win.
            Assert.Equal(1, PlayerPrefs.GetInt("AILevel"));

            Do("call Interface MainMenuControl.quitterJeuLocal");
            // Quitting first opens a confirmation panel; only quitterPourDeVrai leaves the scene.
            Assert.True(Visible(Menu.quitPanel));
            Do("call Interface MainMenuControl.quitterPourDeVrai");
            // One Step lets the requested scene change take effect before the active scene is
            // read.
            Engine.Step();
            Assert.Equal(Host.Scenes.Menu, Engine.ActiveScene);
            NoScriptErrors();
        }

        [Fact]
        public void WithoutSensorThePanelOffersAManualSpeed()
        {
            // A Bluetooth foot pod that was never paired: nothing connects.
            Niveau n = Level("Track", "400", 4);
            Run(59f);
            Assert.False(Visible(Menu.noSensorPanel));
            Run(1.5f);
            // The no-sensor panel appears between 59 and 60.5 s after loading.
            Assert.True(Visible(Menu.noSensorPanel));
            Assert.False(n.footpodConnected);

            Do("call Interface MainMenuControl.playWithoutSensorButtonClick");
            // Playing without a sensor sets a manual speed of 2.777 m/s.
            Assert.Equal(2.777f, Device.valeurSpeed);
            Assert.False(Menu.PlayWithoutSensorButton.activeSelf);
            Assert.True(Menu.manualSpeedButtons.activeSelf);
            Run(0.1f);
            Assert.True(n.footpodConnected);
            // 2.777 times 3.6 is about 9.997, which the HUD shows as 10.
            Assert.Equal("10", Shown("Speedjl"));
            Do("call Interface MainMenuControl.increaseSpeedManual");
            Do("key UpArrow");
            // increaseSpeedManual and each UpArrow press add 0.13888 m/s; DownArrow takes one step
            // back off.
            Assert.Equal(2.777f + 2 * 0.13888f, Device.valeurSpeed, 4);
            Do("key DownArrow");
            Assert.Equal(2.777f + 0.13888f, Device.valeurSpeed, 4);
            for (int i = 0; i < 10; i++) Do("key UpArrow");
            // Ten more presses would pass 3.8888, so the speed stops at that ceiling.
            Assert.Equal(3.8888f, Device.valeurSpeed);

            // An ANT foot pod and strap running: playing without them stops them.
            PlayerPrefs.SetInt("HRActive", 1);
            Level("Track", "400", 0);
            Assert.True(ANTHrReceiver.connected == 1 && ANTHrReceiver.HRStarted);
            Do("call Interface MainMenuControl.playWithoutSensorButtonClick");
            // The button stops both the foot pod connection and the heart-rate reading.
            Assert.False(ANTHrReceiver.connected == 1 || ANTHrReceiver.HRStarted);
            NoScriptErrors();
        }

        [Fact]
        public void InGameSettingsTakeEffect()
        {
            PlayerPrefs.SetInt("FitnessLevel", 5);
            PlayerPrefs.SetInt("AILevel", 5);
            PlayerPrefs.SetInt("isTrainingModeOn", 1);
            Level("Track", "400");
            Do("call Interface MainMenuControl.showAISpeedPanel");
            Assert.True(Visible(Menu.AISpeedPanel));
            Do("call Interface MainMenuControl.increaseAISpeed");
            // Starting from AILevel 5 with fitness 5, the first increase gives 6 and the second is
            // refused with the warning below.
            Do("call Interface MainMenuControl.increaseAISpeed");
            Assert.Equal("6", Menu.AISpeedInputField.text);
            Assert.StartsWith("You need to increase your Fitness Level", Info);
            Do("call Interface MainMenuControl.setAISpeed");
            Assert.Equal(6, PlayerPrefs.GetInt("AILevel"));
            // Level 6 gives each AI a kSpeed of 6 / 3.6 / 3.2, about 0.521.
            Assert.All(UnityEngine.Object.FindObjectsOfType<AISpeedModifier>(), a => Assert.Equal(6f / 3.6f / 3.2f, a.GetComponent<PlayerExtras>().kSpeed, 4));

            TrainingIndicator training = Find<TrainingIndicator>("TrainingIndicator");
            // The target is read before the FTP changes, so the scaling can be checked afterwards.
            float target = training.consigne;
            Do("call Interface MainMenuControl.afficherFTPPanel");
            Assert.True(Visible(Menu.Run1hPanel));
            Do("set Interface MainMenuControl.Run1hInputField 12");
            Do("call Interface MainMenuControl.saveRun1h");
            // 12 km/h becomes 3.333 m/s before speedToPower turns it into an FTP.
            float ftp = Preferences.speedToPower(12f / 3.6f);
            Assert.Equal(ftp, PlayerPrefs.GetFloat("FTPValue"), 3);
            // The existing target is rescaled by the new FTP over FTPDefaultValue.
            Assert.Equal(target * ftp / Preferences.FTPDefaultValue, training.consigne, 3);
            Assert.False(Visible(Menu.Run1hPanel));

            Do("call Interface MainMenuControl.setUTurnOff");
            Assert.Equal(0, PlayerPrefs.GetInt("MoonRunTurns"));
            Do("call Interface MainMenuControl.rendreMuet");
            // rendreMuet clears musiqueActive, while the Music Handler's AudioSource mute flag
            // still reads false.
            Assert.False(Find<AudioSource>("Music Handler").mute);
            Assert.Equal(0, PlayerPrefs.GetInt("musiqueActive"));
            Do("call Interface MainMenuControl.lederboardFinNiveau");
            // The last URL opened carries the current level number, 2, as its level parameter.
            Assert.Equal("https://leaderboard.example/best-scores?level=2", Engine.OpenedUrls.Last());
            NoScriptErrors();
        }

        [Fact]
        public void AISpeedIsCappedByTheFitnessLevelUnlessPro()
        {
            Level("Track", "100");
            // With the default fitness, levels 1 to 7 are accepted and 0 and 8 are refused.
            Assert.Equal(new[] { false, true, true, false }, new[] { 0, 1, 7, 8 }.Select(Menu.checkAISpeed));
            PlayerPrefs.SetInt("FitnessLevel", 19);
            // At fitness 19, level 20 is the highest accepted.
            Assert.Equal(new[] { true, false }, new[] { 20, 21 }.Select(Menu.checkAISpeed));
            PlayerPrefs.SetInt("FitnessLevel", 1);
            Preferences.Instance.proVersion = true;
            // Pro accepts level 20 even at fitness 1, but 0 and 21 stay refused.
            Assert.Equal(new[] { false, true, false }, new[] { 0, 20, 21 }.Select(Menu.checkAISpeed));
        }

        [Fact]
        public void TrainingProgrammeShowsTheTargetAndStepsThroughIt()
        {
            // As the menu leaves them: training mode on, the FTP, the workout picked ("Interval 2": 0.7 FTP, 0.85 FTP from 10 s, 0 from 30 s).
            PlayerPrefs.SetInt("isTrainingModeOn", 1);
            PlayerPrefs.SetFloat("FTPValue", 200f);
            Preferences.Instance.entrainementChoisi = 8;
            Do("sensor 3");
            Niveau n = Level("Track", "400");
            TrainingIndicator training = Find<TrainingIndicator>("TrainingIndicator");
            Assert.True(training.gameObject.activeSelf);
            // Race time 2 plus 0.35 s gives 2.35 s into the first step.
            RunUntil(() => n.ftemps_course >= 2f, 13f);
            Run(0.35f);
            Assert.Equal("8.2", training.consigneText.text);
            // The first step ends at 10 s, so 10 − 2.35 = 7.65 s remain, shown truncated as "7 s".
            Assert.Equal("7 s", training.tempsText.text);
            // The runner's 10.8 km/h against the 8.2 target turns the background red.
            Assert.Equal(Color.red, training.fondPuissance.color);

            RunUntil(() => training.indiceConsigneEnCours == 1, 9f);
            // The second step lasts from 10 s to 30 s, hence "for 20s".
            Assert.Equal("9.6 km/h for 20s", Info);
            // 2.5 m/s is 9.0 km/h, which against the 9.6 target turns the background green.
            Do("sensor 2.5");
            Run(0.35f);
            Assert.Equal("9.6", training.consigneText.text);
            Assert.Equal(new Color(0f, 1f, 0f), training.fondPuissance.color);

            RunUntil(() => training.indiceConsigneEnCours == 2, 21f);
            Assert.StartsWith("End of training session", Info);

            // The doubled pyramid steps on through its recovery at 250 s (30 s, then the second pyramid).
            Preferences.Instance.entrainementChoisi = 16;
            Do("sensor 1");
            // Stride type 5 shows steps in watts, as "166W".
            n = Level("Track", "5000", 5);
            training = Find<TrainingIndicator>("TrainingIndicator");
            // The 265 s allowance covers the 10 s countdown plus the 250 s recovery mark.
            RunUntil(() => training.indiceConsigneEnCours == 10, 265f);
            Assert.Equal("166W for 30s", Info);

            // On a phone set to French (a comma for decimals) the workouts still read.
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("fr-FR");
            try
            {
                Preferences.Instance.entrainementChoisi = 1;
                Level("Track", "400", 5);
                Run(0.35f);
                Assert.Equal("130 W", Find<TrainingIndicator>("TrainingIndicator").consigneText.text);
            }
            finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
            NoScriptErrors();
        }

        [Fact]
        public void RaceTargetIsTheFtpTimesTheDistanceFactor()
        {
            PlayerPrefs.SetInt("isTrainingModeOn", 1);
            PlayerPrefs.SetFloat("FTPValue", 200f);
            Preferences.Instance.entrainementChoisi = 40; // the last entry: no workout, the race pace
            Level("Track", "42195", 5);
            Run(0.35f);
            // 162 W from an FTP of 200 W means a factor of 0.81 for the 42195 m level.
            Assert.Equal("162 W", Find<TrainingIndicator>("TrainingIndicator").consigneText.text);
        }

        [Fact]
        public void TrainerResistanceFollowsTheSlope()
        {
            PlayerPrefs.SetFloat("defaultResistanceTrainer", 20f);
            PlayerPrefs.SetFloat("defaultMaxResistanceTrainer", 60f);
            Do("sensor 5");
            Level("Trail", "100", 8);
            // The first value sent to the trainer is the default resistance of 20.
            Assert.Equal(20f, ANTHrReceiver.TrainerValues[0]);
            Run(30f);
            float[] sent = ANTHrReceiver.TrainerValues.ToArray();
            // 28 to 32 values over 30 s means about one value a second.
            Assert.InRange(sent.Length, 28, 32);
            Assert.Contains(sent, v => v > 25f);
            Assert.Contains(sent, v => v < 17f);
            // The trail's slope pushes resistance above 25 and below 17, yet every value stays
            // between 10 and 40.
            Assert.All(sent, v => Assert.InRange(v, 10f, 40f));
            NoScriptErrors();
        }
    }
}
