namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Interface IEECommandResult
/// </summary>
public interface IEECommandResult {
	/// <summary>
	/// Gets the code.
	/// </summary>
	/// <value>The code.</value>
	EECmdResultCode Code { get; }

	/// <summary>
	/// Gets the data.
	/// </summary>
	/// <value>The data.</value>
	byte[] Data { get; }
}
