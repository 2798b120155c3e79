namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// 0xEB 181 2
/// </summary>
public class SetProbeConfigCmdParams : EECmd0xEBParamBase
{
    public SetProbeConfigCmdParams(
        byte probeIdx,
        byte probeBusAddr,
        byte nrOfRetries,
        UInt16 timeoutMs)
        : base(11, // packet length
            181, // wire command code
            0x02, // wire sub command code
            probeIdx)
    {
        // Bus address at 0, retries at 1, 2-byte timeout at offsets 2–3.
        var next = new byte[4];
        next[0] = probeBusAddr;
        next[1] = nrOfRetries;
        DataTypeConverter.ByteConverter.CopyToArray(timeoutMs, next, 2);
        AddPayload(next);
    }

    /// <summary>
    /// Only invalidates the caller specified probe.
    /// </summary>
    public static SetProbeConfigCmdParams InvalidateProbe(byte probeIdx)
    {
        // Invalidation is written as bus address 0xFF with zero retries and zero timeout.
        return new SetProbeConfigCmdParams(probeIdx, 0xFF, 0, 0);
    }
}
