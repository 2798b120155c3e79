/*
 * Writes the factory lower and upper limits of one output, using the same byte layout that the
 * factory limit read returns.
 */
using QuaviTra.Measurement;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

public class SetFactoryLimitsCmdParams : EmulationSetCmdParamMatchBase<EECmdResultBase>
{
    public SetFactoryLimitsCmdParams(
        byte outputNr,
        MVCode? mvCode,
        float lowerLimit,
        float upperLimit,
        MVVariant? mvVariant = null)
        : base(0xCE, new byte[mvVariant == null ? 10 : 11])
    {
        // The 10 bytes hold the output number, the measured value or 0xFF for none, and floats at
        // 2 and 6, and an 11th byte holds the variant when one is given.
        CmdData[0] = outputNr;
        CmdData[1] = mvCode == null ? (byte)0xff : (byte)mvCode;
        DataTypeConverter.ByteConverter.CopyToArray(lowerLimit, CmdData, 2);
        DataTypeConverter.ByteConverter.CopyToArray(upperLimit, CmdData, 6);
        if (mvVariant != null)
            CmdData[10] = (byte)mvVariant;
    }

    protected override int LengthToMatchEmulationCmd => 2;

    /// <summary>
    /// Only byte 1 is mapped to the EE31 index, so the output number and the floats go out
    /// unchanged.
    /// </summary>
    internal override void ConvertData(IEECmdConverters protConverters)
    {
        // EE31 EE31=>MVCode for explanation why this is so
        CmdData[1] = protConverters == null ? CmdData[1] : protConverters.MVCodeToEE31MVIndex((MVCode)CmdData[1]);
    }
}
