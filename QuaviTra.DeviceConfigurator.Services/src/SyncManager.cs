/*
 * Keeps the screens registered per device and writes their changes back in SyncAsync. Both methods
 * lock the same dictionary. SyncAsync takes the device's list inside the lock but awaits the
 * writes outside it, so a concurrent Register can replace the entry without affecting a sync that
 * is already running. A screen that is invalid or fails makes the result false, but the remaining
 * screens are still written.
 */
using Microsoft.Extensions.Logging;
using QuaviTra.DeviceConfigurator.Services.Interfaces;
using QuaviTra.NetStd.Devices;

namespace QuaviTra.DeviceConfigurator.Services;

/// <summary>
/// <see cref="ISyncDeviceConfiguration"/> for the screens registered per device.
/// </summary>
public class SyncManager : ISyncDeviceConfiguration
{
    private readonly Dictionary<IEEDevice, IReadOnlyCollection<ISyncConfiguration>> configurations = new();

    /// <inheritdoc />
    public void Register(IEEDevice device, IEnumerable<ISyncConfiguration> configurations)
    {
        lock (this.configurations)
        {
            // The caller's sequence is copied once, so later changes to it do not reach the stored
            // list.
            var list = configurations.ToList();
            if (list.Count == 0)
            {
                this.configurations.Remove(device);
            }
            else
            {
                this.configurations[device] = list;
            }
        }
    }

    /// <inheritdoc />
    public async Task<bool> SyncAsync(IEEDevice device, ILogger logger)
    {
        IReadOnlyCollection<ISyncConfiguration> registered;
        lock (configurations)
        {
            if (!configurations.TryGetValue(device, out registered))
            {
                // A device with no registered screens has nothing pending, so it counts as synced.
                return true;
            }
        }

        var success = true;
        foreach (var configuration in registered.Where(c => c.IsSyncAllowed && c.HasChangedData))
        {
            if (configuration.HasValidationErrors)
            {
                logger.LogWarning("Sync of {screen} skipped: invalid data", configuration.GetType().Name);
                success = false;
                continue;
            }

            try
            {
                await configuration.SyncConfigurationAsync(logger);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Sync of {screen} failed", configuration.GetType().Name);
                success = false;
            }
        }

        // After any skipped or failed screen, no screen is marked to read its data again.
        if (success)
        {
            // The written values may change what the device reports elsewhere: the screens read
            // their data again when they are shown next.
            foreach (var configuration in registered.Where(c => !c.NoResetOnSync))
            {
                configuration.IsInitialized = false;
            }
        }

        return success;
    }
}
