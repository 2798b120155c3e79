/*
 * Describes one probe model that can be chosen for simulation, holding its default bus address,
 * model text and measuring range. Clone runs the copy constructor, which copies the two scalar
 * values and clones the range when one is present. Equals and GetHashCode use the same three
 * members, comparing the range through its own Equals and GetHashCode.
 */
using System.Text.Json.Serialization;

namespace QuaviTra.NetStd.Devices;

internal class SelectableProbeSimulation : ISelectableProbeSimulation
{
    public SelectableProbeSimulation() { }

    /// <summary>
    /// Copy constructor.
    /// </summary>
    /// <param name="other"></param>
    public SelectableProbeSimulation(ISelectableProbeSimulation other)
    {
        DefaultBusAddress = other.DefaultBusAddress;
        ModelText = other.ModelText;
        // A null range stays null in the copy; otherwise the object returned by the range's Clone
        // must be an IProbeSimulationMVRange or the cast throws.
        SimulationMeasurementRange = (IProbeSimulationMVRange?)other.SimulationMeasurementRange?.Clone();
    }

    /// <summary>
    /// Initial bus address.
    /// </summary>
    public ushort DefaultBusAddress { get; set; }

    /// <summary>
    /// Model text i.e. HF521.
    /// </summary>
    public string ModelText { get; set; }

    /// <summary>
    /// Measuring range of instrument.
    /// </summary>
    public IProbeSimulationMVRange SimulationMeasurementRange { get; set; }

    public object Clone()
    {
        return new SelectableProbeSimulation(this);
    }

    public override bool Equals(object? obj)
    {
        return obj is SelectableProbeSimulation other && DefaultBusAddress == other.DefaultBusAddress && ModelText == other.ModelText && Equals(SimulationMeasurementRange, other.SimulationMeasurementRange);
    }

    public override int GetHashCode()
    {
        // HashCode.Combine calls the range's own GetHashCode, matching the Equals above, so two
        // equal instances hash alike.
        return HashCode.Combine(DefaultBusAddress, ModelText, SimulationMeasurementRange);
    }
}
