namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
///     Represents the result of the 'get wireless MAC address' command.
/// </summary>
public class GetWirelessMACCmdResult : EECmdResultBase
{
	/// <summary>
	///     MAC address (6 bytes)
	/// </summary>
	public byte[] MACAddress { get; private set; }

	/// <summary>
	///     Gets a minimum length of result data.
	/// </summary>
	internal override int? CheckMinDataLength => 7;

	/// <summary>
	///     Interprets the device answer: status byte, then the 6 bytes of the address.
	/// </summary>
	internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
	{
		MACAddress = Data.Skip(1).Take(6).ToArray();
	}
}
