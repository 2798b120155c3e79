/*
 * Writes the output freeze time in seconds as two bytes, and values outside 0..65535 make
 * Convert.ToUInt16 throw.
 */
namespace QuaviTra.NetStd.Communication.Protocol.Commands;

public class SetOutputFreezeTimeCmdParams : EmulationSetCmdParamMatchBase<EECmdResultBase>
{
    public SetOutputFreezeTimeCmdParams(int freezeTimeSec)
        : base(0x8E, BitConverter.GetBytes(Convert.ToUInt16(freezeTimeSec)))
    {
    }

    protected override int LengthToMatchEmulationCmd => 0;
}
