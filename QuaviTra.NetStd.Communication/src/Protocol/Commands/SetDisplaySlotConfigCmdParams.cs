/*
 * Configures one display slot. The slot number goes in the selector argument, and the payload is
 * the enabled flag, data point index, variant and precision.
 */
using QuaviTra.Measurement;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// 0xEB 7 3 258
/// </summary>
public class SetDisplaySlotConfigCmdParams : EECmd0xEBParamBase
{
    public SetDisplaySlotConfigCmdParams(
    byte slotNr,
    bool enabled,
    byte dpIdx,
    MVVariant variant,
    byte precision)
        : base(7, 3, 0x0102, slotNr,
            false, // only need for blockread commands
            new byte[] { (byte)(enabled ? 1 : 0), dpIdx, (byte)variant, precision })
    {
    }

    /// <summary>
    /// Disables the slot and clears its data point, variant and precision.
    /// </summary>
    public static SetDisplaySlotConfigCmdParams InvalidateDisplaySlot(byte slotNr)
    {
        return new SetDisplaySlotConfigCmdParams(
            slotNr,
            false,
            0,
            QuaviTra.Measurement.MVVariant.Unspecific,
            0
            );
    }
}
