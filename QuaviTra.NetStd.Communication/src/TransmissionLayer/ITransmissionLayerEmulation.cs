using QuaviTra.NetStd.Communication.TransmissionLayer.UDP;

namespace QuaviTra.NetStd.Communication.TransmissionLayer;

/// <summary>
/// Interface ITransmissionLayerEmulation
/// Implements the <see cref="QuaviTra.NetStd.Communication.TransmissionLayer.ITransmissionLayerUART" />
/// </summary>
/// <seealso cref="QuaviTra.NetStd.Communication.TransmissionLayer.ITransmissionLayerUART" />
public interface ITransmissionLayerEmulation : ITransmissionLayerUART {
	/// <summary>
	/// This is write-only: the firmware revision can be set on the emulation but not read back
	/// through this interface.
	/// </summary>
	uint FWRev { set; }
}
