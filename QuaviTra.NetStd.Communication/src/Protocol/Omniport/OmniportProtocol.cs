/*
 * Sends Omniport commands over one tunnel transmission layer, serialising every exchange through
 * that layer's CommunicationLock. When the device asks for a PIN, it replays the one it
 * remembered. SendCommandAsync is the path ScanForAttachedSensorsAsync uses to query channels.
 * Detach takes the same lock to disconnect and then drops the layer, so later sends return an
 * error result. The PIN is cached only after a SetPinCode command succeeds.
 */
namespace QuaviTra.NetStd.Communication.Protocol.Omniport
{
  using QuaviTra.NetStd.Communication.Logging;
  using QuaviTra.NetStd.Communication.Protocol.Omniport.Commands;
  using QuaviTra.NetStd.Communication.Scan.Omniport;
  using QuaviTra.NetStd.Communication.TransmissionLayer;
  using Microsoft.Extensions.Logging;
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Threading.Tasks;

  internal class OmniportProtocol : IOmniportProtocol
  {
    #region "Variables"

    private static readonly ILogger Logger = LogManager.GetLogger("TransmissionLayerOmniportTunnel");
    /// <summary>
    /// Last PIN the device accepted, replayed once when a command answers NeedPin.
    /// </summary>
    private string _cachedPin;
    private TransmissionLayerOmniportTunnel _transmissionLayer;

    #endregion "Variables"

    #region "Constructor"

    public OmniportProtocol(TransmissionLayerOmniportTunnel transmissionLayer)
    {
      _transmissionLayer = transmissionLayer ?? throw new ArgumentNullException(nameof(transmissionLayer));
    }

    #endregion "Constructor"

    #region "Properties"

    public ITransmissionLayer TransmissionLayer
    {
      get { return _transmissionLayer; }
    }

    #endregion "Properties"

    #region "Functions"

    /// <summary>
    /// Disconnects while holding the lock, so no exchange is in progress, then clears the field; a
    /// second call does nothing.
    /// </summary>
    public void Detach()
    {
      if (_transmissionLayer != null)
      {
        try
        {
          _transmissionLayer.CommunicationLock.Wait();
          _transmissionLayer.Disconnect();
        }
        finally
        {
          _transmissionLayer.CommunicationLock.Release();
        }
        _transmissionLayer = null;
      }
    }

    public async Task<ProtocolScanResultOmniportAttachedSensor[]> ScanForAttachedSensorsAsync()
    {
      var resultList = new List<ProtocolScanResultOmniportAttachedSensor>();

      // Only channels 1 and 2 are probed, each as a separate locked exchange; a failing channel is
      // logged and skipped rather than ending the scan.
      foreach (var channel in new ushort[] { 1, 2 })
      {
        var result = await SendCommandAsync(new GetProbeInformation(channel));
        if (result.Code == OmniportCommandResultCode.UnknownCommand)
        {
          Logger.LogWarning("Command 'GetProbeInformation' not supported, unable to detect E+E sensor(s)!");
          continue;
        }
        if (result.Code != OmniportCommandResultCode.Success)
        {
          Logger.LogDebug("CH{ch} check failed: {error}, {message}", channel, result.Code, result.Error);
          continue;
        }
        if (!EmulationDeviceFactory.IsKnownDevice(result.Type))
        {
          Logger.LogDebug("CH{ch} check failed: not a valid E+E modbus sensor: {type}", channel, result.Type);
          continue;
        }
        // Each sensor found gets its own tunnel on a new UART layer that reuses this layer's
        // interface id and port settings.
        var attachedSensor = new ProtocolScanResultOmniportAttachedSensor(
          $"CH{channel}_{result.Type}",
          new TransmissionLayerOmniportTunnel(channel, TransmissionLayerFactory.GetTransmissionLayerUART(0, _transmissionLayer.InterfaceId, _transmissionLayer.PortSettings)),
          result.Type,
          result.SerialNumber);
        resultList.Add(attachedSensor);
      }

      return resultList.ToArray();
    }

    public async Task<TResult> SendCommandAsync<TResult>(OmniportCommand<TResult> command)
      where TResult : OmniportCommandResult, new()
    {
      // The layer is copied to a local so that the lock taken here is the one released in finally,
      // even if Detach clears the field meanwhile.
      var transmissionLayer = _transmissionLayer;
      if (transmissionLayer == null)
      {
        return OmniportCommand<TResult>.GetResult(new Exception("Transmission layer already detached (disconnected)!"));
      }
      await transmissionLayer.CommunicationLock.WaitAsync();
      try
      {
        // Checked again after the wait because Detach may have run while this call was queued; the
        // catch below turns the throw into an error result.
        if (_transmissionLayer == null)
        {
          throw new Exception("Transmission layer already detached (disconnected)!");
        }
        await _transmissionLayer.ActivateDefaultCommunicationAsync();
        var result = await _transmissionLayer.SendOmniportCommandAsync(command);

        if (command is SetPinCode cmdSetPin && result.Code == OmniportCommandResultCode.Success)
        {
          _cachedPin = cmdSetPin.Pin;
        }
        else if (result.Code == OmniportCommandResultCode.NeedPin)
        {
          // The retry happens once: the cached PIN is sent, and only if it is accepted is the
          // original command repeated and that result returned; otherwise the NeedPin result goes
          // back to the caller.
          if (!string.IsNullOrEmpty(_cachedPin))
          {
            var resultPin = await _transmissionLayer.SendOmniportCommandAsync(new SetPinCode(_cachedPin));
            if (resultPin.Code == OmniportCommandResultCode.Success)
            {
              return await _transmissionLayer.SendOmniportCommandAsync(command);
            }
          }
        }
        return result;
      }
      catch (Exception ex)
      {
        // Any exception, including ones from the device exchange, comes back as a result object
        // instead of propagating.
        return OmniportCommand<TResult>.GetResult(ex);
      }
      finally
      {
        transmissionLayer.CommunicationLock.Release();
      }
    }

    #endregion "Functions"
  }
}
