using System.Timers;
using Microsoft.Extensions.Logging;
using QuaviTra.NetStd.Communication.Protocol.Commands;

namespace QuaviTra.NetStd.Communication.Protocol;

public interface IEECommProtocol
{

	// Properties

	QuaviTra.NetStd.Communication.Protocol.Commands.IEECmdConverters CmdConverters { get; set; }
	/// <summary>
	/// Protocol-wide retry count for timed-out commands. IEECommandParameter has its own nullable
	/// CmdTries and CmdTimeoutMs; these settings cannot be null.
	/// </summary>
	int CmdTimeoutAutoRetries { get; set; }

	/// <summary>
	/// Specifies the time in milliseconds that the protocol will wait for a
	/// response to a command.
	/// </summary>
	int CmdTimeoutMSec { get; set; }

	ushort DestinationBusAddress { get; set; }

	/// <summary>
	/// Gets the transmission layer.
	/// </summary>
	/// <value>The transmission layer.</value>
	QuaviTra.NetStd.Communication.TransmissionLayer.ITransmissionLayer TransmissionLayer { get; }

	// Methods

	void Detach();
}
