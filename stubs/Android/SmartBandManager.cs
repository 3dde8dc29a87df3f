// Stand-in for the game's Bluetooth LE plug-in, com.tordalor.running.xiaomimiband.SmartBandManager
// (Xiaomi Mi Band 1 and 2, types 1 and 2; BLE foot pod or speed sensor and the MoonRun jump/turn
// belt, 4; BLE power meter, 6; any Bluetooth device found by a scan, 7; FTMS bike, 9; FTMS
// treadmill, 10), and for its scan screen com.tordalor.running.xiaomimiband.DeviceScanActivity (a
// class handle only). A scan finds one device about a second later, at the address
// "C4:7C:8D:6A:2B:10"; once its service is started on a well-formed address, the device reports
// what Android.Sensor holds and counts distance and steps over time, on the devices' clock (see
// DeviceClock.cs). A type-7 device turns out to be a BLE foot pod (type 4) once connected. The belt's
// jumps, squats and turns stay 0 unless a test or the host's `belt` command sets them.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Android;
using UnityEngine;

namespace com.tordalor.running.xiaomimiband
{
    public class SmartBandManager
    {
        /// <summary>Stand-in only: the address of the device that a scan finds.</summary>
        public const string FoundAddress = "C4:7C:8D:6A:2B:10";
        /// <summary>Stand-in only: what a device found by the general scan (type 7) is once connected: a BLE foot pod.</summary>
        public const int FoundType = 4;

        static readonly PendingScan s_Scan = new PendingScan();
        static readonly Odometer s_Odometer = new Odometer();
        static readonly List<float> s_TrainerValues = new List<float>();
        static int s_BandTrouve;
        static string s_MacAdress = "";
        static string s_SavedAddress;

        static SmartBandManager() { Engine.AddResetHook(Reset); }

        static void Reset()
        {
            instance = null;
            s_Scan.Cancel();
            s_Odometer.Reset();
            s_TrainerValues.Clear();
            s_BandTrouve = 0;
            s_MacAdress = "";
            s_SavedAddress = null;
            type = 0;
            moonRunTrouve = jumps = squats = rturn = lturn = direction = nbConnexionFail = 0;
            Multiplayer = false;
            LastTrainerValue = 0;
            ResistanceVariationActivated = 0;
        }

        /// <summary>Completes the scan whose time has come and brings the counters up to date.</summary>
        static void Poll()
        {
            if (s_Scan.Completes())
            {
                s_BandTrouve = 1;
                s_MacAdress = FoundAddress;
            }
            s_Odometer.Advance();
        }

        static bool IsMac(string address)
        {
            return address != null && Regex.IsMatch(address, @"^([0-9A-Fa-f]{2}:){5}[0-9A-Fa-f]{2}$");
        }

        static void StopService()
        {
            Poll();
            s_Odometer.Stop();
        }

        // ------------------------------------------------------------ static members (Java statics)

        /// <summary>The manager made by createInstance.</summary>
        public static SmartBandManager instance;

        /// <summary>The device type (see the header); a type-7 device reports its own type once connected.</summary>
        public static int type;
        /// <summary>1 when the connected device is a MoonRun belt (never, unless a test or the host's `belt` sets it).</summary>
        public static int moonRunTrouve;
        /// <summary>The belt's counters and its direction (0: worn the right way up).</summary>
        public static int jumps, squats, rturn, lturn, direction;
        /// <summary>Failed connection attempts.</summary>
        public static int nbConnexionFail;

        /// <summary>Makes the manager for a device type and the address to connect to ("" when none is known).</summary>
        public static void createInstance(int deviceType, string address)
        {
            Poll();
            type = deviceType;
            s_MacAdress = address ?? "";
            instance = new Service();
        }

        /// <summary>Searches for a Bluetooth device; bandTrouve rises about a second later.</summary>
        public static void scannerBand()
        {
            Poll();
            s_BandTrouve = 0;
            s_Scan.Start();
        }

        /// <summary>Keeps the found device; the found flag goes down.</summary>
        public static void enregistreBand()
        {
            Poll();
            if (s_BandTrouve > 0) s_SavedAddress = s_MacAdress;
            s_BandTrouve = 0;
        }

