using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Small scripts run through the player loop as the game runs them.</summary>
    public class EffectsTests : GameTest
    {
        static T Make<T>(string name) where T : Component
        {
            T c = null;
            Engine.RegisterScene("Test", () => c = new GameObject(name).AddComponent<T>());
            Engine.LoadScene("Test");
            return c;
        }

        [Fact]
        public void DureeVieDestroysItsObjectAfterItsTime()
        {
            DureeVie d = Make<DureeVie>("smoke");
            d.dureeVie = 1f;
            GameObject go = d.gameObject;
            Run(0.9f);
            Assert.True(go != null);
            Run(0.2f);
            Assert.True(go == null);
            NoScriptErrors();
        }

        [Fact]
        public void AnimateGifCyclesItsFrames()
        {
            Sprite a = new Sprite { name = "a" }, b = new Sprite { name = "b" };
            animateGIF gif = null;
            Engine.RegisterScene("Test", () =>
            {
                GameObject go = new GameObject("gif");
                go.AddComponent<Image>();
                gif = go.AddComponent<animateGIF>();
                gif.frames = new[] { a, b };
                gif.frameRate = 0.5f;
            });
            Engine.LoadScene("Test");
            Image image = gif.GetComponent<Image>();
            Run(0.2f);
            Assert.Same(b, image.sprite);
            Run(0.5f);
            Assert.Same(a, image.sprite);
            Run(0.5f);
            Assert.Same(b, image.sprite);
        }

        [Fact]
        public void LedMessageBlinksUntilToldToStop()
        {
            Sprite text = new Sprite { name = "text" }, blank = new Sprite { name = "blank" };
            LEDMessage led = null;
            Engine.RegisterScene("Test", () =>
            {
                led = new GameObject("led").AddComponent<LEDMessage>();
                led.spriteText = text;
                led.spriteVide = blank;
                led.cadreImage = new GameObject("cadre").AddComponent<SpriteRenderer>();
                led.tempsAffichageClignotement = 0.5f;
            });
            Engine.LoadScene("Test");
            Run(0.1f);
            Assert.Same(text, led.cadreImage.sprite);
            Run(0.5f);
            Assert.Same(blank, led.cadreImage.sprite);
            Run(0.5f);
            Assert.Same(text, led.cadreImage.sprite);
            led.clignoter = false;
            Run(2f);
            Assert.Same(text, led.cadreImage.sprite);
        }

        [Fact]
        public void WaypointMeshIsHiddenAtStart()
        {
            MeshRenderer r = null;
            Engine.RegisterScene("Test", () =>
            {
                GameObject go = new GameObject("waypoint");
                r = go.AddComponent<MeshRenderer>();
                go.AddComponent<WaypointMaterialChange>();
            });
            Engine.LoadScene("Test");
            Assert.True(r.enabled);
            Run(0.05f);
            Assert.False(r.enabled);
        }

        [Fact]
        public void EnemyNoticesARacerEnteringAndLeavingItsZone()
        {
            Animator anim = null;
            CharacterController racer = null;
            Engine.RegisterScene("Test", () =>
            {
                GameObject enemy = new GameObject("enemy");
                enemy.transform.position = new Vector3(10, 1, 0);
                enemy.AddComponent<BoxCollider>().isTrigger = true;
                anim = enemy.AddComponent<Animator>();
                enemy.AddComponent<EnemyAttack>();
                GameObject player = new GameObject("player") { tag = "Player" };
                racer = player.AddComponent<CharacterController>();
            });
            Engine.LoadScene("Test");
            Run(0.1f);
            Assert.False(anim.GetBool("enemyProche"));
            racer.Move(new Vector3(10, 0, 0));
            Run(0.1f);
            Assert.True(anim.GetBool("enemyProche"));
            racer.Move(new Vector3(10, 0, 0));
            Run(0.1f);
            Assert.False(anim.GetBool("enemyProche"));
        }
    }
}
