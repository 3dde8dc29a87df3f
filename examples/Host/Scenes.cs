// What the scene files hold: one builder a scene, registered by name. The menu and the level scenes
// come with the issues that bring their scripts in.
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        public const string Menu = "MenuPrincipal";

        public static void RegisterAll()
        {
        }
    }
}
