/*
 * Stands in for a real Omniport connection: it has no transmission layer, finds no sensors, and
 * detaches without effect. It answers commands with the command type's emulation result.
 */
namespace QuaviTra.NetStd.Communication.Protocol.Omniport
{
  using QuaviTra.NetStd.Communication.Protocol.Omniport.Commands;
  using QuaviTra.NetStd.Communication.Scan.Omniport;
  using QuaviTra.NetStd.Communication.TransmissionLayer;
  using System;
  using System.Threading.Tasks;

  public class OmniportProtocolEmulation : IOmniportProtocol
  {
    #region "Properties"

    public ITransmissionLayer TransmissionLayer
    {
      get { return null; }
    }

    #endregion "Properties"

    #region "Functions"

    public void Detach()
    {
      // nothing to do
    }

    public Task<ProtocolScanResultOmniportAttachedSensor[]> ScanForAttachedSensorsAsync()
    {
      return Task.FromResult(Array.Empty<ProtocolScanResultOmniportAttachedSensor>());
    }

    /// <summary>
    /// An exception thrown while producing the emulation result is returned as an error result
    /// rather than as a faulted task.
    /// </summary>
    public Task<TResult> SendCommandAsync<TResult>(OmniportCommand<TResult> command)
      where TResult : OmniportCommandResult, new()
    {
      try
      {
        return Task.FromResult(OmniportCommand<TResult>.GetEmulationResult());
      }
      catch (Exception ex)
      {
        return Task.FromResult(OmniportCommand<TResult>.GetResult(ex));
      }
    }

    #endregion "Functions"
  }
}
