/*
 * Reads the calibration cycle time in minutes as a two-byte unsigned value, and the request
 * carries no data.
 */
namespace QuaviTra.NetStd.Communication.Protocol.Commands;

public class GetCalibrationCycleTimeCmdParams : EmulationGetCmdParamMatchBase<GetCalibrationCycleTimeCmdResult>
{
    public GetCalibrationCycleTimeCmdParams()
        : base(0x8B)
    {
    }

    protected override int LengthToMatchEmulationCmd => 0;

    protected override int EmulationResponseCmdDataOffset => 0;
}

public class GetCalibrationCycleTimeCmdResult : EECmdResultBase
{
    public int CycleTimeMinutes { get; private set; }

    internal override int? CheckMinDataLength => 2;

    internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
    {
        // BitConverter decodes bytes 0 and 1 as an unsigned 16-bit value, giving 0 to 65535
        // minutes.
        CycleTimeMinutes = BitConverter.ToUInt16(Data, 0);
    }
}
