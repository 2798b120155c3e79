using System.Threading.Tasks;
using QuaviTra.NetStd.Communication.Protocol;

namespace QuaviTra.NetStd.Communication.TransmissionLayer;

/// <summary>
/// Interface ITransmissionLayerUART
/// Implements the <see cref="QuaviTra.NetStd.Communication.TransmissionLayer.ITransmissionLayer" />
/// </summary>
/// <seealso cref="QuaviTra.NetStd.Communication.TransmissionLayer.ITransmissionLayer" />
public interface ITransmissionLayerUART : ITransmissionLayer {
	ushort BusAddr { get; }
	bool IsUniAdapter { get; }
	/// <summary>
	/// UpdatePortSettings replaces these settings. TryRaiseBaudRateAsync returns both the old and
	/// new rates, so the old rate can later be passed to RestoreBaudRateAsync.
	/// </summary>
	ComPortSettings PortSettings { get; }

	/// <summary>
	/// Restores the baud rate asynchronous.
	/// </summary>
	/// <returns>Task.</returns>
	Task<bool> RestoreBaudRateAsync (IEE31Protocol protocol, int restoreBaud);

	/// <summary>
	/// Tries the raise baud rate asynchronous.
	/// </summary>
	/// <param name="forceBaud">The force baud.</param>
	/// <returns>Task.</returns>
	Task<(int oldBaud, int newBaud)> TryRaiseBaudRateAsync (IEE31Protocol protocol,
		int? forceBaud = null);

	/// <summary>
	/// Updates the port settings.
	/// </summary>
	/// <param name="portSettings">The port settings.</param>
	void UpdatePortSettings (ComPortSettings portSettings);
}
