/*
 * Resets a device in ResetMode and, after a successful reset, waits the time the device reports
 * before returning.
 */
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;

namespace QuaviTra.NetStd.Devices;

public class RebootHandler
{
  public ResetCmdMode ResetMode { get; init; }

  internal async Task RebootAsync(IEE31Protocol ee31)
  {
    var reset = await ee31.ResetAsync(this.ResetMode);
    if (reset.Code == EECmdResultCode.Success && reset.WaitingTimeMs > 0)
    {
      await Task.Delay(reset.WaitingTimeMs);
    }
  }
}
