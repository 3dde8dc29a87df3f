// Stand-in for Dynastream.Fit.Mesg of the Garmin FIT SDK: the base of the FIT messages, holding the
// global message number and the fields that were set (only those are written by Encode).
using System.Collections.Generic;

namespace Dynastream.Fit
{
    /// <summary>The FIT base types the messages use: base type byte and size in bytes.</summary>
    internal static class FitBaseType
    {
        public const byte Enum = 0x00;
        public const byte UInt8 = 0x02;
        public const byte UInt16 = 0x84;
        public const byte UInt32 = 0x86;
        public const byte UInt32z = 0x8C;

        public static byte SizeOf(byte baseType)
        {
            switch (baseType)
            {
                case Enum:
                case UInt8:
                    return 1;
                case UInt16:
                    return 2;
                case UInt32:
                case UInt32z:
                    return 4;
                default:
                    throw new System.ArgumentException("Unsupported FIT base type 0x" + baseType.ToString("X2"));
            }
        }
    }

    /// <summary>One field that was set: field definition number, base type and raw value.</summary>
    internal struct FitFieldValue
    {
        public byte Number;
        public byte BaseType;
        public uint Raw;

        public byte Size
        {
            get { return FitBaseType.SizeOf(BaseType); }
        }
    }

    public abstract class Mesg
    {
        private readonly ushort globalNumber;
        // Kept in ascending field number, so a message's layout does not depend on the order of the setters.
        private readonly SortedDictionary<byte, FitFieldValue> fields = new SortedDictionary<byte, FitFieldValue>();

        internal Mesg(ushort globalNumber)
        {
            this.globalNumber = globalNumber;
        }

        internal ushort GlobalNumber
        {
            get { return globalNumber; }
        }

        /// <summary>The fields set so far, in ascending field number.</summary>
        internal List<FitFieldValue> SetFields
        {
            get { return new List<FitFieldValue>(fields.Values); }
        }

        /// <summary>Sets a field's raw value; null removes the field (it is then not written).</summary>
        internal void SetField(byte number, byte baseType, uint? raw)
        {
            if (!raw.HasValue)
            {
                fields.Remove(number);
                return;
            }
            FitFieldValue value = new FitFieldValue();
            value.Number = number;
            value.BaseType = baseType;
            value.Raw = raw.Value;
            fields[number] = value;
        }
    }
}
