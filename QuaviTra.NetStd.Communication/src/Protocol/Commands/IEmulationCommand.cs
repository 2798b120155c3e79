using System.Diagnostics.CodeAnalysis;
using QuaviTra.Measurement;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Interface IEmulationCommand
/// </summary>
internal interface IEmulationCommand {
	/// <summary>
	/// Gets the cmd.
	/// </summary>
	/// <value>The cmd.</value>
	public byte Cmd { get; }
}

/// <summary>
/// This is separate from IEmulationCommand and tests the whole command payload, not only the Cmd
/// byte. A type can implement both.
/// </summary>
internal interface IEmulationCommandMatch {
	/// <summary>
	/// It receives the raw payload bytes and answers only yes or no, with no EE31NAKError to
	/// explain a mismatch.
	/// </summary>
	bool IsMatching (byte[] cmdPayload);
}

/// <summary>
/// Interface IEmulationGetCommand
/// Implements the <see cref="QuaviTra.NetStd.Communication.Protocol.Commands.IEmulationCommand" />
/// </summary>
internal interface IEmulationGetCommand : IEmulationCommand {
	/// <summary>
	/// Gets the emulation response payload.
	/// </summary>
	/// <param name="cmdPayload">The command payload.</param>
	/// <param name="setCommand">The set command.</param>
	/// <returns>EmulationResponse.</returns>
	EmulationResponse GetEmulationResponsePayload (byte[] cmdPayload, IEmulationSetCommand setCommand);
}

/// <summary>
/// Interface IEmulationSetCommand
/// Implements the <see cref="QuaviTra.NetStd.Communication.Protocol.Commands.IEmulationCommand" />
/// </summary>
internal interface IEmulationSetCommand : IEmulationCommand {
	/// <summary>
	/// Gets the command data.
	/// </summary>
	/// <value>The command data.</value>
	public byte[] CmdData { get; }

	/// <summary>
	/// Sets the emulation command payload.
	/// </summary>
	/// <param name="cmdPayload">The command payload.</param>
	/// <returns>EE31NAKError.</returns>
	EE31NAKError SetEmulationCmdPayload (byte[] cmdPayload);
}
