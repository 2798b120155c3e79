/*
 * Reads and writes the settings of an I2C device's attached LCD, and keeps its line units and
 * ranges in step when a measurand limit is written. Reading builds one shared display settings
 * object from the LCD and turns each line's unit into a window line that offers matching data
 * points. Writing pushes contrast, backlight, line units and the I2C-specific settings back to the
 * LCD. Every call goes through the LCD held in _lcd, and the read and write methods use it without
 * a null check, so set LCD before calling them.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.I2C;
using QuaviTra.NetStd.Communication.Protocol.I2C.Commands;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices.I2C;

internal abstract class I2CAsicDeviceWithDisplay : I2CAsicDeviceBase, II2CAsicDeviceWithDisplay
{
    protected I2cLCD _lcd;

    /// <summary>
    /// Number of lines the loops read. A value of 0 makes ReadDisplaySettingsAsync return null
    /// settings and no lines, and skips the unit checks in WriteMeasurandLimitAsync.
    /// </summary>
    public abstract int AvailableDisplayLines { get; }

    public I2CAsicDeviceWithDisplay(AsicID id, II2CProtocol i2c, string i2cUniqueID, DeviceIdentifier device)
        : base(id, i2c, i2cUniqueID, device) { }

    public I2cLCD LCD
    {
        get => this._lcd;
        set
        {
            this._lcd = value;

            // Assigning null replaces the LCD but does not remove a feature added earlier.
            if (value != null)
                this._availableFeatures.Add(DeviceFeature.DisplayLines);
        }
    }

    public async Task<(IDisplaySettings Settings, IReadOnlyCollection<IDisplayWindowLine> Lines)> ReadDisplaySettingsAsync(IEnumerable<IDataPointConfiguration> dataPoints)
    {
        DisplaySettings? settings = null;
        List<IDisplayWindowLine> lines = new();

        for (int i = 0; i < this.AvailableDisplayLines; i++)
        {
            // Only index 0 reads unit 1, and every later index reads unit 2, so a count above two
            // repeats the second unit.
            MVCode unit = i == 0 ? await this._lcd.GetUnit1() : await this._lcd.GetUnit2();

            this.AddLine(
                lines,
                settings ?? (settings = new()
                {
                    DisplaySettingsI2c = await new DisplaySettingsI2c().ReadFromDeviceAsync(this._lcd, this.I2c, dataPoints),
                    ContrastPct = await this._lcd.GetContrast(),
                    BrightnessPct = await this._lcd.GetBacklight(),
                    Mode = await this._lcd.GetDspMd(),
                }),
                dataPoints,
                unit,
                i);
        }

        return (settings, lines);
    }

    public async Task WriteDisplaySettingsAsync(IDisplaySettings settings, IReadOnlyCollection<IDisplayWindowLine> lines)
    {
        // A null contrast or brightness leaves that LCD value untouched.
        if (settings.ContrastPct.HasValue)
            await this._lcd.SetContrast(settings.ContrastPct.Value);

        if (settings.BrightnessPct.HasValue)
            await this._lcd.SetBacklight(settings.BrightnessPct.Value);

        if (lines.Count > 0)
            await this._lcd.SetUnit1(lines.ElementAt(0).SelectedDataPoint.Measurand);

        if (lines.Count > 1)
        {
            if (this._lcd.SupportsSecondLineDisabling && settings.Mode == DisplayMode.OneLine)
                await this._lcd.SetUnit2(MVCode.NONE);
            else
                await this._lcd.SetUnit2(lines.ElementAt(1).SelectedDataPoint.Measurand);
        }

        // Runs last and receives every line's selected data point in collection order, including
        // any past the second.
        await settings.DisplaySettingsI2c.WriteToDeviceAsync(this._lcd, lines.Select(x => x.SelectedDataPoint));
    }

    public override async Task WriteMeasurandLimitAsync(MVCode measurand, float lower, float upper)
    {
        if (this._lcd != null)
        {
            // A null result means the LCD has no sensor-limits switch, and only in that case are
            // the given limits written directly as the display range.
            bool? hasSensorLimitsSwitch = await this._lcd.GetUseSensorLimits();

            if (!hasSensorLimitsSwitch.HasValue)
            {
                if (Logger.IsEnabled(LogLevel.Debug))
                    Logger.LogDebug("Change display range for {Measurand}: {Lower} - {Upper}", measurand, lower, upper);

                await this._lcd.SetRange(measurand, new Limit<float>(lower, upper));
            }

            if (this.AvailableDisplayLines > 0)
            {
                MVCode lastUnitOnDisplay = await this._lcd.GetUnit1();

                if (lastUnitOnDisplay != measurand && !MVEnumerator.IsDifferentClass(lastUnitOnDisplay, measurand) && MVEnumerator.IsDifferentUnitSystem(lastUnitOnDisplay, measurand))
                {
                    await this._lcd.SetUnit1(measurand);

                    if (Logger.IsEnabled(LogLevel.Debug))
                        Logger.LogDebug("Changed display line 1 unit to: {Measurand}", measurand);

                    // With a switch, the given limits are not written. Instead the range stored
                    // for the old unit is converted to the new unit, rounded to one decimal (a
                    // converted bound of 37.77 becomes 37.8), and stored under the new measurand.
                    if (hasSensorLimitsSwitch.HasValue)
                    {
                        Limit<float> rangeToChange = await this._lcd.GetRange(lastUnitOnDisplay);
                        rangeToChange.Lower = (float)System.Math.Round(MVConverter.ConvertMeasurement(lastUnitOnDisplay, measurand, rangeToChange.Lower), 1);
                        rangeToChange.Upper = (float)System.Math.Round(MVConverter.ConvertMeasurement(lastUnitOnDisplay, measurand, rangeToChange.Upper), 1);
                        await this._lcd.SetRange(measurand, rangeToChange);

                        if (Logger.IsEnabled(LogLevel.Debug))
                            Logger.LogDebug("Changed display line 1 range to: {Lower} - {Upper}", rangeToChange.Lower, rangeToChange.Upper);
                    }
                }
            }

            if (this.AvailableDisplayLines > 1)
            {
                MVCode lastUnitOnDisplay = await this._lcd.GetUnit2();

                if (lastUnitOnDisplay != measurand && !MVEnumerator.IsDifferentClass(lastUnitOnDisplay, measurand) && MVEnumerator.IsDifferentUnitSystem(lastUnitOnDisplay, measurand))
                {
                    await this._lcd.SetUnit2(measurand);

                    if (Logger.IsEnabled(LogLevel.Debug))
                        Logger.LogDebug("Changed display line 2 unit to: {Measurand}", measurand);

                    if (hasSensorLimitsSwitch.HasValue)
                    {
                        Limit<float> rangeToChange = await this._lcd.GetRange(lastUnitOnDisplay);
                        rangeToChange.Lower = (float)System.Math.Round(MVConverter.ConvertMeasurement(lastUnitOnDisplay, measurand, rangeToChange.Lower), 1);
                        rangeToChange.Upper = (float)System.Math.Round(MVConverter.ConvertMeasurement(lastUnitOnDisplay, measurand, rangeToChange.Upper), 1);
                        await this._lcd.SetRange(measurand, rangeToChange);

                        if (Logger.IsEnabled(LogLevel.Debug))
                            Logger.LogDebug("Changed display line 2 range to: {Lower} - {Upper}", rangeToChange.Lower, rangeToChange.Upper);
                    }
                }
            }
        }

        // Runs whether or not an LCD is attached, after all display updates.
        await base.WriteMeasurandLimitAsync(measurand, lower, upper);
    }

    /// <summary>
    /// Selects the first data point whose measurand equals the chosen unit exactly, or null if none
    /// does.
    /// </summary>
    private void AddLine(List<IDisplayWindowLine> lines, DisplaySettings settings, IEnumerable<IDataPointConfiguration> dataPoints, MVCode unit, int lineNr)
    {
        MVCode unitForSelection = unit;

        bool useAllDataPoints = this._lcd.SupportsSecondLineDisabling;

        // A disabled line (NONE) gets the first code of the lineNr-th distinct class among the
        // data points. For example, classes A, A, B give [A, B], so lineNr 1 picks B's first code
        // and lineNr 2 keeps NONE.
        if (this._lcd.SupportsSecondLineDisabling && unit == MVCode.NONE)
        {
            List<MVCode> availableClasses = dataPoints.Select(x => x.Measurand.GetClass()).Distinct().Select(y => y.GetFirstCodeOfClass()).ToList();

            unitForSelection = lineNr < availableClasses.Count ? availableClasses[lineNr] : unit;
        }

        // Each line is appended, so the returned collection is in read order:
        // with two lines, the entry for line 1 comes first.
        lines.Add(new DisplayWindowLine
        {
            AvailableDataPoints = dataPoints.Where(x => useAllDataPoints || !x.Measurand.IsDifferentClass(unitForSelection)).ToList(),
            Enabled = true,
            IsReadOnly = false,
            Precision = 0,
            SelectedDataPoint = dataPoints.FirstOrDefault(x => x.Measurand == unitForSelection),
        });
    }
}
