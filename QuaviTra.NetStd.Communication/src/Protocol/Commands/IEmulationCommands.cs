using System.Collections.Generic;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Abstraction interface for emulation commands.
/// </summary>
internal interface IEmulationCommands {
	/// <summary>
	/// Gets the emulated commands.
	/// </summary>
	/// <value>The emulated commands.</value>
	public IReadOnlyCollection<EmulationCommand> EmulatedCommands { get; }
}
