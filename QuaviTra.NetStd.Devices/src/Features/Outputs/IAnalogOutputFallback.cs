/*
 * Reads and writes fallback values of one analog output through an EE31 protocol passed to each
 * call, with IsSupportedAsync checking support and writes returning the command result.
 */
using System.Threading.Tasks;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;

namespace QuaviTra.NetStd.Devices.Features.Outputs
{
    internal interface IAnalogOutputFallback
    {
        string ModeChangeJumperWarningText { get; }

        Task<bool> IsSupportedAsync(IEE31Protocol ee31);

        Task<AnalogOutputFallbackValues> ReadAsync(IEE31Protocol ee31, byte outputNr);

        Task<EECmdResultBase> WriteAsync(IEE31Protocol ee31, byte outputNr, AnalogOutputFallbackValues fallbackValues);
    }
}
