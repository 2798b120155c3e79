/*
 * Exchanges Omniport commands over a transmission layer. SendCommandAsync is typed by the
 * command's result, which must derive from OmniportCommandResult and have a parameterless
 * constructor. ScanForAttachedSensorsAsync returns an array of attached-sensor scan results.
 */
using System.Threading.Tasks;
using QuaviTra.NetStd.Communication.Protocol.Omniport.Commands;
using QuaviTra.NetStd.Communication.Scan.Omniport;
using QuaviTra.NetStd.Communication.TransmissionLayer;

namespace QuaviTra.NetStd.Communication.Protocol.Omniport;

/// <summary>
/// Interface IOmniportProtocol
/// </summary>
public interface IOmniportProtocol {
	ITransmissionLayer TransmissionLayer { get; }
	Task<ProtocolScanResultOmniportAttachedSensor[]> ScanForAttachedSensorsAsync ();
	Task<TResult> SendCommandAsync<TResult> (OmniportCommand<TResult> command) where TResult : OmniportCommandResult, new();
	void Detach ();
}
