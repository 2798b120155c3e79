/*
 * Checks that a firmware file placed in a local cache folder is offered as an update and applied
 * to an emulated EE210A with progress reports. Two files are built for the device's hardware code,
 * and only the one with the higher version may appear in FirmwareUpdatesAvailable.
 */
using QuaviTra.NetStd.Communication.TransmissionLayer;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.Tests.Downloader;

namespace QuaviTra.Tests.Devices.Features;

public class FirmwareUpdateTests
{
    [Fact]
    public async Task FirmwareUpdate_OffersTheLocalFileAndAppliesItToTheDevice()
    {
        var definition = EmulationDeviceFactory.GetDevice("EE210A", true);
        await using var device = await EEDeviceFactory.CreateEmulationDeviceAsync(definition, false, false);
        await device.InitFeaturesAsync(DeviceFeature.Basic);
        string cache = Efw.TempDir();
        File.WriteAllBytes(Path.Combine(cache, "new.efw"), Efw.Build([definition.HWCode], 9, 0, 0,
            blocks: [Efw.Progress(0, 1), Efw.Exec(1, 2), Efw.Memory(0, 0x1000, new byte[300])]));
        // Version 1.0.0 with no blocks; the Assert.Single below requires that it is not offered
        // next to 9.0.0.
        File.WriteAllBytes(Path.Combine(cache, "old.efw"), Efw.Build([definition.HWCode], 1, 0, 0));

        // The update server is unreachable (loopback, closed port): only the local folder counts.
        await device.InitFeaturesAsync([new FirmwareUpdateInitData { OnlineUpdateUrl = "http://127.0.0.1:1/", LocalPath = cache }]);
        var update = Assert.Single(device.FirmwareUpdatesAvailable);
        Assert.Equal("9.0.0", update.FirmwareVersionToDisplay);

        var progress = new List<int>();
        // The handler is attached only now, so the recorded percentages come from
        // UpdateFirmwareAsync alone and not from the earlier initialisation.
        device.InitFeatureProgress += (_, p) => progress.Add(p.ProgressPercent);
        await device.UpdateFirmwareAsync(update);

        Assert.Equal([33, 66, 99], progress);
    }
}
