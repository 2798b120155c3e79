/*
 * Keeps a device's display settings, reads them over the protocol and writes them back.
 * LoadCodesFromDeviceAsync first runs LoadFromDeviceAsync for the display details, then reads the
 * display mode, keeping its mode bit field and the assigned measurand bytes. SaveToDeviceAsync
 * with display lines needs those stored bytes, so a successful code load must come first.
 * Backlight and Mode read and write the stored bit field and do nothing until a mode read has set
 * it; Backlight is also switched off by EnableBacklightSwitch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.NetStd.Devices
{
    /// <summary>
    /// Helper class to remember if the backlight according to feature device
    /// </summary>
    internal class DisplaySettings : IDisplaySettings
    {
        /// <summary>
        /// Remeber if the backlight switch according to feature device
        /// </summary>
        public bool EnableBacklightSwitch { get; set; } = true;

        /// <summary>
        /// Temporary construtor to easy support the destrioyed device till all 
        /// functionality is integrated into EEDevice.
        /// </summary>
        public DisplaySettings()
        {
        }

        /// <summary>
        /// Measurand bytes as last read from the device, used to fill any display lines the caller
        /// does not supply when saving. Null until LoadCodesFromDeviceAsync succeeds.
        /// </summary>
        private byte[] _assignedMeasurands;

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="other"></param>
        private DisplaySettings(DisplaySettings other)
        {
            // With a null source the clone keeps all defaults, including EnableBacklightSwitch
            // true and no mode bits.
            if (other != null)
            {
                // Arrays are reference types, so the clone refers to the same measurand array.
                _assignedMeasurands = other._assignedMeasurands;
                Active = other.Active;
                AlternationIntervalMs = other.AlternationIntervalMs;
                AnalogBarSettings = other.AnalogBarSettings;
                AvailableOrientations = other.AvailableOrientations;
                AvailablePrecisions = other.AvailablePrecisions;
                BrightnessPct = other.BrightnessPct;
                ContrastPct = other.ContrastPct;
                Orientation = other.Orientation;
                EnableBacklightSwitch = other.EnableBacklightSwitch;
                // The bit field is mutable, so the clone gets its own copy.
                ModeBits = other.ModeBits == null ? null : new DisplayModeBitField { Bits = other.ModeBits.Bits };
            }
        }

        /// <inheritdoc />
        public bool? Active { get; set; }

        /// <inheritdoc />
        public ushort? AlternationIntervalMs { get; set; }

        /// <inheritdoc />
        public IAnalogBar AnalogBarSettings { get; set; }

        /// <inheritdoc />
        public IReadOnlyCollection<DisplayOrientation> AvailableOrientations { get; set; }

        /// <inheritdoc />
        public IReadOnlyCollection<int> AvailablePrecisions { get; set; }

        /// <inheritdoc />
        public bool? Backlight
        {
            // Null when the switch is disabled or no mode has been read yet.
            get => EnableBacklightSwitch ? ModeBits?.Backlight : null;
            set
            {
                if (ModeBits != null && EnableBacklightSwitch)
                {
                    // A null value is written as backlight off.
                    ModeBits.Backlight = value ?? false;
                }
            }
        }

        /// <inheritdoc />
        public byte? BrightnessPct { get; set; }

        /// <inheritdoc />
        public byte? ContrastPct { get; set; }

        /// <inheritdoc />
        public DisplayMode? Mode
        {
            get => ModeBits?.Mode;
            set
            {
                if (ModeBits != null)
                {
                    // A null value writes the enum's default value, not "no mode".
                    ModeBits.Mode = value.GetValueOrDefault();
                }
            }
        }

        /// <inheritdoc />
        public DisplayOrientation? Orientation { get; set; }

        /// <summary>
        /// Gets/sets of the ModeBits
        /// </summary>
        private DisplayModeBitField ModeBits { get; set; }

        /// <inheritdoc />
        public object Clone()
        {
            return new DisplaySettings(this);
        }

        /// <inheritdoc />
        public async Task<bool> LoadFromDeviceAsync(IEE31Protocol ee31, bool enableBackLightSwitch)
        {
            // Set before the request, so it changes even when the read fails.
            EnableBacklightSwitch = enableBackLightSwitch;
            var result = await ee31.GetDisplayDetailsAsync();
            // On failure no property is touched and the previous values stay.
            if (result.Code == EECmdResultCode.Success)
            {
                AlternationIntervalMs = result.SwitchIntervalMs;
                BrightnessPct = result.BacklightBrightness;
                ContrastPct = result.Contrast;
                Orientation = result.DisplayOrientation;
                // Through the Mode setter: resets the mode of bits already held; before any mode
                // read this has no effect.
                Mode = null;
                return true;
            }

            return false;
        }

        /// <inheritdoc />
        public async Task<IEnumerable<MVCode>> LoadCodesFromDeviceAsync(IEE31Protocol ee31, bool enableBackLightSwitch)
        {
            if (await LoadFromDeviceAsync(ee31, enableBackLightSwitch))
            {
                // Only reached once the details have loaded; a failure in either step returns
                // null.
                var result = await ee31.GetDisplayModeAsync();
                if (result.Code == EECmdResultCode.Success)
                {
                    // The array copy keeps the original configuration for SaveToDeviceAsync; the
                    // returned sequence casts each byte to MVCode.
                    _assignedMeasurands = result.AssignedMeasurands.ToArray();
                    ModeBits = result.ModeBits;
                    // store original configuration to be used for a save operation
                    return result.AssignedMeasurands.Select(x => (MVCode)x);
                }
            }

            return null;
        }

        /// <inheritdoc />
        public async Task<bool> SaveToDeviceAsync(IEE31Protocol ee31)
        {
            var result =
                await ee31.SetDisplayDetailsAsync(new SetDisplayDetailsCmdParams(AlternationIntervalMs, BrightnessPct, ContrastPct, Orientation));
            // Sends the display details only; mode and measurands are left unchanged.
            return result.Code == EECmdResultCode.Success;
        }

        /// <inheritdoc />
        public async Task<bool> SaveToDeviceAsync(IEE31Protocol ee31, byte[] displayLines)
        {
            // set display details
            var result = await SaveToDeviceAsync(ee31);
            // When the details fail, the mode command is not sent at all.
            if (result)
            {
                // extend the processed display lines in case not all lines had been visible
                if (displayLines.Length < _assignedMeasurands.Length)
                {
                    // Example: two lines given and four stored: the array grows to four and stored
                    // entries 2 and 3 fill the new slots. Array.Resize makes a new array, so the
                    // caller's array is unchanged; a longer array is sent as given.
                    int originalLength = displayLines.Length;
                    Array.Resize(ref displayLines, _assignedMeasurands.Length);
                    Array.Copy(_assignedMeasurands, originalLength, displayLines, originalLength,
                        _assignedMeasurands.Length - originalLength);
                }

                // set new mode ad measurands
                var paramMode = new SetDisplayModeCmdParams(ModeBits, displayLines);
                // The mode bits sent are the stored ones, so Backlight and Mode changes made since
                // loading go out here.
                var resultMode = await ee31.SetDisplayModeAsync(paramMode);
                return resultMode.Code == EECmdResultCode.Success;
            }

            return false;
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            // Mode bits compare by their Bits value, and two null bit fields count as equal.
            // Analog bar settings, available orientations and precisions, and the stored
            // measurands take no part.
            if (obj is DisplaySettings other &&
                Active == other.Active &&
                AlternationIntervalMs == other.AlternationIntervalMs &&
                BrightnessPct == other.BrightnessPct &&
                ContrastPct == other.ContrastPct &&
                ModeBits?.Bits == other.ModeBits?.Bits && 
                Orientation == other.Orientation && 
                EnableBacklightSwitch == other.EnableBacklightSwitch)
            {
                return true;
            }

            return false;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Combines the fields by repeated multiply and add, in a fixed order starting from a
            // constant seed.
            var hashCode = 89183627;
            hashCode = hashCode * -1521134295 + Active.GetHashCode();
            hashCode = hashCode * -1521134295 + AlternationIntervalMs.GetHashCode();
            hashCode = hashCode * -1521134295 + BrightnessPct.GetHashCode();
            hashCode = hashCode * -1521134295 + ContrastPct.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<DisplayModeBitField>.Default.GetHashCode(ModeBits);
            hashCode = hashCode * -1521134295 + Orientation.GetHashCode();
            hashCode = hashCode * -1521134295 + EnableBacklightSwitch.GetHashCode();
            return hashCode;
        }
    }
}
