/*
 * Decodes the display-mode reply. Its first data byte becomes a DisplayModeBitField: the low three
 * bits hold the mode and each upper bit is a flag. The remaining bytes are measurand assignments.
 * The converters translate them from indices to codes unless the MVCodes flag marks them as codes
 * already. GetDisplayModeCmdParams sends the request with no data.
 */
using System.Collections.Generic;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    public class DisplayModeBitField
    {
        public byte Bits { get; set; }

        /// <summary>
        /// Mode occupies bits 0 to 2. The setter keeps bits 3 to 7 (mask 0xF8) and ORs in the
        /// value, e.g. Bits 0x28 with mode 3 becomes 0x2B.
        /// </summary>
        public DisplayMode Mode
        {
            get
            {
                return (DisplayMode)(Bits & 0x7);
            }
            set
            {
                Bits = (byte)((Bits & 0xF8) | (byte)value);
            }
        }

        /// <summary>
        /// Each flag owns one bit, from 0x08 up to 0x80. Its setter ORs the bit in or ANDs with its
        /// complement, leaving every other bit as it was.
        /// </summary>
        public bool StartupLampTest
        {
            get
            {
                return (Bits & 0x08) == 0x08;
            }
            set
            {
                Bits = value ? (byte)(Bits | 0x08) : (byte)(Bits & 0xF7);
            }
        }

        public bool StartupLogo
        {
            get
            {
                return (Bits & 0x10) == 0x10;
            }
            set
            {
                Bits = value ? (byte)(Bits | 0x10) : (byte)(Bits & 0xEF);
            }
        }

        public bool Backlight
        {
            get
            {
                return (Bits & 0x20) == 0x20;
            }
            set
            {
                Bits = value ? (byte)(Bits | 0x20) : (byte)(Bits & 0xDF);
            }
        }

        public bool OverflowAutoRange
        {
            get
            {
                return (Bits & 0x40) == 0x40;
            }
            set
            {
                Bits = value ? (byte)(Bits | 0x40) : (byte)(Bits & 0xBF);
            }
        }

        public bool MVCodes
        {
            get
            {
                return (Bits & 0x80) == 0x80;
            }
            set
            {
                Bits = value ? (byte)(Bits | 0x80) : (byte)(Bits & 0x7F);
            }
        }
    }

    public class GetDisplayModeCmdParams : EECmdParamBase
    {
        public GetDisplayModeCmdParams() : base(EE31CommandCode.GetDisplayMode, null)
        {
        }
    }

    public class GetDisplayModeCmdResult : EECmdResultBase
    {
        public IReadOnlyList<byte> AssignedMeasurands { get; private set; }
        public DisplayModeBitField ModeBits { get; private set; } = new DisplayModeBitField();

        /// <summary>
        /// One byte is the minimum, the mode byte read at index 0.
        /// </summary>
        internal override int? CheckMinDataLength { get { return 1; } }

        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            ModeBits.Bits = Data[0];

            var mvs = new List<byte>();
            // With MVCodes clear, each byte from index 1 on is mapped from index to code by the
            // converters, or kept raw when there are none. With MVCodes set, 255 becomes 0 and
            // other values pass through. For example, data [0x80, 5, 255] gives [5, 0].
            for (int i = 1; i < Data.Length; i++)
            {
                byte mv;
                if (!ModeBits.MVCodes)
                {
                    if (cmdConv != null)
                        mv = (byte)cmdConv.MVIndexToMVCode(Data[i], true);
                    else
                        mv = Data[i];
                }
                else if (Data[i] == 255)
                {
                    mv = 0;
                }
                else
                    mv = Data[i];

                mvs.Add(mv);
            }
            AssignedMeasurands = mvs;
        }
    }
}
