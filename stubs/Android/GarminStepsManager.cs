// Stand-in for the game's Garmin plug-in, com.tordalor.running.garminconnectiqviewer.GarminStepsManager
// (a Garmin watch running the game's Connect IQ app), and for its screen
// com.tordalor.running.garminconnectiqviewer.MainActivity (a class handle only). A scan finds one
// watch about a second later (device id 3860187438); once its service is started, the watch reports
// what Android.Sensor holds, its speed in km/h, and counts distance and steps over time, on the
// devices' clock (see DeviceClock.cs). Its jump and reverse counters stay 0 unless a test sets them.
using Android;
using UnityEngine;

namespace com.tordalor.running.garminconnectiqviewer
{
    public class GarminStepsManager
    {
        /// <summary>Stand-in only: the Connect IQ device id of the watch that a scan finds.</summary>
        public const long FoundDeviceId = 3860187438L;

        static readonly PendingScan s_Scan = new PendingScan();
        static readonly Odometer s_Odometer = new Odometer();
        static int s_GarminTrouve;
        static long s_GarminDeviceId;
        static long s_SavedDeviceId;

        static GarminStepsManager() { Engine.AddResetHook(Reset); }

        static void Reset()
        {
            instance = null;
            s_Scan.Cancel();
            s_Odometer.Reset();
            s_GarminTrouve = 0;
            s_GarminDeviceId = 0;
            s_SavedDeviceId = 0;
            nbJump = nbReverse = 0;
            ResistanceVariationActivated = 0;
        }

        /// <summary>Completes the scan whose time has come and brings the counters up to date.</summary>
        static void Poll()
        {
            if (s_Scan.Completes())
            {
                s_GarminTrouve = 1;
                s_GarminDeviceId = FoundDeviceId;
            }
            s_Odometer.Advance();
        }

        // ------------------------------------------------------------ static members (Java statics)

        /// <summary>The manager made by createInstance.</summary>
        public static GarminStepsManager instance;

        /// <summary>The watch app's jump and half-turn counters.</summary>
        public static int nbJump, nbReverse;

        public static void createInstance()
        {
            Poll();
            instance = new GarminStepsManager();
        }

        /// <summary>Searches for a watch; garminTrouve rises about a second later.</summary>
        public static void scanGarminDevice()
        {
            Poll();
            s_GarminTrouve = 0;
            s_Scan.Start();
        }

        /// <summary>Keeps the found watch; the found flag goes down.</summary>
        public static void enregistreGarmin()
        {
            Poll();
            if (s_GarminTrouve > 0) s_SavedDeviceId = s_GarminDeviceId;
            s_GarminTrouve = 0;
        }

        /// <summary>Zeroes the distance and steps.</summary>
        public static void resetDst()
        {
            Poll();
            s_Odometer.ClearDistance();
        }

        /// <summary>Starts receiving from the watch app.</summary>
        public static void startBandService()
        {
            Poll();
            s_Odometer.Start();
        }

        /// <summary>
        /// Does nothing to a watch; SensorManager calls it on whichever plug-in class it holds,
        /// this one included, once the player's path is found.
        /// </summary>
        public static void activateResistanceVariation() { ResistanceVariationActivated++; }

        /// <summary>1 once a scan found a watch, until enregistreGarmin or the next scan.</summary>
        public static int garminTrouve { get { Poll(); return s_GarminTrouve; } }
        /// <summary>The found watch's Connect IQ device id.</summary>
        public static long garminDeviceId { get { Poll(); return s_GarminDeviceId; } }
        /// <summary>Beats per minute (from a strap paired with the watch).</summary>
        public static int hr { get { Poll(); return s_Odometer.Running ? Sensor.HeartRate : 0; } }
        /// <summary>Speed in km/h.</summary>
        public static float speed { get { Poll(); return s_Odometer.Running ? Sensor.Speed * 3.6f : 0f; } }
        /// <summary>Steps per minute.</summary>
        public static int cadence { get { Poll(); return s_Odometer.Running ? Sensor.Cadence : 0; } }
        /// <summary>Metres since the last resetDst.</summary>
        public static int distance { get { Poll(); return (int)s_Odometer.Distance; } }
        /// <summary>Steps since the last resetDst.</summary>
        public static int nbpas { get { Poll(); return (int)s_Odometer.Steps; } }

        // ------------------------------------------------------------ stand-in only

        /// <summary>Stand-in only: whether the watch app's service is started.</summary>
        public static bool Started { get { return s_Odometer.Running; } }
        /// <summary>Stand-in only: the device id that enregistreGarmin kept (0: none).</summary>
        public static long SavedDeviceId { get { return s_SavedDeviceId; } }
        /// <summary>Stand-in only: how many times activateResistanceVariation was called.</summary>
        public static int ResistanceVariationActivated { get; private set; }

        // ------------------------------------------------------------ instance members

        GarminStepsManager() { }

        public void setContext(object context) { }

        /// <summary>Stops receiving from the watch app.</summary>
        public void stopBandService()
        {
            Poll();
            s_Odometer.Stop();
        }
    }

    /// <summary>The Garmin app's screen: the scripts only take a handle on the class.</summary>
    public class MainActivity
    {
        MainActivity() { }
    }
}
