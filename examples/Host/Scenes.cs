// What the scene files hold: one builder a scene, registered by name: the main menu (MenuScene.cs)
// and the levels (LevelScene.cs).
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        public const string Menu = "MenuPrincipal";

        public static void RegisterAll()
        {
            Engine.RegisterScene(Menu, MenuScene.Build);
            RegisterLevels();
        }
    }
}
