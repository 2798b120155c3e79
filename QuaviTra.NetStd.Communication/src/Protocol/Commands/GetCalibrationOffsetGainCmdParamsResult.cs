/*
 * Reads the offset, gain and lower and upper calibration points of one measured value. The request
 * byte is the MVCode, replaced by the EE31 index when converters are given.
 */
using QuaviTra.Measurement;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

public class GetCalibrationOffsetGainCmdParams : EmulationGetCmdParamMatchBase<GetCalibrationOffsetGainCmdResult>
{
    public GetCalibrationOffsetGainCmdParams(MVCode mvCode)
        : base(0xCD, new[] { (byte)mvCode })
    {
    }

    internal override void ConvertData(IEECmdConverters protConverters)
    {
        CmdData[0] = protConverters == null ? CmdData[0] : protConverters.MVCodeToEE31MVIndex((MVCode)CmdData[0]);
    }
}

public class GetCalibrationOffsetGainCmdResult : EECmdResultBase
{
    public float Offset { get; private set; }
    public float Gain { get; private set; }
    public float LowerPt { get; private set; }
    public float UpperPt { get; private set; }

    internal override int? CheckMinDataLength => 16;

    internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
    {
        // The reply is four consecutive 4-byte floats at offsets 0, 4, 8 and 12, which is why at
        // least 16 bytes are needed, and each float is decoded with the requested byte order.
        Offset = DataTypeConverter.ByteConverter.ToFloat(Data, 0, reverseByteOrder);
        Gain = DataTypeConverter.ByteConverter.ToFloat(Data, 4, reverseByteOrder);
        LowerPt = DataTypeConverter.ByteConverter.ToFloat(Data, 8, reverseByteOrder);
        UpperPt = DataTypeConverter.ByteConverter.ToFloat(Data, 12, reverseByteOrder);
    }
}
