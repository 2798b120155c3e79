/*
 * Runs FirmwareUpdater.ApplyAsync against an emulated device. Prepare writes a one-image .efw for
 * the emulated hardware code, parses it back with FirmwareDownloader, and wraps the emulated link
 * in the EE31 protocol. The tests then check the callbacks of a full run, or the failure of a
 * refused block.
 */
using QuaviTra.Downloader;
using QuaviTra.Downloader.DeviceFirmware;
using QuaviTra.NetStd.Communication;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Communication.TransmissionLayer;

namespace QuaviTra.Tests.Downloader
{
    public class FirmwareUpdaterTests
    {
        /// <summary>
        /// Single throws unless the file yields exactly one definition, so a parse problem fails
        /// the test here.
        /// </summary>
        private static (IEE31Protocol Ee31, IFirmwareUpdateDefinition Def) Prepare(params byte[][] blocks)
        {
            var emuDev = EmulationDeviceFactory.GetDevice("EE210A", true);
            var comm = TransmissionLayerFactory.GetTransmissionLayerEmulation(new EmulationSettings { EmulationDevice = emuDev, EmulateTimings = false });
            comm.EnsureConnection();
            string file = Path.Combine(Efw.TempDir(), "fw.efw");
            File.WriteAllBytes(file, Efw.Build([emuDev.HWCode], 2, 0, 0, blocks: blocks));
            var def = new FirmwareDownloader("http://127.0.0.1:1/", Efw.TempDir(), []).GetDeviceFirmwareUpdateLocal(
                file, emuDev.ModelText, null, "1.0.0", null, [emuDev.HWCode], [], [], [], false, false, false).Single();
            return (EECommProtocolFactory.GetEE31Protocol(comm), def);
        }

        [Fact]
        public async Task ApplyAsync_OnEmulatedDevice_RunsEveryStep()
        {
            var (ee31, def) = Prepare(Efw.Progress(0, 1), Efw.Exec(1, 2), Efw.Memory(0, 0x1000, new byte[300]));
            var bootloader = new List<bool>();
            var progress = new List<int>();
            var bauds = new List<(int, int)>();

            // The callbacks after the device-related arguments report, in order: bootloader state,
            // progress percent, and each baud change with its old and new settings.
            await FirmwareUpdater.ApplyAsync(ee31, BusProtocolType.Modbus, def, false, null, bootloader.Add, progress.Add,
                (o, n) => bauds.Add((o.Baudrate, n.Baudrate)));

            // The bootloader is entered, then left, once each.
            Assert.Equal([true, false], bootloader);
            // Three progress reports arrive for this three-block file.
            Assert.Equal([33, 66, 99], progress);
            // The first baud change goes to 57600, and the last one returns to the rate the link
            // started with.
            Assert.Equal(57600, bauds[0].Item2);
            Assert.Equal(bauds[0].Item1, bauds[^1].Item2);
        }

        [Fact]
        public async Task ApplyAsync_RefusedBlock_ThrowsWithF1Code()
        {
            // The memory blocks are at 0x2000 and then 0x1000. The run must throw a
            // FirmwareUpdateException whose message carries F1.50.
            var (ee31, def) = Prepare(Efw.Memory(0, 0x2000, new byte[8]), Efw.Memory(0, 0x1000, new byte[8]));

            var ex = await Assert.ThrowsAsync<FirmwareUpdateException>(() =>
                FirmwareUpdater.ApplyAsync(ee31, BusProtocolType.EE31Slave, def, false, null, _ => { }, _ => { }, null));
            Assert.Contains("F1.50", ex.Message);
        }
    }
}
