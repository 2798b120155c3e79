using System;
using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// Parameter class for command "set humidity adjustment offset & gain" 0x46.
    /// </summary>
    public class SetHumidityOffsetGainCmdParams : EECmdParamBase
    {
        /////////////////////////////////////////////////
        #region c'tors/dtor

        /// <summary>
        /// Create new parameter for command SetHumidityOffsetGainCmd.
        /// </summary>
        /// <param name="offset">Offset value.</param>
        /// <param name="gain">Gain value.</param>
        /// <param name="sensorNr">Index of the humidity sensor, not needed for one sensor devices.</param>
        public SetHumidityOffsetGainCmdParams(float offset, float gain, byte? sensorNr = null)
                : base(0x46)
        {
            // Sensor numbers count from 1; 0 is rejected, while null leaves the sensor byte out.
            if (sensorNr != null && sensorNr < 1)
            {
                throw new ArgumentOutOfRangeException("sensorNr", "Value must be >0"); // AvoidAlloc:: exception
            }
            // Offset and gain are 4-byte floats at 0 and 4; the optional sensor number adds byte
            // 8, giving 8 or 9 bytes.
            this.CmdData = sensorNr == null ? new byte[8] : new byte[9];
            ByteConverter.CopyToArray(offset, this.CmdData, 0);
            ByteConverter.CopyToArray(gain, this.CmdData, 4);
            if (sensorNr != null)
            {
                this.CmdData[8] = (byte)sensorNr;
            }
        }

        #endregion c'tors/dtor
        /////////////////////////////////////////////////
    }
}
