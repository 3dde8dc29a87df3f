// The level scenes' track features, beside the lanes and racers of LevelScene.cs. Every racer carries
// its bomb (PlayerExtras.petard), its health (Health; EnemyHealth and EnemyAI on the rivals), the pad
// handling (JumperScript) and a title (PositionTitre, PlayerInfoDisplay); riders their wheels
// (WheelContact, BMXWheel). Every level holds a PRO club's banner (LoadPngFromFile, the image shipped in
// the game's data folder), scenery generated as the editor did (PrefabGenerator, PrefabGeneratorOnTerrain,
// Rot90), a windmill (rotationSimple) and HUD effects (animateGIF, animateGIFMultiplayer, modifyTransparency,
// Counter). Then by level type, along the track (racers run on flat ground, the hills are in the slope):
// - Track: rabbits (RabbitGenerator) coming down the local racer's lane.
// - Steeple: pads before the hurdles that make the rivals jump them (JumperType).
// - Trail: a jump pad for the racer; for the rivals a moat pad, a passage (Teleportation) and a gate that
//   turns them (Demitour): the pad jumps the passage, the gate turns them back into it, and it puts them
//   past the gate; a ramp (StartForceAngle/EndForceAngle), a freerider badge, a resistance zone
//   (VariateurResistance), a plank (ResetRotation), deer and their fence (StopAnimal).
// - Castle, on the local racer's lane (lane 2 in a solo race, Niveau.Start): a rock to jump
//   (RespawnPoint), a heart (Heart), a barrel (Descructible), boars (EnemyGenerator, moveToStart,
//   FollowEnemy, EnemyAttack), a fall (SpeedReductor) and a pit (TriggerDamage).
// - Space: three pacers on a flat seventh lane beside the track (CharacterMotor with the rider kit,
//   MoveOnPath, MoveOnPath2) and two more cameras (SmoothFollow on the first, SmoothFollow2D_old).
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        static void RacerExtras(GameObject g, bool riding, bool local)
        {
            g.AddComponent<JumperScript>();
            if (local) g.AddComponent<Health>();
            else
            {
                g.AddComponent<EnemyAI>();
                g.AddComponent<EnemyHealth>();
            }
            GameObject titre = Obj("Titre", g.transform, typeof(PositionTitre));
            titre.transform.localPosition = new Vector3(0f, 2.5f, 0f);
            titre.AddComponent<PlayerInfoDisplay>().joueur = g.transform;
            if (riding) Wheels(g.transform);
        }

        static WheelContact[] Wheels(Transform rider)
        {
            return new[] { 0.7f, -0.7f }.Select(z =>
            {
                GameObject w = Obj(z > 0 ? "RoueAvant" : "RoueArriere", rider, typeof(SphereCollider), typeof(WheelContact), typeof(BMXWheel));
                w.transform.localPosition = new Vector3(0f, -0.6f, z);
                w.GetComponent<SphereCollider>().radius = 0.4f;
                return w.GetComponent<WheelContact>();
            }).ToArray();
        }

        static void Features(Niveau niveau, string type, float step)
        {
            float d = niveau.distanceTour, my = 2 * LaneWidth;
            GameObject explosion = Temporary("Explosion", 1f, typeof(ParticleSystem));
            GameObject zone = Temporary("ZonePetard", 2f, typeof(BoxCollider), typeof(Rigidbody), typeof(impactPetard), typeof(RespawnPoint));
            zone.tag = "Enemy";
            zone.GetComponent<BoxCollider>().size = new Vector3(6f, 4f, 9f);
            zone.GetComponent<Rigidbody>().useGravity = false;
            zone.GetComponent<RespawnPoint>().ennemyMobile = true;
            Petard petard = Engine.Prefab("petard", g => g.AddComponent<AudioSource>()).AddComponent<Petard>();
            petard.seuilTime = 1f;
            petard.particules = explosion;
            petard.colliderZone = zone;
            foreach (GameObject r in niveau.playerPrefabs.Concat(niveau.AIPrefabs)) r.GetComponent<PlayerExtras>().petard = petard.gameObject;
            ParametresNiveau parametres = niveau.gameObject.AddComponent<ParametresNiveau>();
            parametres.distancetour = d;
            parametres.num = niveau.numero;
            new GameObject("Sound Handler", typeof(AudioSource));

            Along(new GameObject("ClubBanner", typeof(MeshRenderer)), null, 6f, 3f, -LaneWidth).AddComponent<LoadPngFromFile>().path = System.IO.Path.GetFileName(Application.dataPath) + "/ClubBanner.png";
            PrefabGenerator arbres = Along(new GameObject("Arbres"), null, 0f, 0f, -3f).AddComponent<PrefabGenerator>();
            arbres.prefabToCreate = Engine.Prefab("Arbre", g => g.AddComponent<MeshRenderer>());
            arbres.dstTotale = d;
            arbres.minSpacing = 10f;
            arbres.maxSpacing = arbres.averageSpacing = 30f;
            arbres.GeneratePrefabs();
            arbres.gameObject.AddComponent<Rot90>().childrenRotation90();
            PrefabGeneratorOnTerrain rochers = Along(new GameObject("Rochers"), null, 0f, 1f, 3f + Lanes * LaneWidth).AddComponent<PrefabGeneratorOnTerrain>();
            rochers.objets = new[] { Engine.Prefab("Rocher", g => g.AddComponent<MeshRenderer>()) };
            rochers.dstTotale = d;
            rochers.minSpacing = 20f;
            rochers.maxSpacing = rochers.averageSpacing = 40f;
            rochers.minScaleX = rochers.minScaleY = rochers.minScaleZ = 0.5f;
            rochers.maxScaleX = rochers.maxScaleY = rochers.maxScaleZ = 2f;
            rochers.GeneratePrefabs();
            Along(new GameObject("Moulin"), null, d / 2f, 6f, -8f).AddComponent<rotationSimple>();
            Transform hud = new GameObject("EffetsHUD").transform;
            animateGIF gif = Obj("BombeAnimee", hud, typeof(Image)).AddComponent<animateGIF>();
            gif.frames = new[] { new Sprite { name = "bombe1" }, new Sprite { name = "bombe2" } };
            gif.frameRate = 0.5f;
            animateGIFMultiplayer multi = Obj("MultiAnimee", hud, typeof(Image)).AddComponent<animateGIFMultiplayer>();
            multi.frames = gif.frames;
            multi.frames2 = Enumerable.Range(0, 4).Select(i => new Sprite { name = "multi" + i }).ToArray();
            multi.frameRate = 0.5f;
            Obj("BoutonSaut", hud, typeof(Image)).AddComponent<modifyTransparency>().alpha = 0.5f;
            Obj("Compteur", hud, typeof(Text)).AddComponent<Counter>();

            switch (type)
            {
                case "Track":
                    niveau.nbRabbitMax = 3;
                    GameObject lapin = Engine.Prefab("Lapin", g =>
                    {
                        g.tag = "Animal";
                        g.AddComponent<Animator>();
                        BoxCollider vue = g.AddComponent<BoxCollider>();
                        vue.isTrigger = true;
                        vue.size = new Vector3(8f, 2f, 1f);
                        g.AddComponent<SphereCollider>();
                        RabbitScript r = g.AddComponent<RabbitScript>();
                        r.xx = 60f;
                        r.temps = 10f;
                    });
                    RabbitGenerator lapins = Along(new GameObject("Terrier"), null, 0.3f * d, 0.5f, my).AddComponent<RabbitGenerator>();
                    lapins.enemy = lapin;
                    lapins.intervaleCreation = 20f;
                    break;
                case "Steeple":
                    for (int r = 1; r <= HurdleRows; r++) Zone("Appel", r * d / (HurdleRows + 1) - 3f, 1f, "Jumper").AddComponent<JumperType>();
                    break;
                case "Trail":
                    float porte = 0.4f * d;
                    JumperType tremplin = Zone("Tremplin", 0.2f * d, 1f, "Jumper").AddComponent<JumperType>();
                    tremplin.player = true;
                    tremplin.jumpAmount = 2f;
                    Zone("Douves", porte - 27f, 1f, "Jumper").AddComponent<JumperType>();
                    Zone("Passage", porte - 24f, 1f, "Teleportation").AddComponent<Teleportation>().vectorTeleportation = new Vector3(porte + 4f, 1f, 0f);
                    Zone("Porte", porte, 2f, "Demitour");
                    Zone("Rampe", 0.6f * d, 1f, "Untagged").AddComponent<StartForceAngle>().angle = 20f;
                    Zone("FinRampe", 0.6f * d + 10f, 1f, "Untagged").AddComponent<EndForceAngle>().angle = 20f;
                    Zone("Badge", 0.6f * d + 12f, 1f, "Untagged").AddComponent<FreeriderBadge>();
                    Zone("Resistance", 0.7f * d, 1f, "Untagged").AddComponent<VariateurResistance>().value = 10f;
                    GameObject planche = Along(new GameObject("Planche", typeof(BoxCollider), typeof(Rigidbody), typeof(ResetRotation)), null, 0.8f * d, 0.25f, my);
                    planche.GetComponent<Rigidbody>().useGravity = false;
                    Generator("Cerf", "Animal", 0.5f * d, 0.5f, 5 * LaneWidth);
                    GameObject cloture = Along(new GameObject("Cloture", typeof(BoxCollider), typeof(Rigidbody), typeof(StopAnimal)), null, 0.5f * d - 30f, 0.5f, 5 * LaneWidth);
                    cloture.GetComponent<Rigidbody>().useGravity = false;
                    break;
                case "Castle":
                    GameObject rocher = Along(new GameObject("Rocher", typeof(BoxCollider)), null, 0.1f * d, 0.5f, my);
                    rocher.tag = "Enemy";
                    rocher.AddComponent<RespawnPoint>().point = new Vector3(0.1f * d - 5f, 1f, my);
                    GameObject coeur = Along(new GameObject("Coeur"), null, 0.2f * d, 1f, my);
                    coeur.AddComponent<rotationY>();
                    Obj("PriseCoeur", coeur.transform, typeof(SphereCollider)).AddComponent<Heart>().fx = explosion;
                    coeur.GetComponentInChildren<SphereCollider>().isTrigger = true;
                    Descructible tonneau = Along(new GameObject("Tonneau", typeof(BoxCollider)), null, 0.4f * d, 0.5f, my).AddComponent<Descructible>();
                    tonneau.particules = explosion;
                    tonneau.colliderZone = Temporary("Souffle", 1f, typeof(BoxCollider), typeof(TriggerDamage));
                    tonneau.colliderZone.GetComponent<BoxCollider>().isTrigger = true;
                    tonneau.colliderZone.GetComponent<TriggerDamage>().damage = 1;
                    Generator("Sanglier", "Enemy", 0.45f * d, 0.5f, my);
                    Zone("Chute", 0.7f * d, 2f, "Untagged").AddComponent<SpeedReductor>();
                    Zone("Ravin", 0.85f * d, 2f, "Untagged").AddComponent<TriggerDamage>().instaKill = true;
                    break;
                case "Space":
                    Chemin voie = Lane(Lanes, step, 0f);
                    voie.gameObject.tag = "Waypoints";
                    niveau.waypoints = niveau.waypoints.Concat(new[] { voie }).ToArray();
                    GameObject pilote = new GameObject("Pilote", typeof(Rigidbody), typeof(AudioSource), typeof(Animator));
                    pilote.AddComponent<PlayerExtras>().number = Lanes + 1;
                    CharacterMotor motor = pilote.AddComponent<CharacterMotor>();
                    motor.collision.groundLayerMask = 1;
                    motor.movement.isBike = true;
                    motor.movement.movementSpeed = 9f;
                    WheelContact[] roues = Wheels(pilote.transform);
                    motor.collision.fw = roues[0];
                    motor.collision.bw = roues[1];
                    pilote.AddComponent<AdvancedMovement>();
                    pilote.AddComponent<FootstepHandler>().sounds = new[] { new AudioClip { name = "pas" } };
                    pilote.AddComponent<AdditionalAnimationSupport>();
                    pilote.AddComponent<OponentCharacterMotor>().listeBody = new[] { pilote.transform };
                    new GameObject("Wagonnet", typeof(Rigidbody)).AddComponent<MoveOnPath>().speed = 9f;
                    MoveOnPath2 draisine = new GameObject("Draisine", typeof(Rigidbody)).AddComponent<MoveOnPath2>();
                    draisine.speed = 9f;
                    draisine.isBike = true;
                    new GameObject("Camera Pilote", typeof(Camera)).AddComponent<SmoothFollow>().target = pilote.transform;
                    GameObject seconde = new GameObject("Seconde Camera", typeof(Camera));
                    seconde.transform.position = new Vector3(0f, 5f, my - 6f);
                    seconde.AddComponent<SmoothFollow2D_old>().isSecondCamera = true;
                    break;
            }
        }

        /// <summary>A trigger across the six lanes at x, as high as a racer (one jumping clears it), tagged for JumperScript or not.</summary>
        static GameObject Zone(string name, float x, float width, string tag)
        {
            GameObject go = Along(new GameObject(name), null, x, 1f, 2.5f * LaneWidth);
            go.tag = tag;
            BoxCollider b = go.AddComponent<BoxCollider>();
            b.isTrigger = true;
            b.size = new Vector3(Lanes * LaneWidth, 2f, width);
            return go;
        }

        /// <summary>A prefab that vanishes (DureeVie) that many seconds after it is made.</summary>
        static GameObject Temporary(string name, float seconds, params System.Type[] components)
        {
            return Engine.Prefab(name, g =>
            {
                foreach (System.Type t in components) g.AddComponent(t);
                g.AddComponent<DureeVie>().dureeVie = seconds;
            });
        }

        /// <summary>Beasts (boars, deer) running down a lane from x, each with a pad on it that makes the rivals jump it.</summary>
        static void Generator(string name, string tag, float x, float y, float z)
        {
            GameObject bete = Engine.Prefab(name, g =>
            {
                g.tag = tag;
                g.AddComponent<Rigidbody>().useGravity = false;
                g.AddComponent<BoxCollider>();
                SphereCollider proche = g.AddComponent<SphereCollider>();
                proche.isTrigger = true;
                proche.radius = 3f;
                g.AddComponent<Animator>().transitions["mourir"] = "Mort";
                g.AddComponent<EnemyAttack>();
                g.AddComponent<moveToStart>().temps = 20f;
                g.AddComponent<RespawnPoint>().ennemyMobile = true;
            });
            GameObject saut = Engine.Prefab("Saut" + name, g =>
            {
                g.tag = "Jumper";
                BoxCollider b = g.AddComponent<BoxCollider>();
                b.isTrigger = true;
                b.size = new Vector3(6f, 2f, 1f);
                g.AddComponent<JumperType>();
                g.AddComponent<FollowEnemy>();
            });
            EnemyGenerator gen = new GameObject("Generateur" + name).AddComponent<EnemyGenerator>();
            gen.transform.position = new Vector3(x, y, z);
            gen.enemy = bete;
            gen.jumper = saut;
            gen.intervaleCreation = 15f;
        }
    }
}
