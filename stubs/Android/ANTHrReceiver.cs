// Stand-in for the game's ANT+ plug-in, bike.tordalor.hrservice.ANTHrReceiver (an ANT+ foot pod,
// type 0, power meter, type 5, or FE-C trainer, type 8, and a heart-rate strap), and for its search
// activity bike.tordalor.hrservice.multidevicesearch.Activity_MultiDeviceSearchSampler (a class
// handle only). A scan finds one device about a second later (the stride-side device has ANT id
// 12345, the strap 54321); once started, the devices report what Android.Sensor holds and count
// distance, steps and kcal over time, on the devices' clock (see DeviceClock.cs). Each receiver holds
// its own access to the stride-side device: stopping an older receiver leaves the latest one's.
using System;
using System.Collections.Generic;
using Android;
using UnityEngine;

namespace bike.tordalor.hrservice
{
    public class ANTHrReceiver
    {
        /// <summary>Stand-in only: the ANT device number of the foot pod, power meter or trainer that a scan finds.</summary>
        public const int FoundStrideId = 12345;
        /// <summary>Stand-in only: the ANT device number of the heart-rate strap that a scan finds.</summary>
        public const int FoundHRId = 54321;

        static readonly PendingScan s_StrideScan = new PendingScan();
        static readonly PendingScan s_HRScan = new PendingScan();
        static readonly Odometer s_Odometer = new Odometer();
        static readonly List<float> s_TrainerValues = new List<float>();
        static int s_StrideTrouve, s_HRTrouve, s_Type;
        static bool s_HRStarted;
        static ANTHrReceiver s_Owner;
        static int s_SavedStrideId, s_SavedHRId;

        static ANTHrReceiver() { Engine.AddResetHook(Reset); }

        static void Reset()
        {
            instance = s_Owner = null;
            s_StrideScan.Cancel();
            s_HRScan.Cancel();
            s_Odometer.Reset();
            s_TrainerValues.Clear();
            s_StrideTrouve = s_HRTrouve = s_Type = 0;
            s_HRStarted = false;
            s_SavedStrideId = s_SavedHRId = 0;
            ResistanceVariationActivated = 0;
        }

        /// <summary>Completes the scans whose time has come and brings the counters up to date.</summary>
        static void Poll()
        {
            if (s_StrideScan.Completes())
            {
                s_StrideTrouve = 1;
                if (instance != null) instance.m_NumIdStride = FoundStrideId;
            }
            if (s_HRScan.Completes())
            {
                s_HRTrouve = 1;
                if (instance != null) instance.m_NumId = FoundHRId;
            }
            s_Odometer.Advance();
        }

        // ------------------------------------------------------------ static members (Java statics)

        /// <summary>The receiver made by createInstance.</summary>
        public static ANTHrReceiver instance;

        /// <summary>Makes the receiver, with the heart-rate strap's and the stride device's ANT ids ("0": any).</summary>
        public static void createInstance(string hrId, string strideId)
        {
            Poll();
            instance = new ANTHrReceiver(ParseId(hrId), ParseId(strideId));
        }

        /// <summary>The stride-side device type: 0 foot pod, 5 power meter, 8 FE-C trainer.</summary>
        public static void setType(int type) { s_Type = type; }

        /// <summary>Searches for a foot pod, power meter or trainer; strideTrouve rises about a second later.</summary>
        public static void scannerStride()
        {
            Poll();
            s_StrideTrouve = 0;
            s_StrideScan.Start();
        }

        /// <summary>Searches for a heart-rate strap; HRTrouve rises about a second later.</summary>
        public static void scannerHR()
        {
            Poll();
            s_HRTrouve = 0;
            s_HRScan.Start();
        }

        /// <summary>Keeps the found stride-side device; the found flag goes down.</summary>
        public static void enregistreStride()
        {
            Poll();
            if (s_StrideTrouve > 0) s_SavedStrideId = instance != null ? instance.m_NumIdStride : FoundStrideId;
            s_StrideTrouve = 0;
        }

        /// <summary>Keeps the found heart-rate strap; the found flag goes down.</summary>
        public static void enregistreHR()
        {
            Poll();
            if (s_HRTrouve > 0) s_SavedHRId = instance != null ? instance.m_NumId : FoundHRId;
            s_HRTrouve = 0;
        }

        /// <summary>The resistance asked of the FE-C trainer (0..100).</summary>
        public static void setTrainerValue(float value)
        {
            if (Mathf.RoundToInt(value) != Mathf.RoundToInt(LastTrainerValue)) Debug.Log("ANT+ trainer: resistance " + Mathf.RoundToInt(value) + " %");
            LastTrainerValue = value;
            s_TrainerValues.Add(value);
        }

