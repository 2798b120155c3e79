namespace QuaviTra.NetStd.Devices.Features;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuaviTra.NetStd.Communication.Protocol.I2C;
using QuaviTra.NetStd.Communication.Protocol.I2C.Commands;
using QuaviTra.NetStd.Devices.Configuration;
using QuaviTra.NetStd.Devices.I2C;
using QuaviTra.Measurement;

/// <summary>
/// I2C settings for the display.
/// </summary>
public class DisplaySettingsI2c
{
    /// <summary>
    /// Gets or sets a value indicating whether the range visualization is enabled.
    /// </summary>
    public bool? RangeVisualization { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the display is restricted to the limits of the measurands.
    /// </summary>
    public bool? RestrictDisplayToLimits { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the sensor limits are used.
    /// </summary>
    public bool? UseSensorLimits { get; set; }

    /// <inheritdoc />
    public override bool Equals(object? obj)
    {
        if (obj == null)
        {
            return false;
        }

        if (obj is DisplaySettingsI2c that)
        {
            return (RangeVisualization == that.RangeVisualization) &&
                   (RestrictDisplayToLimits == that.RestrictDisplayToLimits) &&
                   (UseSensorLimits == that.UseSensorLimits);
        }

        return false;
    }

    /// <inheritdoc />
    public override int GetHashCode()
    {
        HashCode hash = new();
        hash.Add(RangeVisualization);
        hash.Add(RestrictDisplayToLimits);
        hash.Add(UseSensorLimits);
        return hash.ToHashCode();
    }

    /// <summary>
    /// Calculates the lower and upper bound of the range based on
    /// <see cref="RangeVisualization"/> and the selected source of the limits.
    /// </summary>
    /// <param name="unit">The unit.</param>
    /// <param name="useFromSensor">Use the sensor limits.</param>
    /// <param name="lower">The lower bound.</param>
    /// <param name="upper">The upper bound.</param>
    public void UpdateRange(MVCode unit, bool useFromSensor, ref float lower, ref float upper)
    {
        if (RangeVisualization ?? false)
        {
            // The first range whose unit is in the same measurand class as the requested unit is
            // used, e.g. a Fahrenheit request matches a Celsius range.
            var range = (useFromSensor ? _sensorRange : _displayRange).FirstOrDefault(x => !MVEnumerator.IsDifferentClass(x.Unit, unit));

            // A default tuple means no matching range was found, so the caller's bounds stay
            // untouched.
            if (range is not { Unit: MVCode.None, Lower: 0, Upper: 0 })
            {
                if (range.Unit != unit)
                {
                    // Converted bounds are rounded to one decimal, e.g. 0 °C to 32.0 °F; bounds
                    // already in the requested unit are copied unrounded.
                    lower = (float)Math.Round(MVConverter.ConvertMeasurement(range.Unit, unit, range.Lower), 1);
                    upper = (float)Math.Round(MVConverter.ConvertMeasurement(range.Unit, unit, range.Upper), 1);
                }
                else
                {
                    lower = range.Lower;
                    upper = range.Upper;
                }
            }
        }
    }

    /// <summary>
    /// Fills both range tables; until this runs they are empty and UpdateRange leaves the bounds
    /// unchanged. Returns this instance.
    /// </summary>
    internal async Task<DisplaySettingsI2c> ReadFromDeviceAsync(I2cLCD lcd, II2CProtocol parentDevice, IEnumerable<IDataPointConfiguration> dataPoints)
    {
        RangeVisualization = await lcd.ReadRangeVisualization(parentDevice, dataPoints);
        RestrictDisplayToLimits = await lcd.GetRestrictDisplayToLimits();
        UseSensorLimits = await lcd.GetUseSensorLimits();

        MVCode unit1 = await lcd.GetUnit1();
        MVCode unit2 = await lcd.GetUnit2();
        // Display ranges are read per configured unit, so the table holds one entry per display
        // unit.
        var range1 = await lcd.GetRange(unit1);
        var range2 = await lcd.GetRange(unit2);

        _displayRange =
        [
            (unit1, range1.Lower, range1.Upper),
            (unit2, range2.Lower, range2.Upper),
        ];

        (float lowerT, float upperT) = await LimitT.ReadAsync(parentDevice);
        (float lowerRh, float upperRh) = await LimitRH.ReadAsync(parentDevice);

        // Sensor limits are always stored as temperature and humidity entries, whatever units the
        // display uses.
        _sensorRange =
        [
            (MVCode.Temperature, lowerT, upperT),
            (MVCode.Humidity, lowerRh, upperRh),
        ];
        return this;
    }

    /// <summary>
    /// Only settings that have a value are written; a null setting leaves the device value as it
    /// is.
    /// </summary>
    internal async Task WriteToDeviceAsync(I2cLCD lcd, IEnumerable<IDataPointConfiguration> displayLineDatapoints)
    {
        if (RangeVisualization.HasValue)
        {
            // When no sensor-limit choice is set, the display limits are used for the range
            // visualization.
            await lcd.WriteRangeVisualization(RangeVisualization.Value, UseSensorLimits ?? false, displayLineDatapoints);
        }

        if (RestrictDisplayToLimits.HasValue)
        {
            await lcd.SetRestrictDisplayToLimits(RestrictDisplayToLimits.Value);
        }

        if (UseSensorLimits.HasValue)
        {
            await lcd.SetUseSensorLimits(UseSensorLimits.Value);
        }
    }

    private (MVCode Unit, float Lower, float Upper)[] _displayRange = [];
    private (MVCode Unit, float Lower, float Upper)[] _sensorRange = [];
}
