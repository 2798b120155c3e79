using Microsoft.Extensions.Logging;
using QuaviTra.NetStd.Devices;

namespace QuaviTra.DeviceConfigurator.Services.Interfaces;

/// <summary>
/// Writes the changed screens of an open device back to it.
/// </summary>
public interface ISyncDeviceConfiguration
{
    /// <summary>Sets the screens of the open <paramref name="device"/>; an empty list forgets the device.</summary>
    void Register(IEEDevice device, IEnumerable<ISyncConfiguration> configurations);

    /// <summary>
    /// Writes every screen of <paramref name="device"/> with changed data.
    /// </summary>
    /// <returns><c>true</c> if all of them were written.</returns>
    Task<bool> SyncAsync(IEEDevice device, ILogger logger);
}
