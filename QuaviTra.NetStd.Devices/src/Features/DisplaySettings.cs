/*
 * Holds a device's display settings. LoadFromDeviceAsync stores the device configuration and fills
 * the interval, brightness, contrast and orientation from one display details request.
 * LoadCodesFromDeviceAsync then adds the mode bits and the assigned measurands. Backlight and Mode
 * are views onto ModeBits, so they read null and ignore writes until ModeBits is set. Backlight
 * also depends on the configuration stored by the last load. SaveToDeviceAsync sends the details,
 * and its overload writes the window lines only after that succeeds.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Configuration;
using QuaviTra.NetStd.Devices.Common;
using Newtonsoft.Json;
using System.Collections.ObjectModel;

namespace QuaviTra.NetStd.Devices.Features;

internal class DisplaySettings : IDisplaySettings
{
    /// <summary>
    /// Set only by LoadFromDeviceAsync. Until then Backlight reads null and ignores writes.
    /// </summary>
    private IDeviceConfiguration? _deviceConfiguration;
    public bool? Active { get; set; }

    public ushort? AlternationIntervalMs { get; set; }

    public IRangeBarSettings? RangeBarSettings { get; set; }

    /// <summary>
    /// False when RangeBarSettings is missing. Otherwise RangeBarSettings decides for the current
    /// Mode, which may be null.
    /// </summary>
    public bool RangeBarSettingsAvailableByMode => RangeBarSettings is not null && RangeBarSettings.RangeBarAvailable(Mode);

    public bool? Backlight
    {
        get => _deviceConfiguration?.DisplayEnableBackLightSwitch == true ? ModeBits?.Backlight : null;
        set
        {
            if (ModeBits is not null && _deviceConfiguration?.DisplayEnableBackLightSwitch == true)
            {
                // A null value is stored as false.
                ModeBits.Backlight = value.GetValueOrDefault();
            }
        }
    }
    public byte? BrightnessPct { get; set; }

    public byte? ContrastPct { get; set; }

    public DisplaySettingsI2c? DisplaySettingsI2c { get; set; }

    public DisplayMode? Mode
    {
        get => ModeBits?.Mode;
        set
        {
            if (ModeBits is not null)
            {
                // A null value is stored as the default DisplayMode.
                ModeBits.Mode = value.GetValueOrDefault();
            }
        }
    }

    [JsonIgnore]
    public bool HasAvailablePrecisions => AvailablePrecisionsPerMeasurand?.Count > 0;

    public DisplayOrientation? Orientation { get; set; }

    public DisplayModeBitField? ModeBits { get; set; }

    [JsonProperty(TypeNameHandling = TypeNameHandling.None)]
    public IReadOnlyCollection<DisplayMode> AvailableModes { get; set; } = [];

    [JsonProperty(TypeNameHandling = TypeNameHandling.None)]
    public IReadOnlyCollection<DisplayOrientation> AvailableOrientations { get; set; } = [];

    [JsonProperty(TypeNameHandling = TypeNameHandling.None)]
    public ReadOnlyDictionary<MVCode, int[]> AvailablePrecisionsPerMeasurand { get; set; } = ReadOnlyDictionary<MVCode, int[]>.Empty;

    public bool SupportsLineDisabling { get; set; } = true;


    /// <summary>
    /// Read from device, keep in mind, that display window lines has to be read as well. See <see cref="DisplayWindowLine.ReadLinesAsync(IEE31Protocol, IDeviceConfiguration)"/>
    /// </summary>
    public async Task<bool> LoadFromDeviceAsync(IEE31Protocol ee31, IDeviceConfiguration deviceConfiguration)
    {
        _deviceConfiguration = deviceConfiguration;

        var details = await ee31.GetDisplayDetailsAsync();
        if (details.Code == EECmdResultCode.Success)
        {
            AlternationIntervalMs = details.SwitchIntervalMs;
            // Brightness is kept only when the configuration enables it. Otherwise it is null and
            // is sent back as null on save.
            BrightnessPct = deviceConfiguration.DisplayEnableBackLightBrightness ? details.BacklightBrightness : null;
            ContrastPct = details.Contrast;
            Orientation = details.DisplayOrientation;

            return true;
        }
        else
        {
            // On failure the other properties keep their old values, but the device configuration
            // has already been replaced.
            return false;
        }
    }

    /// <summary>
    /// Read from device, used by device tester to configure displayed measurands
    /// </summary>
    public async Task<IEnumerable<MVCode>?> LoadCodesFromDeviceAsync(IEE31Protocol ee31, IDeviceConfiguration deviceConfiguration)
    {
        if (await LoadFromDeviceAsync(ee31, deviceConfiguration))
        {
            var mode = await ee31.GetDisplayModeAsync();

            if (mode.Code == EECmdResultCode.Success)
            {
                // ModeBits is replaced as a whole, which also changes what Mode and Backlight
                // report.
                ModeBits = mode.ModeBits;

                // The device's raw measurand values are cast directly to MVCode.
                return mode.AssignedMeasurands.Select(x => (MVCode)x);
            }

        }

        // Returned when either request fails. If only the mode request failed, ModeBits is left
        // unchanged.
        return null;

    }



    /// <summary>
    /// Save to device, keep in mind, that display window lines has to be saved as well, too. See <see cref="DisplayWindowLine.WriteLinesAsync(IEE31Protocol, IEnumerable{IDisplayWindowLine}, IDisplaySettings)"/>
    /// </summary>
    public async Task<bool> SaveToDeviceAsync(IEE31Protocol ee31)
    {
        var result = await ee31.SetDisplayDetailsAsync(new(
                AlternationIntervalMs,
                BrightnessPct,
                ContrastPct,
                Orientation));
        return result.Code == EECmdResultCode.Success;
    }

    public async Task SaveToDeviceAsync(IEE31Protocol ee31, IReadOnlyCollection<IDisplayWindowLine> displayWindowLines)
    {
        // If the details cannot be saved, the window lines are skipped and the caller gets no
        // failure signal.
        if (await SaveToDeviceAsync(ee31))
        {
            await DisplayWindowLine.WriteLinesAsync(ee31, displayWindowLines, this);
        }
    }

    public int[] GetAvailablePrecisions(MVCode measurand)
    {
        int[] precisions;
        // Looks up the exact measurand first, then the entry stored under key 0, then returns an
        // empty array. For example, an unlisted measurand gets the key 0 precisions when that key
        // exists.
        if (AvailablePrecisionsPerMeasurand.TryGetValue(measurand, out precisions))
        {
            return precisions;
        }
        // Fallback
        else if (AvailablePrecisionsPerMeasurand.TryGetValue(0, out precisions))
        {
            return precisions;
        }
        else
        {
            return Array.Empty<int>();
        }
    }
}
