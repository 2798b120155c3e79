/*
 * Packs heater sensor properties into the 0x96 command: bytes 0–3 hold the R0 float, 4–5 the TK
 * value, byte 6 the sensor number and bytes 7–10 beta. Data is 6 bytes with neither option, 7 with
 * only a sensor number, and 11 whenever beta is given.
 */
using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    public class SetHeaterSensorPropertiesCmdParams : EECmdParamBase<EECmdResultBase>
    {
        public SetHeaterSensorPropertiesCmdParams(float r0Ohm, ushort tKppm, byte? sensorNumber = null, float? beta = null) :
            base(0x96, new byte[6])
        {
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
                    // With beta but no sensor number, the sensor byte defaults to 1 so that beta
                    // still sits at offset 7.
                    CmdData[6] = 1; //no sensorNumber but beta   
                }

                ByteConverter.CopyToArray((float)beta, CmdData, 7);
            }
            // These writes come last because CmdData may have been replaced above; writing them
            // earlier would leave them in the discarded array.
            ByteConverter.CopyToArray(r0Ohm, CmdData, 0);
            ByteConverter.CopyToArray(tKppm, CmdData, 4);
        }
    }
}
