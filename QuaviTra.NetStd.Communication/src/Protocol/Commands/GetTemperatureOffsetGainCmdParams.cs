/*
 * Builds the 0xC4 request that reads temperature offset and gain, optionally for one sensor sent
 * as a single data byte. In emulation it answers with the data stored in the paired set command.
 */
using QuaviTra.DataTypeConverter;
using System;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    public class GetTemperatureOffsetGainCmdParams : EECmdParamBase<GetTemperatureOffsetGainCmdResult>, IEmulationGetCommand
    {
        public GetTemperatureOffsetGainCmdParams(byte? sensorNr) :
            base(0xC4, sensorNr != null ? new byte[] { sensorNr.Value } : null)
        {
            // The byte has already gone to the base constructor, so a 0 is only rejected here,
            // after the base is built.
            if (sensorNr != null)
            {
                if (sensorNr < 1)
                {
                    throw new ArgumentOutOfRangeException(nameof(sensorNr), "Value must be >0");
                }
            }
        }

        public GetTemperatureOffsetGainCmdParams() : this(null)
        {
        }
        /// <summary>
        /// The request payload is ignored and the reply echoes setCommand.CmdData, which
        /// SetTemperatureOffsetGainCmdParams lays out as offset float, gain float and an optional
        /// sensor byte.
        /// </summary>
        EmulationResponse IEmulationGetCommand.GetEmulationResponsePayload(byte[] cmdPayload, IEmulationSetCommand setCommand)
        {
            return EmulationResponse.Ok(setCommand.CmdData);
        }
    }
}
