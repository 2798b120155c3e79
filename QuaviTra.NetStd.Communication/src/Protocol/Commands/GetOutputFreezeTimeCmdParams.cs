/*
 * Reads the output freeze time in seconds as a two-byte unsigned value, and the request carries no
 * data.
 */
namespace QuaviTra.NetStd.Communication.Protocol.Commands;

public class GetOutputFreezeTimeCmdParams : EmulationGetCmdParamMatchBase<GetOutputFreezeTimeCmdResult>
{
    public GetOutputFreezeTimeCmdParams()
        : base(0x8F)
    {
    }

    protected override int LengthToMatchEmulationCmd => 0;

    protected override int EmulationResponseCmdDataOffset => 0;
}

public class GetOutputFreezeTimeCmdResult : EECmdResultBase
{
    public int FreezeTimeSeconds { get; private set; }

    internal override int? CheckMinDataLength => 2;

    internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
    {
        // BitConverter decodes bytes 0 and 1, giving 0 to 65535 seconds.
        FreezeTimeSeconds = BitConverter.ToUInt16(Data, 0);
    }
}
