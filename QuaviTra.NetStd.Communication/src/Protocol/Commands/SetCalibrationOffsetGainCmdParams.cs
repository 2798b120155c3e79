/*
 * Writes the offset, gain and lower and upper calibration points of one measured value under
 * command 0x5F.
 */
using QuaviTra.Measurement;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

public class SetCalibrationOffsetGainCmdParams : EmulationSetCmdParamMatchBase<EECmdResultBase>
{
    public SetCalibrationOffsetGainCmdParams(MVCode mvCode, float offset, float gain, float lower, float upper)
        : base(0x5F)
    {
        // The 17 bytes hold the MVCode at 0, which ConvertData later maps to the EE31 index,
        // followed by floats at 1, 5, 9 and 13.
        CmdData = new byte[17];
        CmdData[0] = (byte)mvCode;
        DataTypeConverter.ByteConverter.CopyToArray(offset, CmdData, 1);
        DataTypeConverter.ByteConverter.CopyToArray(gain, CmdData, 5);
        DataTypeConverter.ByteConverter.CopyToArray(lower, CmdData, 9);
        DataTypeConverter.ByteConverter.CopyToArray(upper, CmdData, 13);
    }

    internal override void ConvertData(IEECmdConverters protConverters)
    {
        CmdData[0] = protConverters == null ? CmdData[0] : protConverters.MVCodeToEE31MVIndex((MVCode)CmdData[0]);
    }
}
