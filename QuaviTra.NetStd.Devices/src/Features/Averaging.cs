using System.Linq;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices.Features;

using System;
using Common;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// When AvailableSettings is set, the device stores the reverse position of a setting rather than
/// its value, and the mapping is applied on read and write.
/// </summary>
class Averaging : IAveraging, IDeviceFeature
{
    public DeviceFeature Type => DeviceFeature.Averaging;
        
    /// <summary>
    /// EE31 Command: 0xD5 Index
    /// Length: 1 Byte
    /// R/W
    /// </summary>
    public byte EE31_0xD5_Idx { get; set; } = 1;

    public ILabeledValue<int>[] AvailableSettings { get; set; } = [];

    /// <summary>
    /// see AvailableSettings. Use the smalest value from AvailableSettings if AvailableSettings is set.
    /// </summary>
    public int Nr { get; set; }

    /// <summary>
    /// if AvailableSettings is set, this property is not used.
    /// </summary>
    public Limit<int> NrLimit { get; set; }

    public async Task ReadFromDeviceAsync(IEE31Protocol ee31, OptionalReadFeatureData optionalFeatureData)
    {
        GetModeConfCmdResult result = await ee31.GetModeConfAsync(new GetModeConfCmdParams(EE31_0xD5_Idx));
        result.ThrowOnFailure();
        
        Nr = result.Value.Byte;

        if (AvailableSettings.Length > 0)
        {
            // The reversal maps raw 0 to the setting at Length-1; with three settings, raw 0 gives
            // the value of the third setting and raw 2 that of the first. Raw values at or beyond
            // Length are kept unchanged.
            if (Nr < AvailableSettings.Length)
            {
                Nr = AvailableSettings[AvailableSettings.Length - Nr - 1].Value;
            }
            // Falls back to the first setting when the device reports a value that matches no
            // setting.
            if (!AvailableSettings.Any(x => x.Value == Nr))
            {
                Nr = AvailableSettings.First().Value;
            }

            NrLimit = new Limit<int>(AvailableSettings.First().Value, AvailableSettings.Last().Value);
        }
    }

    public async Task WriteToDeviceAsync(IEE31Protocol ee31, OptionalWriteFeatureData optionalFeatureData)
    {
        // With settings, Nr must equal one of their values; without them, it must lie within
        // NrLimit.
        if (AvailableSettings.Length > 0 && !AvailableSettings.Any(x => x.Value == Nr)
            || AvailableSettings.Length == 0 && !NrLimit.InRange(Nr))
        {
            throw new ArgumentOutOfRangeException(nameof(Nr));
        }
            
        int nr = Nr;
        if (AvailableSettings.Length > 0)
        {
            // Applies the same reversal to the position of the setting as the read, so a value
            // that round-trips is written back unchanged.
            nr = AvailableSettings.Length - Array.FindIndex(AvailableSettings, x => x.Value == Nr) - 1;
        }
        (await ee31.SetModeConfAsync(new SetModeConfCmdParams(EE31_0xD5_Idx, new EE31Value
        {
            Byte = Convert.ToByte(nr),
        }))).ThrowOnFailure();
    }
}
