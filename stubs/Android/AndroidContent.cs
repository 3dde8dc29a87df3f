// Stand-in for the Android system classes that the scripts reach by name: android.content.Context
// (the UI_MODE_SERVICE name and getSystemService), android.content.res.Configuration (the UI mode
// types) and android.app.UiModeManager (getCurrentModeType). The device is a phone, not a TV: the
// mode type is UI_MODE_TYPE_NORMAL. The constants have Android's values.
namespace android.content
{
    public abstract class Context
    {
        public const string UI_MODE_SERVICE = "uimode";

        /// <summary>The system service of that name; null for a service the stand-in lacks, as Android answers an unknown name.</summary>
        public object getSystemService(string name)
        {
            if (name == UI_MODE_SERVICE) return android.app.UiModeManager.s_Instance;
            return null;
        }
    }
}

namespace android.content.res
{
    public sealed class Configuration
    {
        public const int UI_MODE_TYPE_NORMAL = 1;
        public const int UI_MODE_TYPE_TELEVISION = 4;
    }
}

namespace android.app
{
    public sealed class UiModeManager
    {
        internal static readonly UiModeManager s_Instance = new UiModeManager();

        UiModeManager() { }

        /// <summary>A phone in its normal mode.</summary>
        public int getCurrentModeType() { return android.content.res.Configuration.UI_MODE_TYPE_NORMAL; }
    }
}
