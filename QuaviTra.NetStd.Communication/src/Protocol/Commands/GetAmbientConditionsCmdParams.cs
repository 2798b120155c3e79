/*
 * Requests one float reading for a sensor. The request bytes are a leading zero, save mode, sensor
 * number and index, and the reply carries the float after one leading byte.
 */
namespace QuaviTra.NetStd.Communication.Protocol.Commands;

public class GetAmbientConditionsCmdParams : EmulationGetCmdParamMatchBase<GetAmbientConditionsCmdResult>
{
    public GetAmbientConditionsCmdParams(int saveMode, int sensorNr, int index)
        : base(0xED, new byte[] { 0, Convert.ToByte(saveMode), Convert.ToByte(sensorNr), Convert.ToByte(index) }) //save,sensorNr,index
    {
    }

    protected override int LengthToMatchEmulationCmd => 4;

    protected override int EmulationResponseCmdDataOffset => 4;

    protected override bool EmulationResponsePrependZero => true;
}

public class GetAmbientConditionsCmdResult : EECmdResultBase
{
    public float Value { get; private set; }

    internal override int? CheckMinDataLength => 5;

    internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
    {
        // The float starts at byte 1, so the 5-byte minimum is one leading byte plus four float
        // bytes.
        Value = DataTypeConverter.ByteConverter.ToFloat(Data, 1, reverseByteOrder);
    }
}
