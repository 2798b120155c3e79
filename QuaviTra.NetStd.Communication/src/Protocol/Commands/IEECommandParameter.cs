using System;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Interface IEECommandParameter
/// </summary>
public interface IEECommandParameter {

	#region Properties

	/// <summary>
	/// Gets the cmd.
	/// </summary>
	/// <value>The cmd.</value>
	byte Cmd { get; }

	/// <summary>
	/// Gets or sets the command address.
	/// </summary>
	/// <value>The command address.</value>
	ushort? CmdBusAddr { get; set; }

	/// <summary>
	/// Return data that is needed to transmit with command (no command address)
	/// </summary>
	/// <value>The data.</value>
	byte[] CmdData { get; }

	/// <summary>
	/// Gets or sets the command tries.
	/// </summary>
	/// <value>The command tries.</value>
	int? CmdTries { get; set; }

	/// <summary>
	/// Gets or sets the CMD timeout ms.
	/// </summary>
	/// <value>The CMD timeout ms.</value>
	int? CmdTimeoutMs { get; set; }

	#endregion

	#region Methods
	/// <summary>
	/// Gets the command frame.
	/// </summary>
	/// <param name="rawDataToTx">The raw data to tx.</param>
	/// <returns>Byte[].</returns>
	byte[] GetCmdFrame(byte[]? rawDataToTx = null);

	#endregion
}
