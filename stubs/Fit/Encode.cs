// Stand-in for Dynastream.Fit.Encode of the Garmin FIT SDK: writes a FIT file (protocol 1.0) to a
// seekable stream. Open writes the 14-byte file header; Write emits a definition message whenever a
// message's layout (global number and set fields) is new for its local message type or has changed,
// then the data message; Close fixes the header's data size and CRC and appends the file CRC.
// All multi-byte values are little-endian (architecture 0). Close does not close the stream.
using System;
using System.Collections.Generic;
using System.IO;

namespace Dynastream.Fit
{
    public class Encode
    {
        private const byte HeaderSize = 14;
        private const byte ProtocolVersion = 0x10; // 1.0
        private const ushort ProfileVersion = 2105; // 21.05
        private const int LocalTypeCount = 16;

        private Stream stream;
        private long headerStart;
        // A copy of the data records written so far, for the CRC that Close computes.
        private MemoryStream data;
        private readonly Dictionary<ushort, int> localTypeOfGlobal = new Dictionary<ushort, int>();
        private readonly LocalDefinition[] definitions = new LocalDefinition[LocalTypeCount];
        private int nextLocalType;

        private sealed class LocalDefinition
        {
            public ushort GlobalNumber;
            public List<FitFieldValue> Fields;

            public bool SameLayout(ushort globalNumber, List<FitFieldValue> fields)
            {
                if (GlobalNumber != globalNumber || Fields.Count != fields.Count)
                {
                    return false;
                }
                for (int i = 0; i < fields.Count; i++)
                {
                    if (Fields[i].Number != fields[i].Number || Fields[i].BaseType != fields[i].BaseType)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public Encode()
        {
        }

        /// <summary>Starts a FIT file at the stream's current position (the stream must be writable and seekable).</summary>
        public void Open(Stream fitDest)
        {
            if (fitDest == null)
            {
                throw new ArgumentNullException("fitDest");
            }
            if (!fitDest.CanWrite || !fitDest.CanSeek)
            {
                throw new ArgumentException("The FIT destination stream must be writable and seekable.", "fitDest");
            }
            stream = fitDest;
            headerStart = fitDest.Position;
            data = new MemoryStream();
            localTypeOfGlobal.Clear();
            Array.Clear(definitions, 0, definitions.Length);
            nextLocalType = 0;
            byte[] header = BuildHeader(0);
            stream.Write(header, 0, header.Length);
        }

        /// <summary>Writes the message's set fields (after a definition message when its layout is new).</summary>
        public void Write(Mesg mesg)
        {
            if (stream == null)
            {
                throw new InvalidOperationException("Encode.Open must be called before Write.");
            }
            if (mesg == null)
            {
                throw new ArgumentNullException("mesg");
            }
            ushort globalNumber = mesg.GlobalNumber;
            List<FitFieldValue> fields = mesg.SetFields;

            int localType;
            if (!localTypeOfGlobal.TryGetValue(globalNumber, out localType))
            {
                // The next local type in turn; once all 16 are used, the oldest is taken over.
                localType = nextLocalType;
                nextLocalType = (nextLocalType + 1) % LocalTypeCount;
                LocalDefinition previous = definitions[localType];
                if (previous != null)
                {
                    localTypeOfGlobal.Remove(previous.GlobalNumber);
                }
                localTypeOfGlobal[globalNumber] = localType;
            }

            LocalDefinition definition = definitions[localType];
            if (definition == null || !definition.SameLayout(globalNumber, fields))
            {
                definition = new LocalDefinition();
                definition.GlobalNumber = globalNumber;
                definition.Fields = fields;
                definitions[localType] = definition;
                WriteDefinition(localType, definition);
            }
            WriteData(localType, fields);
        }

        /// <summary>Fixes the header's data size and CRC and appends the file CRC.</summary>
        public void Close()
        {
            if (stream == null)
            {
                throw new InvalidOperationException("Encode.Open must be called before Close.");
            }
            if (data.Length > uint.MaxValue)
            {
                throw new InvalidOperationException("FIT data too large.");
            }
            uint dataSize = (uint)data.Length;
            byte[] header = BuildHeader(dataSize);
            stream.Position = headerStart;
            stream.Write(header, 0, header.Length);
            stream.Position = headerStart + HeaderSize + dataSize;

            ushort crc = Crc16(0, header, 0, header.Length);
            crc = Crc16(crc, data.GetBuffer(), 0, (int)data.Length);
            byte[] crcBytes = new byte[] { (byte)(crc & 0xFF), (byte)(crc >> 8) };
            stream.Write(crcBytes, 0, crcBytes.Length);
            stream.SetLength(stream.Position);
            stream.Flush();

            stream = null;
            data = null;
        }

        private static byte[] BuildHeader(uint dataSize)
        {
            byte[] header = new byte[HeaderSize];
            header[0] = HeaderSize;
            header[1] = ProtocolVersion;
            header[2] = (byte)(ProfileVersion & 0xFF);
            header[3] = (byte)(ProfileVersion >> 8);
            header[4] = (byte)(dataSize & 0xFF);
            header[5] = (byte)((dataSize >> 8) & 0xFF);
            header[6] = (byte)((dataSize >> 16) & 0xFF);
            header[7] = (byte)((dataSize >> 24) & 0xFF);
            header[8] = (byte)'.';
            header[9] = (byte)'F';
            header[10] = (byte)'I';
            header[11] = (byte)'T';
            ushort crc = Crc16(0, header, 0, 12);
            header[12] = (byte)(crc & 0xFF);
            header[13] = (byte)(crc >> 8);
            return header;
        }

        private void WriteDefinition(int localType, LocalDefinition definition)
        {
            List<byte> bytes = new List<byte>();
            bytes.Add((byte)(0x40 | localType)); // normal header, definition message
            bytes.Add(0); // reserved
            bytes.Add(0); // architecture: little-endian
            bytes.Add((byte)(definition.GlobalNumber & 0xFF));
            bytes.Add((byte)(definition.GlobalNumber >> 8));
            bytes.Add((byte)definition.Fields.Count);
            foreach (FitFieldValue field in definition.Fields)
            {
                bytes.Add(field.Number);
                bytes.Add(field.Size);
                bytes.Add(field.BaseType);
            }
            WriteRecord(bytes.ToArray());
        }

        private void WriteData(int localType, List<FitFieldValue> fields)
        {
            List<byte> bytes = new List<byte>();
            bytes.Add((byte)(localType & 0x0F)); // normal header, data message
            foreach (FitFieldValue field in fields)
            {
                uint raw = field.Raw;
                for (int i = 0; i < field.Size; i++)
                {
                    bytes.Add((byte)(raw & 0xFF));
                    raw >>= 8;
                }
            }
            WriteRecord(bytes.ToArray());
        }

        private void WriteRecord(byte[] record)
        {
            stream.Write(record, 0, record.Length);
            data.Write(record, 0, record.Length);
        }

        /// <summary>The FIT CRC-16 (reflected polynomial 0xA001, initial value 0), continued from crc.</summary>
        private static ushort Crc16(ushort crc, byte[] bytes, int offset, int count)
        {
            for (int i = offset; i < offset + count; i++)
            {
                crc ^= bytes[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    if ((crc & 1) != 0)
                    {
                        crc = (ushort)((crc >> 1) ^ 0xA001);
                    }
                    else
                    {
                        crc = (ushort)(crc >> 1);
                    }
                }
            }
            return crc;
        }
    }
}
