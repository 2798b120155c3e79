namespace QuaviTra.NetStd.Communication.TransmissionLayer;

using System.Linq;
using System.Reflection;
using QuaviTra.NetStd.Communication.Protocol.Commands;

using EmulationDevices;

/// <summary>
/// Builds every concrete emulation device found by reflection and resolves lookups against that
/// set, falling back to the generic EE31 device when nothing matches.
/// </summary>
public class EmulationDeviceFactory
{
    private static IReadOnlyCollection<IEmulationDeviceDefinition> deviceDefinitions;

    /// <summary>
    /// The cached set holds every model; the Omniport model is only handed out when includeOmniport
    /// is set.
    /// </summary>
    public static IReadOnlyCollection<IEmulationDeviceDefinition> DeviceDefinitions(bool includeOmniport = false, bool forceNewInstance = false)
    {
        if (deviceDefinitions == null || forceNewInstance)
        {
            // Scans only the assembly that declares the interface, so implementations in other
            // assemblies are never picked up.
            var types = typeof(IEmulationDeviceDefinition).GetTypeInfo().Assembly.DefinedTypes.Where(
                x => x.ImplementedInterfaces.Contains(typeof(IEmulationDeviceDefinition)) &&
                    !x.IsAbstract &&
                    x.IsClass &&
                    x.AsType() != typeof(Generic));
            List<IEmulationDeviceDefinition> defs = new();

            foreach (var type in types)
            {
                // Each model needs a public parameterless constructor; the fallback is excluded
                // from the scan above.
                var value = Activator.CreateInstance(type) as IEmulationDeviceDefinition;
                defs.Add(value);
            }

            // Never cache a freshly-built instance.
            if (forceNewInstance)
            {
                return defs.Where(x => includeOmniport || x is not Omniport).ToList();
            }

            // The first non-forced call fills the cache; later calls filter the same instances.
            deviceDefinitions = defs;
        }

        return deviceDefinitions.Where(x => includeOmniport || x is not Omniport).ToList();
    }

    public static IEmulationDeviceDefinition GetDevice(ushort busAddr)
    {
        // Several models share a bus address; the first one listed at that address is taken.
        return DeviceDefinitions().FirstOrDefault(x => x.BusAddr == busAddr) ?? new Generic();
    }

    public static IEmulationDeviceDefinition GetDevice(string modelText, bool forceNewInstance)
    {
        // Throws on duplicate model texts as well, and an unknown text yields the fallback rather
        // than null.
        return DeviceDefinitions(forceNewInstance: forceNewInstance).SingleOrDefault(x => x.ModelText == modelText) ?? new Generic();
    }

    public static string GetUniqueId(IEmulationDeviceDefinition device)
    {
        // For example, model "HTS201" at address 45 gives "Emulation_HTS201_45".
        return $"Emulation_{device.ModelText}_{device.BusAddr}";
    }

    public static bool IsOmniport(IEmulationDeviceDefinition device)
    {
        return device is Omniport;
    }

    public static bool IsKnownDevice(string modelText)
    {
        // Uses the cached set, so Omniport is never reported as known through this check.
        return DeviceDefinitions().SingleOrDefault(x => x.ModelText == modelText) != null;
    }
}
