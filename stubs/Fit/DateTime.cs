// Stand-in for Dynastream.Fit.DateTime of the Garmin FIT SDK: a FIT timestamp, the whole seconds
// since 1989-12-31T00:00:00Z (the FIT epoch).
namespace Dynastream.Fit
{
    public class DateTime
    {
        private static readonly System.DateTime FitEpoch = new System.DateTime(1989, 12, 31, 0, 0, 0, System.DateTimeKind.Utc);

        private readonly uint timeStamp;

        /// <summary>
        /// From a System.DateTime: Utc is taken as is; Local (and Unspecified, as .NET's
        /// ToUniversalTime does) is local time converted to UTC. Fractions of a second are dropped;
        /// a time before the FIT epoch gives 0 and one past the uint range gives uint.MaxValue.
        /// </summary>
        public DateTime(System.DateTime dateTime)
        {
            System.DateTime utc = dateTime.Kind == System.DateTimeKind.Utc ? dateTime : dateTime.ToUniversalTime();
            double seconds = System.Math.Floor((utc - FitEpoch).TotalSeconds);
            if (seconds <= 0)
            {
                timeStamp = 0;
            }
            else if (seconds >= uint.MaxValue)
            {
                timeStamp = uint.MaxValue;
            }
            else
            {
                timeStamp = (uint)seconds;
            }
        }

        /// <summary>From a FIT timestamp (seconds since the FIT epoch).</summary>
        public DateTime(uint timeStamp)
        {
            this.timeStamp = timeStamp;
        }

        /// <summary>The FIT timestamp: seconds since 1989-12-31T00:00:00Z.</summary>
        public uint GetTimeStamp()
        {
            return timeStamp;
        }
    }
}
