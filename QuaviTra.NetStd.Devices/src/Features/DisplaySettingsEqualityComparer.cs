/*
 * Decides whether two display settings objects describe the same configuration, and produces a
 * hash that agrees with that decision. Equals treats two nulls as equal and a single null as
 * unequal. Otherwise it compares the scalar fields, the mode and orientation lists element by
 * element in order, the mode bits of the concrete DisplaySettings, and the I2C sub-settings
 * through their own Equals. GetHashCode feeds the same fields, in the same order, into a HashCode.
 */
namespace QuaviTra.NetStd.Devices.Features;

using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTra.NetStd.Devices.Configuration;

/// <summary>
/// An equality comparer for <see cref="IDisplaySettings"/>.
/// </summary>
public class DisplaySettingsEqualityComparer : EqualityComparer<IDisplaySettings>
{
    /// <summary>
    /// Gets a new instance.
    /// </summary>
    public static DisplaySettingsEqualityComparer Instance
        => new();

    /// <inheritdoc />
    public override bool Equals(IDisplaySettings? x, IDisplaySettings? y)
    {
        if ((x == null) && (y == null))
        {
            return true;
        }

        if ((x == null) || (y == null))
        {
            return false;
        }

        // The lists are compared with SequenceEqual, so the same modes in a different order count
        // as different. RangeBarSettings is compared with ==, which is reference equality unless
        // its type overloads the operator.
        return (x.Active == y.Active) &&
               (x.AlternationIntervalMs == y.AlternationIntervalMs) &&
               (x.RangeBarSettings == y.RangeBarSettings) &&
               x.AvailableModes.SequenceEqual(y.AvailableModes) &&
               x.AvailableOrientations.SequenceEqual(y.AvailableOrientations) &&
               (x.BrightnessPct == y.BrightnessPct) &&
               (x.ContrastPct == y.ContrastPct) &&
               ((x as DisplaySettings)!.ModeBits?.Bits == (y as DisplaySettings)!.ModeBits?.Bits) &&
               (x.Orientation == y.Orientation) &&
               ((x.DisplaySettingsI2c == null) ? (y.DisplaySettingsI2c == null) : x.DisplaySettingsI2c.Equals(y.DisplaySettingsI2c));
    }

    /// <inheritdoc />
    public override int GetHashCode(IDisplaySettings obj)
    {
        // ModeBits is read through the concrete DisplaySettings type, just as Equals reads it.
        var settings = (obj as DisplaySettings)!;

        HashCode hash = new();
        hash.Add(settings.Active);
        hash.Add(settings.AlternationIntervalMs);
        hash.Add(settings.RangeBarSettings);
        // The mode and orientation collections are hashed by content, as Equals compares their
        // sequences.
        foreach (var mode in settings.AvailableModes)
        {
            hash.Add(mode);
        }

        foreach (var orientation in settings.AvailableOrientations)
        {
            hash.Add(orientation);
        }

        hash.Add(settings.BrightnessPct);
        hash.Add(settings.ContrastPct);
        hash.Add(settings.ModeBits?.Bits);
        hash.Add(settings.Orientation);
        // A null I2C settings value adds a fixed contribution. A non-null one adds its own
        // GetHashCode, which combines the same three nullable flags that its Equals compares.
        hash.Add(settings.DisplaySettingsI2c);
        return hash.ToHashCode();
    }
}
