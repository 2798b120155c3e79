/*
 * Reads the factory lower and upper limits of one output. The request is the output number, a
 * measured-value byte and an optional variant, and the reply echoes the output number and measured
 * value before two floats.
 */
using QuaviTra.Measurement;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

public class GetFactoryLimitsCmdParams : EmulationGetCmdParamMatchBase<GetFactoryLimitsCmdResult>
{
    public GetFactoryLimitsCmdParams(byte outputNr, MVCode? mvCode, MVVariant? mvVariant = null)
        : base(0xCF, new byte[mvVariant == null ? 2 : 3])
    {
        CmdData[0] = outputNr;
        // 0xFF stands for no measured value, and the reply uses the same marker.
        CmdData[1] = mvCode == null ? (byte)0xff : (byte)mvCode;
        if (mvVariant != null)
            CmdData[2] = (byte)mvVariant;
    }

    protected override int LengthToMatchEmulationCmd => 2;

    protected override bool EmulationResponsePrependZero => true;

    internal override void ConvertData(IEECmdConverters protConverters)
    {
        // EE31 EE31=>MVCode for explanation why this is so
        CmdData[1] = protConverters == null ? CmdData[1] : protConverters.MVCodeToEE31MVIndex((MVCode)CmdData[1]);
    }
}

public class GetFactoryLimitsCmdResult : EECmdResultBase
{
    public byte OutputNr { get; private set; }
    public byte? Measurement { get; private set; }
    public float LowerLimit { get; private set; }
    public float UpperLimit { get; private set; }

    internal override int? CheckMinDataLength => 10;

    internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
    {
        OutputNr = Data[0];
        // 0xFF gives null, and any other byte is mapped back to an MVCode when converters exist,
        // otherwise it is kept as the raw device index.
        if (Data[1] == 0xff)
            Measurement = null;
        else if (cmdConv != null)
            Measurement = (byte)cmdConv.MVIndexToMVCode(Data[1]);
        else
            Measurement = Data[1];
        LowerLimit = DataTypeConverter.ByteConverter.ToFloat(Data, 2, reverseByteOrder);
        UpperLimit = DataTypeConverter.ByteConverter.ToFloat(Data, 6, reverseByteOrder);
    }
}
