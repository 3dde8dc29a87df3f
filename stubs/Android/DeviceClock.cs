// Stand-in only (no Java class): what the device stand-ins of stubs/Android share, in place of the
// radios (ANT+, Bluetooth LE, Garmin Connect IQ, Flic) that they stand in for. A scan finds its one
// device about a second later, and a started device counts distance, steps and kcal from what
// Android.Sensor holds. Both follow the devices' clock, Time.realtimeSinceStartup (the wall clock
// when the loop runs in real time, the loop's virtual clock when a test steps it faster).
using System;
using UnityEngine;

namespace Android
{
    internal static class DeviceClock
    {
        /// <summary>How long a scan takes to find its device, in seconds of the devices' clock.</summary>
        public const double ScanDelay = 1.0;

        /// <summary>Kilocalories per metre: about 1 kcal per kg and per km for a 70 kg player.</summary>
        public const double KcalPerMetre = 0.07;

        public static double Now { get { return Time.realtimeSinceStartup; } }
    }

    /// <summary>A scan in progress: due ScanDelay after it started, then done once.</summary>
    internal sealed class PendingScan
    {
        double m_Due = -1;

        public bool Pending { get { return m_Due >= 0; } }

        public void Start() { m_Due = DeviceClock.Now + DeviceClock.ScanDelay; }

        public void Cancel() { m_Due = -1; }

        /// <summary>True once, when the scan's time has come.</summary>
        public bool Completes()
        {
            if (m_Due < 0 || DeviceClock.Now < m_Due) return false;
            m_Due = -1;
            return true;
        }
    }

    /// <summary>
    /// The counters of a started device: distance (speed × elapsed time), steps or crank turns
    /// (cadence per minute × elapsed time) and kcal (KcalPerMetre × distance), brought up to date
    /// on each read from the readings that Android.Sensor holds.
    /// </summary>
    internal sealed class Odometer
    {
        double m_Last;

        public bool Running { get; private set; }
        public double Distance { get; private set; }
        public double Steps { get; private set; }
        public double Kcal { get; private set; }

        public void Start()
        {
            if (Running) return;
            Running = true;
            m_Last = DeviceClock.Now;
        }

        public void Stop()
        {
            Advance();
            Running = false;
        }

        /// <summary>Zeroes the distance and steps (resetDst).</summary>
        public void ClearDistance()
        {
            Advance();
            Distance = 0;
            Steps = 0;
        }

        /// <summary>Zeroes every counter.</summary>
        public void Clear()
        {
            Advance();
            Distance = 0;
            Steps = 0;
            Kcal = 0;
        }

        /// <summary>Back to a device that was never started.</summary>
        public void Reset()
        {
            Running = false;
            Distance = Steps = Kcal = 0;
            m_Last = 0;
        }

        public void Advance()
        {
            double now = DeviceClock.Now;
            double dt = now - m_Last;
            m_Last = now;
            if (!Running || dt <= 0) return;
            double v = Math.Max(0f, Sensor.Speed);
            Distance += v * dt;
            Steps += Math.Max(0, Sensor.Cadence) / 60.0 * dt;
            Kcal += DeviceClock.KcalPerMetre * v * dt;
        }
    }
}
