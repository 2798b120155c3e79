/*
 * Builds a temperature sensor properties request: normally 0x5C with no data. With factoryData it
 * becomes 0x83 and carries one sensor number byte, which defaults to 1.
 */
using System;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    public class GetTemperatureSensorPropertiesCmdParams : EECmdParamBase
    {
        public GetTemperatureSensorPropertiesCmdParams(bool factoryData = false, byte? sensorNumber = null) : base(0x5C, null)
        {
            // Without factoryData the sensorNumber argument is ignored entirely, even when it is
            // 0.
            if (factoryData)
            {
                sensorNumber ??= 1;
                if (sensorNumber < 1)
                {
                    throw new System.ArgumentException("Sensornumber must be grater than 0!", nameof(sensorNumber));
                }
                Cmd = 0x83;
                CmdData = [(byte)sensorNumber];
            }
        }
    }
}
