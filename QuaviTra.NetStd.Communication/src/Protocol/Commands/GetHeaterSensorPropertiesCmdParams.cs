/*
 * Builds the 0x97 request for heater sensor properties. Without a sensor number the command
 * carries no data; with one, the data is a single byte holding that number, and 0 is rejected with
 * ArgumentException.
 */
namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    public class GetHeaterSensorPropertiesCmdParams : EECmdParamBase<GetHeaterSensorPropertiesCmdResult>
    {
        public GetHeaterSensorPropertiesCmdParams(byte? sensorNumber = null) : base(0x97, null)
        {
            if (sensorNumber != null)
            {
                if (sensorNumber < 1)
                {
                    throw new System.ArgumentException("Sensornumber must be greater than 0!", nameof(sensorNumber));
                }

                CmdData = new byte[1];
                CmdData[0] = (byte)sensorNumber;
            }
        }
    }
}
