using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTra.DataTypeConverter;
using QuaviTra.NetStd.Crc;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// EE31 command 30
    /// </summary>
    internal class GetMemoryDumpCmdParams : EECmdParamBase
    {
        /// <summary>
        /// The payload is the memory offset, written by ByteConverter, followed by one byte with
        /// the number of bytes to read.
        /// </summary>
        public GetMemoryDumpCmdParams(uint memoryOffset, int nrOfBytes)
            : base(30)
        {
            // The count must fit in a single byte, so only 1 to 253 is accepted.
            if (nrOfBytes < 1 || nrOfBytes > 253)
            {
                throw new ArgumentOutOfRangeException(nameof(nrOfBytes), nrOfBytes, "Must be langer than 0 and smaller than 254");
            }

            var dataList = new List<byte>();
            ByteConverter.AppendToList(memoryOffset, dataList);
            dataList.Add(Convert.ToByte(nrOfBytes));
            this.CmdData = dataList.ToArray();
        }
    }

    /// <summary>
    /// Emulates memory dumps for the event-log region 0x060000 to 0x0CFFFF and the histogram region
    /// 0x100000 to 0x103023. Any other offset is answered with Invalid_Parameter.
    /// </summary>
    internal class GetMemoryDumpCmdParamsEmulation : GetMemoryDumpCmdParams, IEmulationCommand, IEmulationGetCommand
    {
        private static readonly byte[] EmptyPageForEmulation = Enumerable.Repeat((byte)0xFF, 32).ToArray(); // just 0xFF according to spec
        /// <summary>
        /// The CRC covers the active-page bytes except slot 2, which holds the CRC itself. These
        /// bytes must stay in sync with ActivePageForEmulation. The field must also stay declared
        /// before that array, because static initializers run in textual order.
        /// </summary>
        private static readonly byte ActivePageCrcForEmulation = Crc8PageMemory.Get(0, new byte[] { 0, 0, 0xFF, 0xE0, 0x16, 0xC7, 0x0A });

        /// <summary>
        /// 32 bytes, the same length as EmptyPageForEmulation, so both replies carry the same
        /// length prefix.
        /// </summary>
        private static readonly byte[] ActivePageForEmulation = new byte[]
        {
            0x00, //// timestamp -> 1970
            0x00,
            ActivePageCrcForEmulation,
            0xFF, //// empty
            0xE0, //// id and flags
            0x16, //// event type 01 and special event type 6 (found in second sequence of page), length 2
            0xC7, //// value of local ID ref (always 0xc7 for EE31 according to spec)
            0x0A, //// value of ID ref
            0xFF, //// rest
            0xFF,
            0xFF,
            0xFF,
            0xFF,
            0xFF,
            0xFF,
            0xFF,
            0xFF,
            0xFF,
            0xFF,
            0xFF,
            0xFF,
            0xFF,
            0xFF,
            0xFF,
            0xFF,
            0xFF,
            0xFF,
            0xFF,
            0xFF,
            0xFF,
            0xFF,
            0xFF
        };

        /// <summary>
        /// Offset 0 and count 253 only satisfy the base checks. The real offset and count come from
        /// each incoming payload.
        /// </summary>
        public GetMemoryDumpCmdParamsEmulation()
            : base(0, 253)
        {
        }

        /// <summary>
        /// Payload bytes 0 to 3 hold the offset and byte 4 holds the requested count.
        /// </summary>
        public EmulationResponse GetEmulationResponsePayload(byte[] cmdPayload, IEmulationSetCommand setCommand)
        {
            var memoryOffset = ByteConverter.ToUInt32(cmdPayload, 0);

            if (memoryOffset >= 0x060000 && memoryOffset < 0x0D0000) // event log page
            {
                // Every event-log offset is answered with Ok. Unknown offsets get a single zero
                // byte.
                return EmulationResponse.Ok(GetEventLogPage(memoryOffset, cmdPayload[4]));
            }
            else if (memoryOffset >= 0x100000 && memoryOffset < 0x103024) // memory histogram page
            {
                return GetHistogramPage(memoryOffset, cmdPayload[4]);
            }
            else
            {
                return EmulationResponse.Error(EE31NAKError.Invalid_Parameter);
            }
        }

        /// <summary>
        /// The reply is a length byte followed by the page, so 33 bytes in total.
        /// </summary>
        private static byte[] ReturnActivePage()
        {
            var dataList = new List<byte> { (byte)ActivePageForEmulation.Length };
            dataList.AddRange(ActivePageForEmulation);
            return dataList.ToArray();
        }

        private static byte[] ReturnEmptyPage()
        {
            var dataList = new List<byte> { (byte)EmptyPageForEmulation.Length };
            dataList.AddRange(EmptyPageForEmulation);
            return dataList.ToArray();
        }

        /// <summary>
        /// Page start offsets return a fixed 32-byte page regardless of the requested size. Only
        /// offsets 0x060020 to 0x06003F and 0x0A0020 to 0x0A003F generate records.
        /// </summary>
        private static byte[] GetEventLogPage(uint address, byte size)
        {
            switch (address)
            {
                case 0x060000: // offset start: active page
                    return ReturnActivePage();

                case 0x070000: // offset start: page 2
                    return ReturnEmptyPage();

                case 0x080000: // offset start: page 3
                    return ReturnEmptyPage();

                case 0x090000: // offset start: page 4
                    return ReturnEmptyPage();

                case 0x0A0000: // offset start: second active page
                    return ReturnActivePage();

                case 0x0B0000: // offset start: page 6
                    return ReturnEmptyPage();

                case 0x0C0000: // offset start: page 7
                    return ReturnEmptyPage();

                default:
                    if ((address >= 0x060020 && address < 0x060040) || (address >= 0x0A0020 && address < 0x0A0040))
                    {
                        var dataList = new List<byte>();
                        size = (byte)Math.Min(size, 0x10000 - (address % 0x10000));

                        // Only whole 8-byte records are produced. For example, a size of 20 gives
                        // 2 records, or 16 bytes.
                        for (int i = 0; i < size / 8; i++)
                        {
                            // generate a record according to the data sheet: 8 byte per record
                            var values = new byte[8];

                            // Record IDs cycle through 1, 2, 3, 4.
                            ByteConverter.CopyToArray((ushort)((i % 4) + 1), values, 0); // record ID: increment for every loop
                            ByteConverter.CopyToArray((short)128, values, 3); // sensor num (bit 7 indicates if the sensor num is valid)
                            ByteConverter.CopyToArray((uint)(address + i), values, 4); // timestamp: increment for every loop
                            // The CRC is computed last, over the record with byte 2 still zero.
                            // Moving this line earlier would leave later fields out of the CRC.
                            values[2] = Crc8PageMemory.Get(0, values);

                            dataList.AddRange(values);
                        }

                        // A leading count byte, such as 16 for two records, precedes the data, as
                        // in the page replies.
                        dataList.Insert(0, (byte)dataList.Count);

                        return dataList.ToArray();
                    }

                    // A single zero byte means a count of 0 with no data.
                    return new byte[1];
            }
        }

        /// <summary>
        /// The first two ranges are 720-byte counter blocks and the last two are 36 bytes each.
        /// Every answer is a count byte followed by size / 4 uint values of 0x0A.
        /// </summary>
        private static EmulationResponse GetHistogramPage(uint address, byte size)
        {
            /* every algorithm counter requires 36 bytes, these are:
             * - 18 * 2 bytes (uint16) thresholds 0...16 + 1 overflow
             *
             * there are 20 algorithm counters: 20 * 36 = 0x2D0 (720 bytes, block memory page size is 4 * 36)
             */

            var dataList = new List<byte>();

            if (address >= 0x100000 && address < 0x1002D0)
            {
                size = (byte)Math.Min(size, 0x2D0 - (address & 0xFFF));

                // Only whole 4-byte values are produced. For example, a size of 10 gives 2 values,
                // or 8 bytes.
                for (int i = 0; i < size / 4; i++)
                {
                    ByteConverter.AppendToList((uint)0x0A, dataList); // generate some valid histogram values
                }
            }
            else if (address >= 0x101000 && address < 0x1012D0)
            {
                size = (byte)Math.Min(size, 0x2D0 - (address & 0xFFF));

                for (int i = 0; i < size / 4; i++)
                {
                    ByteConverter.AppendToList((uint)0x0A, dataList); // generate some valid histogram values
                }
            }
            else if (address >= 0x102000 && address < 0x102024)
            {
                size = (byte)Math.Min(size, 0x24 - (address & 0xFFF));

                for (int i = 0; i < size / 4; i++)
                {
                    ByteConverter.AppendToList((uint)0x0A, dataList); // generate some valid histogram values
                }
            }
            else if (address >= 0x103000 && address < 0x103024)
            {
                size = (byte)Math.Min(size, 0x24 - (address & 0xFFF));

                for (int i = 0; i < size / 4; i++)
                {
                    ByteConverter.AppendToList((uint)0x0A, dataList); // generate some valid histogram values
                }
            }
            else
            {
                // Offsets in the gaps between the ranges, such as 0x1002D0 to 0x100FFF, are
                // rejected.
                return EmulationResponse.Error(EE31NAKError.Invalid_Parameter);
            }

            dataList.Insert(0, (byte)dataList.Count);

            return EmulationResponse.Ok(dataList.ToArray());
        }
    }
}
