/*
 * Reads one custom Modbus map entry: the caller's index goes into the request, and the reply holds
 * a 16-bit register number.
 */
using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

public class GetCustomModbusMapCmdParams : EECmd0xEBParamBase
{
	public GetCustomModbusMapCmdParams(byte index)
		: base(11, 181, 768, index, true)
	{
	}
}

public class GetCustomModbusMapCmdResult : EECmdResultBase
{
	public ushort Register { get; private set; }


	/// <summary>
	/// 3 = leading byte plus a 2-byte register.
	/// </summary>
	internal override int? CheckMinDataLength => 3;

	internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
	{
		Register = ByteConverter.ToUInt16(Data, 1, reverseByteOrder);
	}
}
