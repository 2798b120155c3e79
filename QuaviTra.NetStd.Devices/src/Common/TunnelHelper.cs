/*
 * Helpers for tunneled EE31 traffic: one toggles the device's silence-Modbus mode, and the other
 * sends a discovery command through a submodule to switch a bus device's protocol.
 */
using QuaviTra.NetStd.Communication.Logging;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Configuration;
using Microsoft.Extensions.Logging;

namespace QuaviTra.NetStd.Devices.Common
{
  internal static class TunnelHelper
  {
    private static readonly ILogger Logger = LogManager.GetLogger(nameof(TunnelHelper));

    /// <summary>
    /// Writes Byte1 to enable silence or Byte0 to disable it, at the index the configuration maps
    /// to SilenceModbus. A failure is only logged, so the caller continues.
    /// </summary>
    public static async Task SilenceModbusCommunicationAsync(
      IEE31Protocol ee31,
      IDeviceConfiguration config,
      bool silence)
    {
      var modeResult = await ee31.SetModeConfAsync(new SetModeConfCmdParams(
        config.ModeConfIndex[ConfigurableMode.SilenceModbus],
        silence ? Communication.Protocol.EE31Value.Byte1 : Communication.Protocol.EE31Value.Byte0
        ));
      if (modeResult.Code != EECmdResultCode.Success)
        Logger.LogError("Command failed with {code}", modeResult.Code);
    }

    /// <summary>
    /// The discovery result is returned unchecked, and the caller must inspect its Code.
    /// </summary>
    public static async Task<DiscoveryCmdResult> SwitchProtocolAsync(
      IEE31Protocol ee31,
      byte busAddress,
      BusProtocolType busProtocol,
      byte submoduleNr)
    {
      var cmdParamsSwitchProtocol = new DiscoveryCmdParams(
        DiscoveryCmdParams.BuildNewDiscoveryId(1),
        busAddress,
        0,
        500,
        busProtocol);
      return await ee31.TunneledEE31DataAsync<DiscoveryCmdResult>(
        submoduleNr,
        busAddress,
        cmdParamsSwitchProtocol);
    }
  }
}