        /// <summary>Zeroes the distance and steps.</summary>
        public static void resetDst()
        {
            Poll();
            s_Odometer.ClearDistance();
        }

        /// <summary>The address of the device to connect to.</summary>
        public static void setMacAdress(string address)
        {
            Poll();
            s_MacAdress = address ?? "";
        }

        /// <summary>The device is used in a multiplayer game.</summary>
        public static void setMultiplayer() { Multiplayer = true; }

        /// <summary>Stops the device's service (also called on the instance, see Service).</summary>
        public static void stopBandService() { StopService(); }

        /// <summary>The resistance asked of the FTMS bike (0..100).</summary>
        public static void setTrainerValue(float value)
        {
            if (Mathf.RoundToInt(value) != Mathf.RoundToInt(LastTrainerValue)) Debug.Log("FTMS bike: resistance " + Mathf.RoundToInt(value) + " %");
            LastTrainerValue = value;
            s_TrainerValues.Add(value);
        }

        /// <summary>Lets the FTMS bike's resistance follow the values sent.</summary>
        public static void activateResistanceVariation() { ResistanceVariationActivated++; }

        /// <summary>1 once a scan found a device, until enregistreBand or the next scan.</summary>
        public static int bandTrouve { get { Poll(); return s_BandTrouve; } }
        /// <summary>The found device's address, or the one to connect to.</summary>
        public static string macAdress { get { Poll(); return s_MacAdress; } }
        /// <summary>1 while the device is connected.</summary>
        public static int connected { get { Poll(); return s_Odometer.Running ? 1 : 0; } }
        /// <summary>Steps (or crank turns) per minute.</summary>
        public static int cadence { get { Poll(); return s_Odometer.Running ? Sensor.Cadence : 0; } }
        /// <summary>Speed in m/s.</summary>
        public static float speed { get { Poll(); return s_Odometer.Running ? Sensor.Speed : 0f; } }
        /// <summary>Metres since the last resetDst.</summary>
        public static int distance { get { Poll(); return (int)s_Odometer.Distance; } }
        /// <summary>Steps (or crank turns) since the last resetDst.</summary>
        public static int nbpas { get { Poll(); return (int)s_Odometer.Steps; } }

        // ------------------------------------------------------------ stand-in only

        /// <summary>Stand-in only: whether setMultiplayer was called.</summary>
        public static bool Multiplayer { get; private set; }
        /// <summary>Stand-in only: the last resistance that setTrainerValue asked (0 before any).</summary>
        public static float LastTrainerValue { get; private set; }
        /// <summary>Stand-in only: every resistance that setTrainerValue asked, in order.</summary>
        public static IReadOnlyList<float> TrainerValues { get { return s_TrainerValues; } }
        /// <summary>Stand-in only: how many times activateResistanceVariation was called.</summary>
        public static int ResistanceVariationActivated { get; private set; }
        /// <summary>Stand-in only: the address that enregistreBand kept (null: none).</summary>
        public static string SavedAddress { get { return s_SavedAddress; } }

        // ------------------------------------------------------------ instance members

        protected SmartBandManager() { }

        public void setContext(object context) { }

        /// <summary>
        /// Connects to the device at macAdress and starts its service. Only a well-formed address
        /// connects (there is nothing to connect to at "" or at a comment); a type-7 device then
        /// reports its own type.
        /// </summary>
        public void startBandService()
        {
            Poll();
            if (!IsMac(s_MacAdress)) return;
            if (type == 7) type = FoundType;
            s_Odometer.Start();
        }

        /// <summary>
        /// The object that instance holds. Java's stopBandService() is reached both on the class
        /// (CallStatic) and on the instance (Call); C# cannot declare a static and an instance
        /// method of the same signature in one class, so the instance one lives here.
        /// </summary>
        public sealed class Service : SmartBandManager
        {
            internal Service() { }

            public new void stopBandService() { StopService(); }
        }
    }

    /// <summary>The Bluetooth scan screen: the scripts only take a handle on the class.</summary>
    public class DeviceScanActivity
    {
        DeviceScanActivity() { }
    }
}
