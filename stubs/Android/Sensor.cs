// Stand-in only: what the paired sensor reads from now on (the host's `sensor` command, or a test).
// The device stand-ins of stubs/Android report these readings and count distance, steps and kcal from
// them over time, as a foot pod or a trainer does.
namespace Android
{
    public static class Sensor
    {
        /// <summary>Speed in m/s.</summary>
        public static float Speed;
        /// <summary>Heart rate in beats per minute (0: no strap).</summary>
        public static int HeartRate;
        /// <summary>Cadence in steps or turns per minute.</summary>
        public static int Cadence;

        public static void Set(float speed, int heartRate, int cadence)
        {
            Speed = speed;
            HeartRate = heartRate;
            Cadence = cadence;
        }

        static Sensor() { UnityEngine.Engine.AddResetHook(() => Set(0f, 0, 0)); }
    }
}
