/*
 * Packs temperature sensor properties into a command: by default 0x5B with 6 bytes, the R0 float
 * followed by TK. With factoryData it switches to 0x82 and, like the heater variant, may add a
 * sensor byte at index 6 and a beta float at bytes 7–10.
 */
using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    public class SetTemperatureSensorPropertiesCmdParams : EECmdParamBase
    {
        public SetTemperatureSensorPropertiesCmdParams(float r0Ohm, ushort tKppm, bool factoryData = false, byte? sensorNumber = null, float? beta = null) : base(0x5B, new byte[6])
        {
            // Outside factory mode, sensorNumber and beta are ignored, nothing is validated and
            // the command stays 6 bytes.
            if (factoryData)
            {
                Cmd = 0x82;
                if (sensorNumber != null)
                {
                    if (sensorNumber < 1)
                    {
                        throw new System.ArgumentException("Sensornumber must be greater than 0!", nameof(sensorNumber));
                    }
                    CmdData = beta == null ? new byte[7] : new byte[11];
                    CmdData[6] = (byte)sensorNumber;
                }

                if (beta != null)
                {
                    if (sensorNumber == null)
                    {
                        CmdData = new byte[11];
                        // The sensor byte defaults to 1 so that beta keeps its fixed offset of 7.
                        CmdData[6] = 1; //no sensorNumber but beta   
                    }

                    ByteConverter.CopyToArray((float)beta, CmdData, 7);
                }
            }
            // Written after any reallocation above so the values end up in the final array.
            ByteConverter.CopyToArray(r0Ohm, CmdData, 0);
            ByteConverter.CopyToArray(tKppm, CmdData, 4);
        }
    }
}
