// The level scenes, one a levelType + levelDistance name ("Track100" ... "Space42195", numbered as
// Preferences.numNiveauToNom numbers them): what a level's scene file holds for the race scripts.
// The world is in the race's units: a racer covers 3 units a second per m/s of its speed
// (MoveOnPath3), so a level of d metres is distanceTour = 3 d units long (Niveau.arriveeJoueurLocal
// counts distanceTour / 3 metres; the HUD shows km as units / 3000). The six lanes run straight
// along +x, 1.5 apart in z, each a Chemin of Segments + 3 waypoints: waypoint Segments sits on the
// finish line (MoveOnPath3 counts the lap over Length - 3 waypoints, Niveau ends a racer's race past
// x = distanceTour; no lap loops), the last two lie beyond it. Track and Steeple are flat; Trail,
// Castle and Space roll over hills of about 6 % (MoveOnPath3.pente, the trainer's resistance).
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        public static readonly string[] LevelTypes = { "Track", "Steeple", "Trail", "Castle", "Space" };
        public static readonly string[] LevelDistances = { "100", "400", "1000", "2000", "5000", "10000", "21097", "42195" };
        /// <summary>The avatars in Preferences.joueurChoisi order (selectBoy 0, selectBull 1, selectCow 2, ...).</summary>
        public static readonly string[] Avatars = { "Boy", "Bull", "Cow", "Horse", "Pig", "Sheep", "Frog" };
        public const int Lanes = 6, Segments = 20, HurdleRows = 4;
        public const float LaneWidth = 1.5f;

        static void RegisterLevels()
        {
            for (int t = 0; t < LevelTypes.Length; t++)
                for (int d = 0; d < LevelDistances.Length; d++)
                {
                    int numero = t * LevelDistances.Length + d + 1;
                    string type = LevelTypes[t], distance = LevelDistances[d];
                    Engine.RegisterScene(type + distance, () => BuildLevel(numero, type, float.Parse(distance, CultureInfo.InvariantCulture)));
                }
        }

        static void BuildLevel(int numero, string type, float metres)
        {
            GameObject parametres = new GameObject("Parametres");
            Niveau niveau = parametres.AddComponent<Niveau>();
            parametres.AddComponent<NiveauGoogle>();
            niveau.numero = numero;
            niveau.distanceTour = 3f * metres;
            float step = niveau.distanceTour / Segments;
            // MoveOnPath3's handles are a quarter of this: a third of the spacing makes each straight
            // segment's curve even in t, so that its nearest-point search keeps up with a racer at any speed.
            niveau.distanceEntreWaypoints = step * 4f / 3f;
            float hill = type == "Trail" || type == "Castle" || type == "Space" ? step / 10f : 0f;
            niveau.waypoints = new Chemin[Lanes];
            for (int i = 0; i < Lanes; i++) niveau.waypoints[i] = Lane(i, step, hill);
            // Runners first, then riders (Niveau adds nbCharacters in riding mode).
            niveau.playerPrefabs = new GameObject[2 * Avatars.Length];
            niveau.AIPrefabs = new GameObject[2 * Avatars.Length];
            for (int k = 0; k < niveau.playerPrefabs.Length; k++)
            {
                niveau.playerPrefabs[k] = Racer(k % Avatars.Length, k >= Avatars.Length, true);
                Resources.Register("Player" + k, niveau.playerPrefabs[k]);
                niveau.AIPrefabs[k] = Racer(k % Avatars.Length, k >= Avatars.Length, false);
            }
            // Coins on lane 0 (Niveau shifts them to the local racer's lane); hurdles on every lane of a steeple.
            niveau.coinsPrefab = Engine.Prefab("Coins", g =>
            {
                for (int k = 1; k < Segments; k++)
                    Along(new GameObject("Coin", typeof(SphereCollider)), g.transform, (k + 0.5f) * step, 1f, 0f).GetComponent<SphereCollider>().isTrigger = true;
            });
            if (type == "Steeple")
            {
                niveau.nbHaies = HurdleRows;
                niveau.obstaclesPrefab = Engine.Prefab("Obstacles", g =>
                {
                    for (int r = 1; r <= HurdleRows; r++)
                        for (int i = 0; i < Lanes; i++)
                            Along(new GameObject("Haie", typeof(Animator), typeof(BoxCollider), typeof(ContactHaie), typeof(MeshRenderer), typeof(CustomMaterialMobile)), g.transform, r * niveau.distanceTour / (HurdleRows + 1), 0.5f, i * LaneWidth);
                });
            }

            GameObject camera = new GameObject("Player Camera", typeof(Camera), typeof(SmoothFollow2D));
            camera.tag = "MainCamera";
            new GameObject("Music Handler", typeof(AudioSource));
            // Online: the room's start and the bombs' relay on a scene view (id 1); the racers are
            // "Player<N>" under Resources (PhotonNetwork.Instantiate).
            new GameObject("PUNManager", typeof(PhotonView)).AddComponent<PUNMultiplayerManager>().photonView.viewID = 1;
            Features(niveau, type, step);
            // Online, the racers' bomb is also "Petard" under Resources: it and its explosion zone are networked views.
            GameObject bombe = niveau.playerPrefabs[0].GetComponent<PlayerExtras>().petard;
            bombe.AddComponent<PhotonView>();
            bombe.GetComponent<Petard>().colliderZone.AddComponent<PhotonView>();
            Resources.Register("Petard", bombe);

            // Track-side boards at half distance: a dot-matrix display blinking the distance to go (in
            // riding km, 2.5 times the running distance, as DotMatrixDisplayClignotant counts it) and an LED board.
            GameObject board = Along(new GameObject("DistanceBoard", typeof(SpriteRenderer), typeof(Leguar.DotMatrix.DotMatrix)), null, niveau.distanceTour / 2f, 3f, -LaneWidth);
            DotMatrixDisplayClignotant display = board.AddComponent<DotMatrixDisplayClignotant>();
            display.dotMatrixDisplayInScene = board.GetComponent<Leguar.DotMatrix.DotMatrix>();
            display.cadreImage = board.GetComponent<SpriteRenderer>();
            display.spriteText = new Sprite { name = "DistanceBoard" };
            display.clignoter = display.indicateurDistance = true;
            display.distanceToGo = metres * 2.5f / 2000f;
            LEDMessage led = Along(new GameObject("LEDBoard", typeof(SpriteRenderer)), null, niveau.distanceTour / 2f, 4f, -LaneWidth).AddComponent<LEDMessage>();
            led.cadreImage = led.GetComponent<SpriteRenderer>();
            led.spriteText = new Sprite { name = "LEDText" };
            led.spriteVide = new Sprite { name = "LEDBlank" };

            // The in-game interface: panels shown by their Animator's "Visible", the info toast, the end panel.
            GameObject ui = new GameObject("Interface");
            MainMenuControl menu = ui.AddComponent<MainMenuControl>();
            ui.AddComponent<DataBaseManager>();
            ui.AddComponent<PlayerInGameManager>();
            foreach (FieldInfo f in typeof(MainMenuControl).GetFields())
                if (f.FieldType == typeof(GameObject) && f.Name.EndsWith("Panel")) f.SetValue(menu, Obj(f.Name, ui.transform, typeof(Animator)));
            menu.inGameInfoText = Txt("InGameInfoText", menu.inGameInfoPanel.transform);
            menu.AISpeedInputField = Obj("AISpeedInputField", menu.AISpeedPanel.transform, typeof(InputField)).GetComponent<InputField>();
            menu.FTPInputField = Obj("FTPInputField", menu.FTPPanel.transform, typeof(InputField)).GetComponent<InputField>();
            menu.Run1hInputField = Obj("Run1hInputField", menu.Run1hPanel.transform, typeof(InputField)).GetComponent<InputField>();
            menu.PlayWithoutSensorButton = Obj("PlayWithoutSensorButton", menu.noSensorPanel.transform, typeof(Button));
            menu.manualSpeedButtons = Obj("ManualSpeedButtons", ui.transform);
            menu.manualSpeedButtons.SetActive(false);
            menu.uturnIndicator = Obj("UTurnIndicator", ui.transform);
            menu.uturnIndicator.SetActive(false);
            Transform fin = menu.finJeuPanel.transform;
            menu.temoinFinJeu = Obj("Temoin", fin).AddComponent<RotateSample>();
            menu.temoinFinJeu.boutonMain = Obj("BoutonMain", fin, typeof(Button));
            menu.temoinFinJeu.boutonReplay = Obj("BoutonReplay", fin, typeof(Button));
            Txt("CommentaireResults", fin);
            for (int r = 1; r <= Lanes; r++) Txt(r + "arrive", fin);

            GameObject mobile = Obj("Mobile Canvas", ui.transform);
            mobile.AddComponent<MobileInput>();
            mobile.AddComponent<AfficheBouton>();

            TrainingIndicator training = Obj("TrainingIndicator", ui.transform, typeof(Image)).AddComponent<TrainingIndicator>();
            training.fondPuissance = Obj("FondPuissance", training.transform, typeof(Image)).GetComponent<Image>();
            training.consigneText = Txt("Consigne", training.transform);
            training.tempsText = Txt("ConsigneTemps", training.transform);

            // The bottom banner: race time, distance, speed, rank, kcal, rivals, progress bubbles, sensor texts.
            GameObject bandeau = new GameObject("BandeauBas");
            Transform b = bandeau.transform;
            InfoJoueursRace info = bandeau.AddComponent<InfoJoueursRace>();
            info.temps = Txt("Temps", b);
            info.dst = Txt("Distance", b);
            info.virtualspeed = Txt("Vitesse", b);
            info.rg = Txt("Rang", b);
            info.kcal = Txt("Kcal", b);
            info.commentaireNiveau = Txt("CommentaireNiveau", b);
            info.pente = Txt("Pente", b);
            info.classement = Obj("Classement", b);
            info.classementText = Txt("ClassementText", info.classement.transform);
            foreach (string name in new[] { "HRjl", "Cadjl", "Dstjl", "Kcaltxtjl", "Stepsttxtjl", "BombeText", "MoneyText", "PileText", "DraftingText" }) Txt(name, b);
            Txt("Speedjl", b).gameObject.AddComponent<StrideConnexionColor>();
            Txt("Kspeed", b).gameObject.AddComponent<Kspeed>();
            Obj("PileIconImage", b, typeof(Image));
            menu.bulleDebut = Obj("BulleDebut", b, typeof(Image));
            menu.bulleFin = Obj("BulleFin", b, typeof(Image));
            menu.bulleDebut.transform.position = new Vector3(100f, 40f, 0f);
            menu.bulleFin.transform.position = new Vector3(900f, 40f, 0f);
            menu.tableauBulles = new GameObject[Lanes];
            for (int i = 0; i < Lanes; i++)
            {
                menu.tableauBulles[i] = Obj("Bulle" + (i + 1), b, typeof(Image));
                Txt("Numero", menu.tableauBulles[i].transform).text = (i + 1).ToString();
            }
        }

        static Chemin Lane(int lane, float step, float hill)
        {
            GameObject go = new GameObject("Chemin" + lane);
            Vector3[] p = new Vector3[Segments + 3];
            for (int k = 0; k < p.Length; k++) p[k] = new Vector3(k * step, hill * (1f - Mathf.Cos(k * Mathf.PI / 5f)), lane * LaneWidth);
            for (int k = 0; k < p.Length; k++)
            {
                Transform t = Obj("Waypoint" + k, go.transform, typeof(MeshRenderer), typeof(WaypointMaterialChange)).transform;
                t.position = p[k];
                t.rotation = Quaternion.LookRotation(p[Mathf.Min(k + 1, p.Length - 1)] - p[Mathf.Max(k - 1, 0)]);
            }
            return go.AddComponent<Chemin>();
        }

        /// <summary>A racer: the local player's (tag "Player", with the sensor, FIT, Strava and Flic parts) or an AI's.</summary>
        static GameObject Racer(int avatar, bool riding, bool local)
        {
            return Engine.Prefab(Avatars[avatar] + (riding ? "Rider" : "") + (local ? "" : "AI"), g =>
            {
                g.tag = local ? "Player" : "OtherPlayers";
                // Online, NetworkPlayer starts first: it numbers the racer (its lane) before MoveOnPath3 places it.
                if (local) g.AddComponent<NetworkPlayer>().gameObject.AddComponent<PhotonView>();
                g.AddComponent<CharacterController>();
                g.AddComponent<Animator>();
                PlayerExtras pe = g.AddComponent<PlayerExtras>();
                pe.nom = Preferences.numJoueurToNom(avatar);
                // Each avatar's own pace, as Preferences.P_equivalente counts it.
                pe.kSpeed = Preferences.joeurToCoef(avatar);
                g.AddComponent<MoveOnPath3>().isBike = riding;
                g.AddComponent<ColliderManager>();
                RacerExtras(g, riding, local);
                if (riding) g.AddComponent<RideSpeed>();
                if (!local)
                {
                    g.AddComponent<AISpeedModifier>();
                    return;
                }
                g.AddComponent<ANT_Mobile_Stride_HR>();
                g.AddComponent<sauvegarderFIT>();
                g.AddComponent<StravaMailService>();
                g.AddComponent<FlicButtonClic>();
                g.AddComponent<AdvancedJump>();
                g.AddComponent<AdditionalAnimationSupport>();
            });
        }

        /// <summary>Places an object on the track at x, height y and z, facing along it.</summary>
        static GameObject Along(GameObject go, Transform parent, float x, float y, float z)
        {
            go.transform.SetParent(parent, false);
            go.transform.localPosition = new Vector3(x, y, z);
            go.transform.localRotation = Quaternion.LookRotation(Vector3.right);
            return go;
        }

        static GameObject Obj(string name, Transform parent, params System.Type[] components)
        {
            GameObject go = new GameObject(name, components);
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        static Text Txt(string name, Transform parent) { return Obj(name, parent, typeof(Text)).GetComponent<Text>(); }
    }
}
