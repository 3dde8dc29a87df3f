/*
 * Scene-level tests of the race extras and rules, driving the host's level scenes with sensor and
 * key commands and reading the resulting game objects. Each test sets its preferences and a sensor
 * reading, loads a level through RaceTests' Level, then waits on game state. It uses RunUntil and
 * fixed Run steps whose lengths follow the game's timings, such as the roughly two-second
 * invincibility after a hit and the ten-second bomb spacing. The player is looked up afresh
 * through Player and Me, because a respawn replaces its object.
 */
using System;
using System.Linq;
using com.tordalor.running.xiaomimiband;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.RaceTests;
using ANTHrReceiver = bike.tordalor.hrservice.ANTHrReceiver;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// The race extras, the rider kit, the cameras and the effects (J45-J52) as a racer meets them in the host's
    /// level scenes (Track: rabbits; Steeple: hurdles; Trail: pads and zones; Castle: enemies; Space: pacers), then
    /// Health's rules, the bombs' spacing and the jumping score.
    /// </summary>
    public class ExtrasTests : GameTest
    {
        /// <summary>
        /// Read from the current Player object, so it follows a respawned player too.
        /// </summary>
        static float X { get { return Player.transform.position.x; } }

        [Fact]
        public void J45_ABombThrownExplodesAndScoresAHitOnARival()
        {
            // Two bombs, so one can be thrown and one is left to show in BombeText.
            Preferences.Instance.nbBombes = 2;
            Do("sensor 2");
            Niveau n = Level("Track", "100");
            // Bombs are thrown only after the start is given.
            RunUntil(() => n.depart_donne, 12f);
            Do("key Petard");
            GameObject bombe = GameObject.Find("petard(Clone)");
            Assert.NotNull(bombe);
            Assert.Equal(1, Preferences.Instance.nbBombes);
            // The bomb explodes within 1.1 s of the throw, and the explosion it leaves is gone a
            // second later.
            RunUntil(() => bombe == null, 1.1f);
            GameObject explosion = GameObject.Find("Explosion(Clone)");
            Assert.NotNull(explosion);
            RunUntil(() => Me.nbImpactPetard == 1, 0.5f);
            Assert.Equal("You got 1 extra point !", Info);
            Assert.Equal("1", Find<Text>("BombeText").text);
            // The hit rival is the one left at health 2. It stays Damaged until it returns to
            // Chase within 1.5 s, and the hit is counted once.
            EnemyHealth hit = n.TableauJoueur.Select(p => p.GetComponent<EnemyHealth>()).First(h => h != null && h.currentHealth == 2);
            Assert.Equal(EnemyAI.State.Damaged, hit.ai.state);
            Run(1f);
            Assert.True(explosion == null);
            RunUntil(() => hit.ai.state == EnemyAI.State.Chase, 1.5f);
            Assert.Equal(1, Me.nbImpactPetard);
            NoScriptErrors();
        }

        [Fact]
        public void J46_ARabbitComingDownTheLaneTurnsBackAndIsCaught()
        {
            Do("sensor 3");
            Level("Track", "100");
            RunUntil(() => Info == "Follow the rabbit...", 25f);
            GameObject lapin = GameObject.Find("Lapin(Clone)");
            // The rabbit appears with this message, and its Animator's demitour flag is already
            // set.
            Assert.True(lapin.GetComponent<Animator>().GetBool("demitour"));
            float x = lapin.transform.position.x;
            Run(0.2f);
            // A larger x 0.2 s later means it is moving ahead of the racer.
            Assert.True(lapin.transform.position.x > x, "runs away");
            RunUntil(() => Me.nbRabbitCatched == 1, 5f);
            Assert.Equal("You catched the rabbit : 2 extra point !", Info);
            Run(0.1f);
            // Once caught it scores 2 points and is destroyed within the next frames.
            Assert.True(lapin == null);
            NoScriptErrors();
        }

        [Fact]
        public void J47_HurdlesTouchedAreCountedAndRivalsJumpThem()
        {
            PlayerPrefs.SetInt("AILevel", 12);
            Do("sensor 3");
            Niveau n = Level("Steeple", "100");
            RunUntil(() => Me.nbContactHaie == 1, 25f);
            // The counted hurdle is the one lying at the player's z, within 0.01.
            ContactHaie haie = Object.FindObjectsOfType<ContactHaie>().Single(h => h.contactComptabilise && Math.Abs(h.transform.position.z - Player.transform.position.z) < 0.01f);
            Assert.True(haie.GetComponent<Animator>().GetBool("contact"));
            Run(3.1f);
            // 3.1 s after the contact the hurdle's collider is off.
            Assert.False(haie.GetComponent<BoxCollider>().enabled);
            RunUntil(() => Me.arrive, 30f);
            // The player touches every row, while no rival touches any.
            Assert.Equal(Host.Scenes.HurdleRows, Me.nbContactHaie);
            Assert.All(n.TableauJoueur.Where(p => p != Me), p => Assert.Equal(0, p.nbContactHaie));
            NoScriptErrors();
        }

        [Fact]
        public void J48_CastleEnemiesHurtTheRacerWhoRespawnsAtItsPoint()
        {
            Do("sensor 3");
            Niveau n = Level("Castle", "100");
            // d is one lap's length; the first hit comes at 0.1·d − 5, e.g. x 5 for d = 100,
            // compared to one decimal place.
            float d = n.distanceTour;
            Health h = Player.GetComponent<Health>();
            RunUntil(() => h.currentHealth == 2, 20f);
            Assert.True(h.invincibility);
            Assert.Equal(0.1f * d - 5f, X, 1);
            // The jump is sent only once the wait after the hit is over. It then gives health 3
            // back, plays the sound and removes the Coeur object.
            RunUntil(() => Player.GetComponent<MoveOnPath3>().waitingTime <= 0f, 1.5f);
            Do("key Jump");
            RunUntil(() => h.currentHealth == 3, 5f);
            Assert.True(Find<AudioSource>("Sound Handler").isPlaying);
            Run(0.1f);
            Assert.Null(GameObject.Find("Coeur"));

            // The scene has no Tonneau; the boar's enemyProche flag is set before its hit.
            Assert.Null(GameObject.Find("Tonneau"));
            Animator sanglier = GameObject.Find("Sanglier(Clone)").GetComponent<Animator>();
            RunUntil(() => sanglier.GetBool("enemyProche"), 10f);
            RunUntil(() => h.currentHealth == 2, 2f);
            // The fall sets kSpeed to 0.9, which the respawned racer keeps.
            RunUntil(() => Info == "Speed reduced due to falling", 20f);
            Assert.Equal(0.9f, Me.kSpeed, 3);

            GameObject before = Player;
            // The old player object is destroyed before the respawn creates a new one.
            RunUntil(() => before == null, 10f);
            // Back at the point the boar set (the lane's curve catches up with it in a few steps, within a stride).
            Run(0.2f);
            // The respawn lands within 3 behind the boar's point and past a quarter lap.
            Assert.InRange(X, h.respawnPoint.x - 3f, h.respawnPoint.x);
            Assert.True(X > 0.25f * d);
            h = Player.GetComponent<Health>();
            // A respawned racer has full health and invincibility and is not ready to run until
            // about 2 s later. It keeps index 2 in TableauJoueur with the five rivals intact, and
            // the camera follows the new object.
            Assert.True(h.currentHealth == 3 && h.invincibility && !Me.pretACourir);
            Assert.Equal(0.9f, Me.kSpeed, 3);
            Assert.Same(Me, n.TableauJoueur[2]);
            Assert.Equal(5, n.TableauJoueur.Count(p => p != null && p.CompareTag("OtherPlayers")));
            Assert.Same(Player.transform, Find<SmoothFollow2D>("Player Camera").target);
            Run(2.1f);
            Assert.True(Me.pretACourir);
            // Once ready, the racer moves again and the race clock has kept running.
            string time = Find<Text>("Temps").text;
            float x = X;
            Run(1f);
            Assert.True(X > x);
            Assert.NotEqual(time, Find<Text>("Temps").text);
            Assert.True(n.ftemps_course > 20f);

            // An enemy with no respawn point of its own still hurts.
            GameObject pieu = new GameObject("Pieu", typeof(BoxCollider)) { tag = "Enemy" };
            // The object is placed 5 ahead in the player's lane, with only a collider and the
            // Enemy tag.
            pieu.transform.position = new Vector3(X + 5f, 0.5f, Player.transform.position.z);
            RunUntil(() => h.currentHealth == 2, 5f);
            NoScriptErrors();
        }

        [Fact]
        public void J49_TrailFeaturesActOnTheRiderAndTheRivals()
        {
            Preferences.Instance.ridingMode = true;
            PlayerPrefs.SetInt("AILevel", 12);
            Do("sensor 5");
            Niveau n = Level("Trail", "100", 8);
            float d = n.distanceTour, last = 0f, highest = 0f;
            MoveOnPath3 mop = Player.GetComponent<MoveOnPath3>(), rival = n.TableauJoueur[0].GetComponent<MoveOnPath3>();
            // The loop records each trail feature the moment it happens, until the player is past
            // 0.8·d + 2.
            bool turned = false, teleported = false, ramp = false, wheel = false;
            RunUntil(() =>
            {
                // Height is tracked only in the first 30 percent of the lap.
                if (X < 0.3f * d) highest = Math.Max(highest, Player.transform.position.y);
                ramp |= mop.angleForceActive && Mathf.Round(Player.transform.localEulerAngles.x) == 340f;
                wheel |= Player.GetComponentInChildren<WheelContact>().inCollision;
                turned |= !rival.sensDirect;
                // A rival jump of more than 10 in x after it has turned counts as a teleport; last
                // keeps the previous frame's x.
                teleported |= turned && rival.transform.position.x - last > 10f;
                last = rival.transform.position.x;
                return X > 0.8f * d + 2f;
            }, 40f);
            Assert.True(highest > 10f, "jump pad");
            Assert.True(ramp && wheel && turned && teleported);
            // By the end the rival faces forward again and is past 0.4·d.
            Assert.True(rival.sensDirect && rival.transform.position.x > 0.4f * d);
            Assert.Equal("Great, you ride as a professionnal freerider !", Info);
            Assert.Contains(60f, ANTHrReceiver.TrainerValues);
            Assert.False(Find<ResetRotation>("Planche").on);
            Assert.True(Logged("Collision animal : Animal"));
            NoScriptErrors();
        }

        [Fact]
        public void J50_ThePacersRunTheirLaneBesideTheTrack()
        {
            Do("sensor 3");
            Niveau n = Level("Space", "100");
            GameObject pilote = GameObject.Find("Pilote");
            RunUntil(() => n.ftemps_course > 3f, 14f);
            // Three seconds into the race the Pilote is between 24 and 30 in x, grounded, animated
            // at speed 9 and playing its "pas" clip.
            Assert.InRange(pilote.transform.position.x, 24f, 30f);
            Assert.True(pilote.GetComponent<CharacterMotor>().collision.grounded);
            Animator a = pilote.GetComponent<Animator>();
            Assert.True(a.GetBool("Grounded"));
            Assert.Equal(9f, a.GetFloat("Speed"), 0);
            AudioSource pas = pilote.GetComponent<AudioSource>();
            Assert.True(pas.isPlaying && pas.clip.name == "pas");
            foreach (string pacer in new[] { "Wagonnet", "Draisine" })
            {
                Transform t = GameObject.Find(pacer).transform;
                float x = t.position.x;
                Run(1f);
                // Each pacer advances 7 to 9.5 per second on the lane beyond the track's lanes, at
                // z = Lanes × LaneWidth.
                Assert.InRange(t.position.x - x, 7f, 9.5f);
                Assert.Equal(Host.Scenes.Lanes * Host.Scenes.LaneWidth, t.position.z, 3);
            }

            // The Draisine turned round late in a segment turns where it is, then rides back.
            MoveOnPath2 draisine = GameObject.Find("Draisine").GetComponent<MoveOnPath2>();
            Func<int, float> wx = i => draisine.targets[i].position.x;
            // Waits until the Draisine is more than 70 percent of the way from its current
            // waypoint to the next, e.g. past x 17 between waypoints at 10 and 20.
            RunUntil(() => (draisine.transform.position.x - wx(draisine.currentWaypoint)) / (wx(draisine.nextWaypoint) - wx(draisine.currentWaypoint)) > 0.7f, 5f);
            float xd = draisine.transform.position.x;
            Do("key J");
            Run(0.2f);
            // Key J turns it where it stands (within 1.5 for the first 0.2 s), then it rides back
            // by more than 3.
            Assert.InRange(draisine.transform.position.x, xd - 1.5f, xd + 1.5f);
            Run(1f);
            Assert.True(draisine.transform.position.x < xd - 3f);
            NoScriptErrors();
        }

        [Fact]
        public void J51_CamerasFollowFromTheLevelsFirstFrame()
        {
            // The frame time is fixed before the level loads.
            Engine.FrameTime = 1f / 60f;
            Do("sensor 3");
            Niveau n = Level("Space", "100");
            NoScriptErrors();
            Transform me = Player.transform, pilote = GameObject.Find("Pilote").transform;
            Transform[] cams = { Find<Transform>("Player Camera"), Find<Transform>("Camera Pilote"), Find<Transform>("Seconde Camera") };
            RunUntil(() => n.ftemps_course > 2f, 13f);
            // The third camera's offset is taken after 2 s of race and must be unchanged a second
            // later. The other two cameras trail their targets by 5 and 10 in x.
            Vector3 offset = cams[2].position - me.position;
            Run(1f);
            Assert.Equal(me.position.x - 5f, cams[0].position.x, 0);
            Assert.Equal(pilote.position.x - 10f, cams[1].position.x, 0);
            Assert.Equal(offset, cams[2].position - me.position);
            NoScriptErrors();
        }

        [Fact]
        public void J52_TheLevelsEffectsRun()
        {
            Preferences.Instance.ridingMode = true;
            Level("Steeple", "100", 5);
            // These are checked right after loading, so each effect must already be set up on the
            // level's first frames.
            Assert.All(Object.FindObjectsOfType<WaypointMaterialChange>(), w => Assert.False(w.GetComponent<MeshRenderer>().enabled));
            Assert.All(Object.FindObjectsOfType<CustomMaterialMobile>(), c => Assert.Same(c.mat, c.GetComponent<Renderer>().material));
            Assert.Equal(0.5f, Find<Image>("BoutonSaut").color.a);
            Assert.NotNull(Player.transform.Find("RoueAvant").GetComponent<iTween>());
            Assert.NotEmpty(GameObject.Find("Arbres").GetComponentsInChildren<MeshRenderer>());
            Assert.All(GameObject.Find("Rochers").GetComponentsInChildren<MeshRenderer>(), r => Assert.Equal(0f, r.transform.position.y));
            Quaternion moulin = GameObject.Find("Moulin").transform.rotation;
            Image gif = Find<Image>("BombeAnimee");
            Sprite[] frames = Find<animateGIF>("BombeAnimee").frames;
            LEDMessage led = Find<LEDMessage>("LEDBoard");
            // The bomb GIF and the LED board alternate; half a second later each shows its other
            // sprite.
            Assert.Same(frames[1], gif.sprite);
            Assert.Same(led.spriteText, led.cadreImage.sprite);
            Run(0.5f);
            Assert.Same(frames[0], gif.sprite);
            Assert.Same(led.spriteVide, led.cadreImage.sprite);
            Assert.NotEqual(moulin, GameObject.Find("Moulin").transform.rotation);
            Sprite[] frames2 = Find<animateGIFMultiplayer>("MultiAnimee").frames2;
            RunUntil(() => Find<Image>("MultiAnimee").sprite == frames2[3], 2f);
            // One Increase sets the counter text to "x1".
            Do("call Compteur Counter.Increase");
            Assert.Equal("x1", Find<Text>("Compteur").text);

            // The club's banner is loaded for PRO only.
            Assert.Null(Find<Renderer>("ClubBanner").material.mainTexture);
            Preferences.Instance.proVersion = true;
            Level("Steeple", "100", 5);
            // After reloading with PRO, the banner has a texture 64 pixels wide.
            Assert.Equal(64, Find<Renderer>("ClubBanner").material.mainTexture.width);
            NoScriptErrors();
        }

        [Fact]
        public void Rule_HealthIgnoresDamageWhileInvincibleHealsUpToItsMaximumAndARivalDiesAtZero()
        {
            Do("sensor 3");
            Niveau n = Level("Track", "100");
            RunUntil(() => n.depart_donne, 12f);
            Health h = Player.GetComponent<Health>();
            // The second Damage lands during the first one's invincibility and is ignored; after
            // 2.1 s a hit counts again.
            h.Damage(1);
            h.Damage(1);
            Assert.Equal(2, h.currentHealth);
            Run(2.1f);
            h.Damage(1);
            Assert.Equal(1, h.currentHealth);
            // Heal is capped at the maximum of 3.
            h.Heal(5);
            Assert.Equal(3, h.currentHealth);

            EnemyHealth rival = n.TableauJoueur[0].GetComponent<EnemyHealth>();
            // Three hits 2.1 s apart kill the rival; once it is destroyed its slot in finJoueur is
            // marked.
            rival.Damage(1);
            Run(2.1f);
            rival.Damage(1);
            Run(2.1f);
            rival.Damage(1);
            Assert.Equal(EnemyAI.State.Dead, rival.ai.state);
            Assert.Equal("Dead", rival.GetComponent<Animator>().currentState);
            RunUntil(() => rival == null, 2f);
            Run(0.1f);
            Assert.True(n.finJoueur[0]);
            NoScriptErrors();
        }

        [Fact]
        public void Rule_BombsAreTenSecondsApartWhileAnyAreLeft()
        {
            Preferences.Instance.nbBombes = 2;
            Do("sensor 3");
            Niveau n = Level("Track", "400");
            RunUntil(() => n.depart_donne, 12f);
            Do("key Petard");
            // A second press right away is refused, leaving 1 bomb and a single Petard.
            Do("key Petard");
            Assert.Equal(1, Preferences.Instance.nbBombes);
            Assert.Single(Object.FindObjectsOfType<Petard>());
            // At 9.8 s a press is still refused; at 10.1 s it is accepted and the last bomb goes.
            Run(9.8f);
            Do("key Petard");
            Assert.Equal(1, Preferences.Instance.nbBombes);
            Run(0.3f);
            Do("key Petard");
            Assert.Equal(0, Preferences.Instance.nbBombes);
            Run(10.1f);
            // With none left a press does nothing, and by then the thrown bombs are gone.
            Do("key Petard");
            Assert.Equal(0, Preferences.Instance.nbBombes);
            Assert.Empty(Object.FindObjectsOfType<Petard>());
        }

        [Fact]
        public void Rule_TheJumpingScoreIsTheShareOfHurdlesCleared()
        {
            // The footpod address is set to the band manager's found address before the belt
            // command runs.
            PlayerPrefs.SetString("btleFootpodAdress", SmartBandManager.FoundAddress);
            Do("sensor 3");
            Niveau n = Level("Steeple", "100", 4);
            Do("belt");
            foreach (int row in new[] { 1, 3 })
            {
                // Rows sit at row·d/(HurdleRows+1), and the jump is sent 4 before rows 1 and 3.
                RunUntil(() => X > row * n.distanceTour / (Host.Scenes.HurdleRows + 1) - 4f, 40f);
                Do("belt jump");
            }
            RunUntil(() => Info.StartsWith("Great"), 40f);
            // Two hurdles cleared and two touched give a jumping score of 50%.
            Assert.EndsWith("\nMoonRun jumping score : 50%", Info);
            Assert.Equal(2, Me.nbContactHaie);
        }
    }
}
