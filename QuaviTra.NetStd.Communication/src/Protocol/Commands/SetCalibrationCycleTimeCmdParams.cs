/*
 * Writes the calibration cycle time in minutes as two bytes, and Convert.ToUInt16 throws
 * OverflowException below 0 or above 65535.
 */
namespace QuaviTra.NetStd.Communication.Protocol.Commands;

public class SetCalibrationCycleTimeCmdParams : EmulationSetCmdParamMatchBase<EECmdResultBase>
{
    public SetCalibrationCycleTimeCmdParams(int cycleTimeMinutes)
        : base(0x8A, BitConverter.GetBytes(Convert.ToUInt16(cycleTimeMinutes)))
    {
    }

    protected override int LengthToMatchEmulationCmd => 0;
}
