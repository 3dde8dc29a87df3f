// Stand-in for com.unity3d.player.UnityPlayer, the Java class of Unity's Android player, and for
// its current activity (com.unity3d.player.UnityPlayerActivity): the activity that the scripts hand
// to the plug-ins as their context, ask for the UI mode service, and run Runnables on.
using UnityEngine;

namespace com.unity3d.player
{
    public class UnityPlayer
    {
        static readonly UnityPlayerActivity s_Activity = new UnityPlayerActivity();

        UnityPlayer() { }

        /// <summary>The running activity (Java: public static Activity currentActivity).</summary>
        public static UnityPlayerActivity currentActivity { get { return s_Activity; } }
    }

    /// <summary>The game's activity; an android.content.Context, as an Activity is.</summary>
    public class UnityPlayerActivity : android.content.Context
    {
        internal UnityPlayerActivity() { }

        /// <summary>Runs the Runnable at once: the stand-in has one thread, the UI thread.</summary>
        public void runOnUiThread(AndroidJavaRunnable action)
        {
            if (action != null) action();
        }
    }
}
