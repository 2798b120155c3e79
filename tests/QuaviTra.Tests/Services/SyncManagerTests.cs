/*
 * Tests SyncManager.SyncAsync with fake screens registered for an emulated HTS801. It checks which
 * screens are written, how a failed write or a validation error changes the result, and when
 * screens are marked for rereading.
 */
using Microsoft.Extensions.Logging.Abstractions;
using QuaviTra.DeviceConfigurator.Services;
using QuaviTra.DeviceConfigurator.Services.Interfaces;
using QuaviTra.NetStd.Communication.TransmissionLayer;
using QuaviTra.NetStd.Devices;

namespace QuaviTra.Tests.Services
{
    public class SyncManagerTests
    {
        /// <summary>
        /// The fake screen throws when Fails is set; otherwise it counts the write and clears
        /// HasChangedData. Only the manager changes IsInitialized.
        /// </summary>
        private sealed class Screen : ISyncConfiguration
        {
            public bool HasChangedData { get; set; } = true;
            public bool IsSyncAllowed { get; set; } = true;
            public bool HasValidationErrors { get; set; }
            public bool NoResetOnSync { get; set; }
            public bool IsInitialized { get; set; } = true;
            public bool Fails { get; set; }
            public int Written { get; private set; }

            public Task SyncConfigurationAsync(Microsoft.Extensions.Logging.ILogger logger)
            {
                if (Fails) throw new InvalidOperationException("write failed");
                Written++;
                HasChangedData = false;
                return Task.CompletedTask;
            }
        }

        private static Task<IEEDevice> Device() => EEDeviceFactory.CreateEmulationDeviceAsync(EmulationDeviceFactory.GetDevice("HTS801", false), false, false);

        [Fact]
        public async Task SyncAsync_WritesTheChangedScreensAndRereadsThem()
        {
            var device = await Device();
            var changed = new Screen();
            var unchanged = new Screen { HasChangedData = false };
            var notAllowed = new Screen { IsSyncAllowed = false };
            // This screen is unchanged but has NoResetOnSync, to show that it stays initialized.
            var live = new Screen { HasChangedData = false, NoResetOnSync = true };
            var sync = new SyncManager();
            sync.Register(device, [changed, unchanged, notAllowed, live]);

            // With no failures, the sync returns true.
            Assert.True(await sync.SyncAsync(device, NullLogger.Instance));

            // Only the changed, allowed screen is written; unchanged or disallowed screens are
            // skipped.
            Assert.Equal([1, 0, 0], new[] { changed.Written, unchanged.Written, notAllowed.Written });
            // After a successful sync the changed screen is marked uninitialized so it gets read
            // again, while live keeps its state.
            Assert.False(changed.IsInitialized);
            Assert.True(live.IsInitialized);
        }

        [Fact]
        public async Task SyncAsync_ReportsAFailedOrInvalidScreenAndKeepsWriting()
        {
            var device = await Device();
            var failing = new Screen { Fails = true };
            var invalid = new Screen { HasValidationErrors = true };
            var other = new Screen();
            var sync = new SyncManager();
            sync.Register(device, [failing, invalid, other]);

            // One failing write and one invalid screen make the result false.
            Assert.False(await sync.SyncAsync(device, NullLogger.Instance));

            // The invalid screen is skipped, yet the third screen is still written after the first
            // one throws.
            Assert.Equal([0, 1], new[] { invalid.Written, other.Written });
            // Unlike in a successful sync, the written screen stays initialized when the result is
            // false.
            Assert.True(other.IsInitialized);
        }
    }
}