        /// <summary>Lets the trainer's resistance follow the values sent.</summary>
        public static void activateResistanceVariation() { ResistanceVariationActivated++; }

        /// <summary>1 once a scan found a foot pod, power meter or trainer, until enregistreStride.</summary>
        public static int strideTrouve { get { Poll(); return s_StrideTrouve; } }
        /// <summary>1 once a scan found a heart-rate strap, until enregistreHR.</summary>
        public static int HRTrouve { get { Poll(); return s_HRTrouve; } }
        /// <summary>1 while the stride-side device is started.</summary>
        public static int connected { get { Poll(); return s_Odometer.Running ? 1 : 0; } }
        /// <summary>Steps (or crank turns) per minute.</summary>
        public static int cadence { get { Poll(); return s_Odometer.Running ? Sensor.Cadence : 0; } }
        /// <summary>Speed in m/s.</summary>
        public static float speed { get { Poll(); return s_Odometer.Running ? Sensor.Speed : 0f; } }
        /// <summary>Metres since the device was started.</summary>
        public static int distance { get { Poll(); return (int)s_Odometer.Distance; } }
        /// <summary>Steps (or crank turns) since the device was started.</summary>
        public static int nbpas { get { Poll(); return (int)s_Odometer.Steps; } }
        /// <summary>Beats per minute while the strap is started.</summary>
        public static int hr { get { Poll(); return s_HRStarted ? Sensor.HeartRate : 0; } }
        /// <summary>Kilocalories since the device was started.</summary>
        public static int kcal { get { Poll(); return (int)s_Odometer.Kcal; } }

        // ------------------------------------------------------------ stand-in only

        /// <summary>Stand-in only: the last resistance that setTrainerValue asked (0 before any).</summary>
        public static float LastTrainerValue { get; private set; }
        /// <summary>Stand-in only: every resistance that setTrainerValue asked, in order.</summary>
        public static IReadOnlyList<float> TrainerValues { get { return s_TrainerValues; } }
        /// <summary>Stand-in only: how many times activateResistanceVariation was called.</summary>
        public static int ResistanceVariationActivated { get; private set; }
        /// <summary>Stand-in only: the stride-side type that setType set.</summary>
        public static int StrideType { get { return s_Type; } }
        /// <summary>Stand-in only: the ANT ids that enregistreStride and enregistreHR kept (0: none).</summary>
        public static int SavedStrideId { get { return s_SavedStrideId; } }
        public static int SavedHRId { get { return s_SavedHRId; } }
        /// <summary>Stand-in only: whether the heart-rate strap is started.</summary>
        public static bool HRStarted { get { return s_HRStarted; } }

        // ------------------------------------------------------------ instance members

        int m_NumId, m_NumIdStride;

        ANTHrReceiver(int hrId, int strideId)
        {
            m_NumId = hrId;
            m_NumIdStride = strideId;
        }

        static int ParseId(string id)
        {
            int n;
            return int.TryParse(id, out n) ? n : 0;
        }

        /// <summary>The heart-rate strap's ANT id.</summary>
        public int numId { get { Poll(); return m_NumId; } }
        /// <summary>The foot pod's, power meter's or trainer's ANT id.</summary>
        public int numIdStride { get { Poll(); return m_NumIdStride; } }

        public void setContext(object context) { }

        /// <summary>The stride-side device to connect to (0: any).</summary>
        public void setStrideId(int id) { m_NumIdStride = id; }

        /// <summary>The heart-rate strap to connect to (0: any).</summary>
        public void setHRId(int id) { m_NumId = id; }

        /// <summary>Connects to the foot pod, power meter or trainer; its counters start from zero.</summary>
        public void demarrerStride()
        {
            Poll();
            s_Owner = this;
            if (s_Odometer.Running) return;
            s_Odometer.Clear();
            s_Odometer.Start();
            if (m_NumIdStride == 0) m_NumIdStride = FoundStrideId;
        }

        /// <summary>Connects to the heart-rate strap.</summary>
        public void demarrerHR()
        {
            Poll();
            s_HRStarted = true;
            if (m_NumId == 0) m_NumId = FoundHRId;
        }

        public void stopperStride()
        {
            Poll();
            if (s_Owner != this) return;
            s_Odometer.Stop();
        }

        public void stopperHR()
        {
            Poll();
            s_HRStarted = false;
        }
    }
}

namespace bike.tordalor.hrservice.multidevicesearch
{
    /// <summary>The ANT+ multi-device search screen: the scripts only take a handle on the class.</summary>
    public class Activity_MultiDeviceSearchSampler
    {
        Activity_MultiDeviceSearchSampler() { }
    }
}
