/*
 * Holds probe simulation settings: the collection of selectable simulations, the customer
 * interface settings and the currently selected simulation. Clone builds a new instance through
 * the copy constructor, which copies the collection with DeepClone and the two settings objects
 * with their own Clone. Equals and GetHashCode both treat the collection as an ordered sequence
 * and the two settings objects by their own equality.
 */
using System.Text.Json.Serialization;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.NetStd.Devices;

internal class ProbeSimulation : IProbeSimulation
{
    public ProbeSimulation() { }

    /// <summary>
    /// Copy constructor.
    /// </summary>
    /// <param name="other"></param>
    public ProbeSimulation(IProbeSimulation other)
    {
        // The copy constructor dereferences other and all three of its members, so none of them
        // may be null when cloning.
        AvailableSimulations = other.AvailableSimulations.DeepClone();
        CustomerInterfaceSettings = (ICustomerInterfaceSettings)other.CustomerInterfaceSettings.Clone();
        SelectedSimulation = (ISelectableProbeSimulation)other.SelectedSimulation.Clone();
    }

    /// <summary>
    /// Available list of probe simulation settings.
    /// </summary>
    public IReadOnlyCollection<ISelectableProbeSimulation> AvailableSimulations { get; set; }

    /// <summary>
    /// Settings related to the internal to customer interface.
    /// </summary>
    public ICustomerInterfaceSettings CustomerInterfaceSettings { get; set; }
    public static DeviceFeature Feature => DeviceFeature.ProbeSimulation;
    public ISelectableProbeSimulation SelectedSimulation { get; set; }

    public object Clone()
    {
        return new ProbeSimulation(this);
    }

    public override bool Equals(object? obj)
    {
        // Only another ProbeSimulation can compare equal; an IProbeSimulation implementation of a
        // different type never does, even with identical contents.
        return obj is ProbeSimulation other &&
            AvailableSimulations.SequenceEqual(other.AvailableSimulations) &&
            Equals(CustomerInterfaceSettings, other.CustomerInterfaceSettings) &&
            Equals(SelectedSimulation, other.SelectedSimulation);
    }

    public override int GetHashCode()
    {
        // The collection is hashed by its items in order, matching Equals.
        var hash = new HashCode();
        // A null collection adds nothing to the hash, while the two settings objects are always
        // added, null or not.
        if (AvailableSimulations != null)
        {
            foreach (var simulation in AvailableSimulations)
            {
                hash.Add(simulation);
            }
        }
        hash.Add(CustomerInterfaceSettings);
        hash.Add(SelectedSimulation);
        return hash.ToHashCode();
    }
}
