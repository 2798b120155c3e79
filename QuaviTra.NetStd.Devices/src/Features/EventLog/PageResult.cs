using QuaviTra.NetStd.Communication.Protocol.Commands;

namespace QuaviTra.NetStd.Devices.Features.EventLog;

/// <param name="StartAddress">page start address</param>
/// <param name="Size">page fixed size in bytes</param>
/// <param name="ElementsType">elements type in this page</param>
/// <param name="Code">failure reason</param>
/// <param name="Cmd">CMD related failure reason</param>
/// <param name="State">page state</param>
public record PageResult(uint StartAddress, uint Size, ElementType ElementsType, PageFailureCode Code, EECmdResultCode? Cmd, PageState? State)
{
	/// <summary>
	/// The command failed, so no state is known. Cmd carries the device result code.
	/// </summary>
	public static PageResult EE31Failure(uint startAddress, uint size, ElementType elementsType, EECmdResultCode code)
		=> new(startAddress, size, elementsType, PageFailureCode.EE31Failure, Cmd: code, State: null);

	/// <summary>
	/// A header element failed its CRC. Both Cmd and State are null.
	/// </summary>
	public static PageResult CRC8Mismatch(uint startAddress, uint size, ElementType elementsType)
		=> new(startAddress, size, elementsType, PageFailureCode.CRC8Mismatch, Cmd: null, State: null);

	/// <summary>
	/// The header was readable but showed neither Active, Full nor Empty. The OR-ed state is kept.
	/// </summary>
	public static PageResult InvalidState(uint startAddress, uint size, ElementType elementsType, PageState state)
		=> new(startAddress, size, elementsType, PageFailureCode.InvalidState, Cmd: null, State: state);
}
