/*
 * Builds the display-details write and handles its reply. Any setting passed as null is sent as
 * 0xFF. The result reads a 16-bit multiplier from Data[1..2] and blocks the calling thread for
 * multiplier times 100 ms when it is non-zero.
 */
using System;
using System.Threading;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    public class SetDisplayDetailsCmdParams : EmulationSetCmdParamMatchBase<EECmdResultBase>
    {
        public SetDisplayDetailsCmdParams(ushort? switchIntervalMs, byte? backlightBrightness, byte? contrast, DisplayOrientation? displayOrientation) : base(EE31CommandCode.GetDisplayDetails, null)
        {
            CmdData = new byte[5]; // initialized with zeros!
            CmdData[0] = 1;    // enable writing these infos in Flash upon power down
            // The interval is sent in 100 ms units capped at 254, never reaching the 0xFF sent for
            // null. For example, 1250 ms gives 12 and 30000 ms gives 254.
            CmdData[1] = switchIntervalMs.HasValue ? (byte)Math.Min(254, switchIntervalMs.Value / 100) : (byte)0xFF;
            CmdData[2] = backlightBrightness ?? 0xFF;
            CmdData[3] = contrast ?? 0xFF;
            CmdData[4] = (byte)(displayOrientation.HasValue ? (byte)displayOrientation.Value : 0xFF);
        }
    }

    public class SetDisplayDetailsCmdResult : EECmdResultBase
    {
        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            if (Data.Length >= 3)
            {
                var multiplier = DataTypeConverter.ByteConverter.ToUInt16(Data, 1, reverseByteOrder);
                if (multiplier != 0)
                    Thread.Sleep(multiplier * 100);
            }
        }
    }
}
