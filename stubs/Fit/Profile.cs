// Stand-in for the FIT profile types of the Garmin FIT SDK (Dynastream.Fit): the enum values and
// the messages the game writes, with the profile's global message numbers, field numbers, base types
// and scales (file_id = 0, session = 18, record = 20).
namespace Dynastream.Fit
{
    /// <summary>FIT profile type "file" (enum).</summary>
    public enum File : byte
    {
        Activity = 4
    }

    /// <summary>FIT profile type "sport" (enum).</summary>
    public enum Sport : byte
    {
        Running = 1,
        Cycling = 2
    }

    /// <summary>FIT profile type "manufacturer" (uint16).</summary>
    public static class Manufacturer
    {
        public const ushort Dynastream = 15;
    }

    /// <summary>The file_id message (global 0).</summary>
    public class FileIdMesg : Mesg
    {
        public FileIdMesg() : base(0)
        {
        }

        /// <summary>Field 0 "type" (enum).</summary>
        public void SetType(File? type)
        {
            SetField(0, FitBaseType.Enum, type.HasValue ? (uint?)(byte)type.Value : null);
        }

        /// <summary>Field 1 "manufacturer" (uint16).</summary>
        public void SetManufacturer(ushort? manufacturer)
        {
            SetField(1, FitBaseType.UInt16, manufacturer);
        }

        /// <summary>Field 2 "product" (uint16).</summary>
        public void SetProduct(ushort? product)
        {
            SetField(2, FitBaseType.UInt16, product);
        }

        /// <summary>Field 3 "serial_number" (uint32z).</summary>
        public void SetSerialNumber(uint? serialNumber)
        {
            SetField(3, FitBaseType.UInt32z, serialNumber);
        }
    }

    /// <summary>The session message (global 18).</summary>
    public class SessionMesg : Mesg
    {
        public SessionMesg() : base(18)
        {
        }

        /// <summary>Field 5 "sport" (enum).</summary>
        public void SetSport(Sport? sport)
        {
            SetField(5, FitBaseType.Enum, sport.HasValue ? (uint?)(byte)sport.Value : null);
        }
    }

    /// <summary>The record message (global 20).</summary>
    public class RecordMesg : Mesg
    {
        public RecordMesg() : base(20)
        {
        }

        /// <summary>Field 253 "timestamp" (uint32, seconds since the FIT epoch); null clears it.</summary>
        public void SetTimestamp(DateTime timestamp)
        {
            SetField(253, FitBaseType.UInt32, ReferenceEquals(timestamp, null) ? (uint?)null : timestamp.GetTimeStamp());
        }

        /// <summary>
        /// Field 5 "distance" in metres (uint32, scale 100: stored as centimetres, rounded). Null or
        /// NaN clears it; values are clamped to the field's valid range.
        /// </summary>
        public void SetDistance(float? distance)
        {
            if (!distance.HasValue || float.IsNaN(distance.Value))
            {
                SetField(5, FitBaseType.UInt32, null);
                return;
            }
            double scaled = System.Math.Round((double)distance.Value * 100.0, System.MidpointRounding.AwayFromZero);
            uint raw;
            if (scaled <= 0)
            {
                raw = 0;
            }
            else if (scaled >= 0xFFFFFFFE)
            {
                raw = 0xFFFFFFFE;
            }
            else
            {
                raw = (uint)scaled;
            }
            SetField(5, FitBaseType.UInt32, raw);
        }

        /// <summary>Field 3 "heart_rate" in bpm (uint8).</summary>
        public void SetHeartRate(byte? heartRate)
        {
            SetField(3, FitBaseType.UInt8, heartRate);
        }

        /// <summary>Field 7 "power" in watts (uint16).</summary>
        public void SetPower(ushort? power)
        {
            SetField(7, FitBaseType.UInt16, power);
        }
    }
}
