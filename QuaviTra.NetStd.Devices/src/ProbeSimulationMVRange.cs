/*
 * Holds one measured-value class, a list of selectable lower/upper value pairs and an optional
 * chosen pair. Instances are built from a code and a collection of limits, or copied from another
 * instance. Equality and hashing compare the pairs in order, then the class and the selection.
 */
namespace QuaviTra.NetStd.Devices;

internal class ProbeSimulationMVRange : IProbeSimulationMVRange
{
    /// <summary>
    /// Creates a new instance.
    /// </summary>
    /// <param name="rangeMV">The rangeMV to sets.</param>
    /// <param name="ranges"></param>
    public ProbeSimulationMVRange(Measurement.MVCode rangeMV, IReadOnlyCollection<Common.Limit<double>> ranges)
    {
        // Only the class derived from the code is kept, not the code itself.
        RangeClass = Measurement.MVEnumerator.GetClass(rangeMV);
        var list = new List<IProbeSimulationMVRangeValue>();
        foreach (var range in ranges)
        {
            // Each limit becomes one pair of values carrying its Lower and Upper bounds with the
            // given code. An empty collection gives an empty list, and SelectedRange stays null.
            list.Add(new ProbeSimulationMVRangeValue(new Measurement.MeasValue(rangeMV, Measurement.MVOrigin.Measurement, range.Lower, false), new Measurement.MeasValue(rangeMV, Measurement.MVOrigin.Measurement, range.Upper, false)));
        }
        AvailableRange = list;
    }

    /// <summary>
    /// Copy constructor.
    /// </summary>
    /// <param name="other"></param>
    public ProbeSimulationMVRange(IProbeSimulationMVRange other)
    {
        AvailableRange = other.AvailableRange.DeepClone();
        RangeClass = other.RangeClass;
        // The selected range may be null and is copied only when present.
        SelectedRange = (IProbeSimulationMVRangeValue?)other.SelectedRange?.Clone();
    }

    public IReadOnlyCollection<IProbeSimulationMVRangeValue> AvailableRange { get; }
    public Measurement.MVClass RangeClass { get; }
    public IProbeSimulationMVRangeValue SelectedRange { get; set; }

    public object Clone()
    {
        return new ProbeSimulationMVRange(this);
    }

    public override bool Equals(object? obj)
    {
        return obj is ProbeSimulationMVRange other &&
            AvailableRange.SequenceEqual(other.AvailableRange) &&
            RangeClass == other.RangeClass &&
            Equals(SelectedRange, other.SelectedRange);
    }

    public override int GetHashCode()
    {
        int hashCode = -976878520;
        // The collection is hashed by its elements, matching the sequence comparison in Equals.
        foreach (var value in AvailableRange)
        {
            // The running hash is multiplied before each element is added, so the same pairs in
            // another order usually hash differently.
            hashCode = hashCode * -1521134295 + EqualityComparer<IProbeSimulationMVRangeValue>.Default.GetHashCode(value);
        }
        hashCode = hashCode * -1521134295 + RangeClass.GetHashCode();
        // The default comparer gives 0 for a null selection.
        hashCode = hashCode * -1521134295 + EqualityComparer<IProbeSimulationMVRangeValue>.Default.GetHashCode(SelectedRange);
        return hashCode;
    }
}
