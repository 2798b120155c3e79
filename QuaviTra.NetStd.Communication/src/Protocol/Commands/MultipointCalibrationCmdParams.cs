/*
 * Decodes the replies of multipoint calibration reads. One reply holds a base value and a table
 * value of equal width after two header bytes, and the other holds the reserved base-value count
 * and the table size.
 */
using System;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

public class MultiPointCalibrationReadCmdResult : EECmdResultBase
{
    public int Datatype { get; private set; }

    public float BaseValue { get; private set; }

    public float TableValue { get; private set; }

    internal override int? CheckMinDataLength => 4;

    public byte[] BaseValueData { get; private set; } = Array.Empty<byte>();

    public byte[] TableValueData {  get; private set; } = Array.Empty<byte>();

    internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
    {
        Datatype = Data[1];
        // The bytes after the two header bytes are split into two halves, so a 10-byte reply gives
        // 4-byte halves, with the base value at 2..5 and the table value at 6..9.
        int
            dataByteSize = (Data.Length - 2) / 2;
        BaseValueData = new byte[dataByteSize];
        Array.Copy(Data, 2, BaseValueData, 0, dataByteSize);
        TableValueData = new byte[dataByteSize];
        Array.Copy(Data, 2 + dataByteSize, TableValueData, 0, dataByteSize);

        // Interpretation only for floats
        if (Data[1] == 1)  // datatype: 0=>long 1=>float
        {
            BaseValue = DataTypeConverter.ByteConverter.ToFloat(BaseValueData, 0, reverseByteOrder);
            TableValue = DataTypeConverter.ByteConverter.ToFloat(TableValueData, 0, reverseByteOrder);
        }
    }
}

public class MultiPointCalibrationReadSizeCmdResult : EECmdResultBase
{
    public int NrOfReservedBaseValues { get; private set; }

    public int TableSize { get; private set; }

    internal override int? CheckMinDataLength => 3;

    internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
    {
        NrOfReservedBaseValues = Data[1];
        TableSize = Data[2];
    }
}
