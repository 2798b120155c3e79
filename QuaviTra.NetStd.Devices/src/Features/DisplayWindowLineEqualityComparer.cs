/*
 * Compares two display window lines by content. Two nulls match and a single null does not.
 * Otherwise the offered data points must match in order, the flags and precision must be equal,
 * and the selected data points must match, with all data points judged by
 * DataPointEqualityComparer. GetHashCode combines the same five members.
 */
namespace QuaviTra.NetStd.Devices.Features;

using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTra.NetStd.Devices.Configuration;

/// <summary>
/// An equality comparer for <see cref="IDisplayWindowLine"/>.
/// </summary>
public class DisplayWindowLineEqualityComparer : EqualityComparer<IDisplayWindowLine>
{
    /// <summary>
    /// Gets a new instance.
    /// </summary>
    public static DisplayWindowLineEqualityComparer Instance
        => new();

    /// <inheritdoc />
    public override bool Equals(IDisplayWindowLine? x, IDisplayWindowLine? y)
    {
        if ((x == null) && (y == null))
        {
            return true;
        }

        if ((x == null) || (y == null))
        {
            return false;
        }

        // A null AvailableDataPoints on the first line is treated as an empty sequence.
        return (x.AvailableDataPoints ?? Enumerable.Empty<IDataPointConfiguration>()).SequenceEqual(y.AvailableDataPoints, DataPointEqualityComparer.Instance) &&
               (x.Enabled == y.Enabled) &&
               (x.IsReadOnly == y.IsReadOnly) &&
               (x.Precision == y.Precision) &&
               DataPointEqualityComparer.Instance.Equals(x.SelectedDataPoint, y.SelectedDataPoint);
    }

    /// <inheritdoc />
    public override int GetHashCode(IDisplayWindowLine obj)
    {
        return HashCode.Combine(obj.AvailableDataPoints, obj.Enabled, obj.IsReadOnly, obj.Precision, obj.SelectedDataPoint);
    }
}
