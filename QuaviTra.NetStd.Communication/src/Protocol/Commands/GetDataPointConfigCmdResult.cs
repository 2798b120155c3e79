/*
 * Decodes the answer to a data point configuration request into typed properties. InterpretResult
 * reads each field from a fixed offset of Data after the status byte, and reads multi-byte fields
 * in the byte order the caller passes.
 */
namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
///     Result of GetDataPointConfigCmdParams (0xEB 181 257|258): status byte, then the 23 bytes
///     in the layout of SetDataPointConfigCmdParams.
/// </summary>
public class GetDataPointConfigCmdResult : EECmdResultBase
{
	public byte ProbeID { get; private set; }

	public DataPointSourceType SourceType { get; private set; }

	public ModbusFunc FuncCode { get; private set; }

	public ushort SourceRegAddr { get; private set; }

	public ushort RequestIntervalMs { get; private set; }

	public QuaviTra.Measurement.MVDataType DataType { get; private set; }

	public ushort ScaleFactor { get; private set; }

	public float WarningMin { get; private set; }

	public float WarningMax { get; private set; }

	public float LimitHysteresis { get; private set; }

	public QuaviTra.Measurement.MVCode Unit { get; private set; }

	/// <summary>
	/// 24 bytes is the status byte at 0 plus the 23 configuration bytes, so the last read, Unit at
	/// offset 23, stays inside Data.
	/// </summary>
	internal override int? CheckMinDataLength => 24;

	/// <summary>
	/// Offsets: 1 probe, 2 source type, 3 function code, 4–5 register address, 6–7 interval, 8 data
	/// type, 9–10 scale factor, then three 4-byte floats at 11, 15 and 19, and 23 unit.
	/// </summary>
	internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
	{
		ProbeID = Data[1];
		// The enum casts keep the raw byte, so a byte with no named member still becomes that
		// number.
		SourceType = (DataPointSourceType)Data[2];
		FuncCode = (ModbusFunc)Data[3];
		SourceRegAddr = DataTypeConverter.ByteConverter.ToUInt16(Data, 4, reverseByteOrder);
		RequestIntervalMs = DataTypeConverter.ByteConverter.ToUInt16(Data, 6, reverseByteOrder);
		DataType = (QuaviTra.Measurement.MVDataType)Data[8];
		ScaleFactor = DataTypeConverter.ByteConverter.ToUInt16(Data, 9, reverseByteOrder);
		WarningMin = DataTypeConverter.ByteConverter.ToFloat(Data, 11, reverseByteOrder);
		WarningMax = DataTypeConverter.ByteConverter.ToFloat(Data, 15, reverseByteOrder);
		LimitHysteresis = DataTypeConverter.ByteConverter.ToFloat(Data, 19, reverseByteOrder);
		Unit = (QuaviTra.Measurement.MVCode)Data[23];
	}
}
