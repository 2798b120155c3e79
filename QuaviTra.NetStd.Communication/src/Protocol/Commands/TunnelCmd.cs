/*
 * Runs a tunnel command and, while the result code is Busy, repeats it after a pause. The retry
 * count and the wait time both come from the parameters.
 */
using QuaviTra.NetStd.Communication.Logging;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    internal class TunnelCmd : EECmdBase<TunnelCmdParams, TunnelCmdResult>
    {
        private static readonly ILogger
            Logger = LogManager.GetLogger(nameof(TunnelCmd));

        protected override async Task<TunnelCmdResult> DoExecuteAsync(
            IEECommProtocol protocol, TunnelCmdParams parameter)
        {
            var result = await base.DoExecuteAsync(protocol, parameter);
            var retries = parameter.TunnelCmdBusyRetries;
            // The post-decrement allows exactly that many retries: with the default 5 retries and
            // 300 ms wait, there are at most six attempts and 1.5 s of delay, after which the last
            // Busy result is returned.
            while (result.Code == EECmdResultCode.Busy && retries-- > 0)
            {
                await Task.Delay(parameter.TunnelCmdBusyWaitMs);
                Logger.LogInformation("Retry after BUSY");
                result = await base.DoExecuteAsync(protocol, parameter);
            }
            return result;
        }
    }
}
