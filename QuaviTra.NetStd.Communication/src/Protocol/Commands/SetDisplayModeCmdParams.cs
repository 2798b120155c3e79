using QuaviTra.Measurement;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// EE31 command 0xB9: sets the display mode and the measurands of the display lines
    /// (the counterpart of GetDisplayModeCmdParams).
    /// </summary>
    public class SetDisplayModeCmdParams : EECmdParamBase
    {
        /// <summary>
        /// Byte 0 holds the mode bits, one byte per display line follows.
        /// </summary>
        public SetDisplayModeCmdParams(DisplayModeBitField modeBits, byte[] displayLines) : base(0xB9, null)
        {
            CmdData = new byte[1 + displayLines.Length];
            CmdData[0] = modeBits.Bits;
            displayLines.CopyTo(CmdData, 1);
        }

        /// <summary>
        /// With MVCodes clear the measurand codes are sent as the device's indices; with it set they
        /// are sent as codes and 0 (no measurand) becomes 255, the inverse of GetDisplayModeCmdResult.
        /// </summary>
        internal override void ConvertData(IEECmdConverters protConverters)
        {
            var modeBits = new DisplayModeBitField { Bits = CmdData[0] };
            for (int i = 1; i < CmdData.Length; i++)
            {
                if (!modeBits.MVCodes)
                {
                    if (protConverters != null)
                        CmdData[i] = protConverters.MVCodeToEE31MVIndex((MVCode)CmdData[i], true);
                }
                else if (CmdData[i] == 0)
                {
                    CmdData[i] = 255;
                }
            }
        }
    }
}
