/*
 * Packs offset and gain as two floats into the 0x45 command, adding a ninth byte with the sensor
 * number when one is given. In emulation it stores incoming payloads so that
 * GetTemperatureOffsetGainCmdParams can echo them back.
 */
using QuaviTra.DataTypeConverter;
using System;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    public class SetTemperatureOffsetGainCmdParams : EECmdParamBase<EECmdResultBase>, IEmulationSetCommand
    {
        public SetTemperatureOffsetGainCmdParams(float offset, float gain, byte? sensorNr) : base(0x45, null)
        {
            if (sensorNr != null)
            {
                if (sensorNr < 1)
                {
                    throw new ArgumentOutOfRangeException(nameof(sensorNr), "Value must be >0");
                }
            }
            // Fixes the length here: 8 bytes without a sensor, 9 with one, so the sensor byte
            // lands at index 8.
            CmdData = sensorNr == null ? new byte[8] : new byte[9];
            ByteConverter.CopyToArray(offset, CmdData, 0);
            ByteConverter.CopyToArray(gain, CmdData, 4);
            if (sensorNr != null)
            {
                this.CmdData[8] = sensorNr.Value;
            }
        }

        public SetTemperatureOffsetGainCmdParams(float offset, float gain) : this(offset, gain, null)
        {
        }

        EE31NAKError IEmulationSetCommand.SetEmulationCmdPayload(byte[] cmdPayload)
        {
            // Copies exactly CmdData.Length bytes, so the stored length stays as built; a shorter
            // payload makes Array.Copy throw, and extra bytes are dropped.
            Array.Copy(cmdPayload, CmdData, CmdData.Length);
            return EE31NAKError.None;
        }
    }
}
