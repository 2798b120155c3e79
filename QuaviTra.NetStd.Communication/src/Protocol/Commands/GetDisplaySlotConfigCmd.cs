/*
 * Reads one display slot's configuration and unpacks four single-byte fields from the reply.
 */
using QuaviTra.DataTypeConverter;
using QuaviTra.Measurement;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

public class GetDisplaySlotConfigCmdParams : EECmd0xEBParamBase
{
	/// <summary>
	/// ConfigStorageType.Current selects 0x0101; any other storage value selects 0x0102.
	/// </summary>
	public GetDisplaySlotConfigCmdParams(byte slotNr, ConfigStorageType storage)
		: base(7, 3, (uint)(storage == ConfigStorageType.Current ? 0x0101 : 0x0102), slotNr, true)
	{
	}
}

public class GetDisplaySlotConfigCmdResult : EECmdResultBase
{
	public bool Enabled { get; internal set; }
	public byte DpIdx { get; private set; }
	public byte Precision { get; private set; }
	public MVVariant Variant { get; private set; }

	internal override int? CheckMinDataLength => 5;

	/// <summary>
	/// The reply order is enabled, data point index, variant, precision, which differs from the
	/// property order; any nonzero first byte means enabled.
	/// </summary>
	internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
	{
		Enabled = Data[1] != 0;
		DpIdx = Data[2];
		Variant = (MVVariant)Data[3];
		Precision = Data[4];
	}
}
