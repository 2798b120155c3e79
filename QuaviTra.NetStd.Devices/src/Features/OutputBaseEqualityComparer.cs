/*
 * Decides whether two output configurations hold the same settings, and builds a matching hash.
 * Equals compares fourteen configuration members one by one. GetHashCode feeds the same fourteen
 * members into a HashCode. Data point members are compared and hashed through the data point
 * comparers, not by reference.
 */
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices.Features;

internal class OutputBaseEqualityComparer<TErrorIndicator, TMode> : EqualityComparer<IOutputConfigurationBase<TErrorIndicator, TMode>>
{
    /// <summary>
    /// Each read builds a new comparer; it holds no state, so any instance behaves the same.
    /// </summary>
    public static OutputBaseEqualityComparer<TErrorIndicator, TMode> Instance => new();

    public override bool Equals(IOutputConfigurationBase<TErrorIndicator, TMode>? x, IOutputConfigurationBase<TErrorIndicator, TMode>? y)
    {
        // Two nulls count as equal; one null against a value is unequal.
        if (x == null && y == null) {
            return true;
        }

        if (x == null || y == null) {
            return false;
        }

        // A null AvailableDataPoints on either side is treated as empty, so neither side throws.
        return
            x.ErrorIndication == y.ErrorIndication &&
            EqualityComparer<TMode>.Default.Equals(x.Mode, y.Mode) &&
            (x.AvailableDataPoints ?? []).SequenceEqual(y.AvailableDataPoints ?? [], DataPointEqualityComparer.Instance) &&
            x.CheckMeasurementRangeMode == y.CheckMeasurementRangeMode &&
            x.PortId == y.PortId &&
            x.Description == y.Description &&
            x.IsReadOnly == y.IsReadOnly &&
            x.MeasurementRangeMin == y.MeasurementRangeMin &&
            x.MeasurementRangeMax == y.MeasurementRangeMax &&
            DataPointEqualityComparer.Instance.Equals(x.SelectedDataPoint, y.SelectedDataPoint) &&
            x.SupportsChangeMode == y.SupportsChangeMode &&
            EqualityComparer<TErrorIndicator>.Default.Equals(x.ErrorIndicationValue, y.ErrorIndicationValue) &&
            x.SupportsErrorIndication == y.SupportsErrorIndication &&
            x.ShareMode == y.ShareMode;
    }

    /// <summary>
    /// Hashes the same members Equals compares, so configurations that differ in a compared member
    /// will usually hash differently.
    /// </summary>
    public override int GetHashCode(IOutputConfigurationBase<TErrorIndicator, TMode> obj)
    {
        var hash = new HashCode();

        hash.Add(obj.ErrorIndication);
        hash.Add(obj.Mode);
        // The list is hashed with the list comparer, and the selected point with the single data
        // point comparer.
        hash.Add(obj.AvailableDataPoints, DataPointListEqualityComparer.Instance);
        hash.Add(obj.CheckMeasurementRangeMode);
        hash.Add(obj.PortId);
        hash.Add(obj.Description);
        hash.Add(obj.IsReadOnly);
        hash.Add(obj.MeasurementRangeMin);
        hash.Add(obj.MeasurementRangeMax);
        hash.Add(obj.SelectedDataPoint, DataPointEqualityComparer.Instance);
        hash.Add(obj.SupportsChangeMode);
        hash.Add(obj.ErrorIndicationValue);
        hash.Add(obj.SupportsErrorIndication);
        hash.Add(obj.ShareMode);

        return hash.ToHashCode();
    }
}
