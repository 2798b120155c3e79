/*
 * Writes the calibration date of one measured value as MVCode, day, month and year minus 2000,
 * with the MVCode mapped to the EE31 index when converters are given. The one-argument form writes
 * 1, 1, 1, which the date read reports as null.
 */
using QuaviTra.Measurement;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

public class SetCalibrationDateCmdParams : EmulationSetCmdParamMatchBase<EECmdResultBase>
{
    public SetCalibrationDateCmdParams(MVCode mvCode, DateTime date)
        : base(0xE0, new[] {
            (byte) mvCode,
            (byte) date.Day,
            (byte) date.Month,
            (byte) (date.Year - 2000) })
    {
    }

    // Flash initialization for this date
    public SetCalibrationDateCmdParams(
        MVCode mvCode) :
        base(0xE0, [
            (byte)mvCode,
            1, 1, 1])
    { }

    internal override void ConvertData(IEECmdConverters protConverters)
    {
        CmdData[0] = protConverters == null ? CmdData[0] : protConverters.MVCodeToEE31MVIndex((MVCode)CmdData[0]);
    }
}
