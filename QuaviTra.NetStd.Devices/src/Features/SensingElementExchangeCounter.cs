/*
 * Reads the sensing-element exchange counter as one mode-config byte at CmdD5Index (default 0x08),
 * so Counter ranges from 0 to 255. Writing happens only when ResetToCounter is set. Convert.ToByte
 * throws OverflowException for values outside 0..255. ResetToCounter is not cleared after a write,
 * so every later write sends the same value again until the caller resets it to null.
 */
using System;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices.Features;

using System.Threading.Tasks;

/// <inheritdoc cref="ISensingElementExchangeCounter"/>
internal class SensingElementExchangeCounter : ISensingElementExchangeCounter, IDeviceFeature
{
    /// <inheritdoc />
    public DeviceFeature Type => DeviceFeature.SensingElementExchangeCounter;

    /// <inheritdoc />
    public byte CmdD5Index { get; init; } = 0x08;

    /// <inheritdoc />
    public int Counter { get; private set; }

    /// <inheritdoc />
    public int? ResetToCounter { get; set; }

    /// <inheritdoc />
    public async Task ReadFromDeviceAsync(IEE31Protocol ee31, OptionalReadFeatureData optionalFeatureData)
    {
        var counterResult = await ee31.GetModeConfAsync(new(this.CmdD5Index)).ConfigureAwait(false);
        counterResult.ThrowOnFailure();
        this.Counter = counterResult.Value.Byte;
    }

    /// <inheritdoc />
    public async Task WriteToDeviceAsync(IEE31Protocol ee31, OptionalWriteFeatureData optionalFeatureData)
    {
        if (this.ResetToCounter is not null)
        {
            (await ee31.SetModeConfAsync(new(this.CmdD5Index, new() { Byte = Convert.ToByte(this.ResetToCounter) })).ConfigureAwait(false)).ThrowOnFailure();
        }
    }
}
