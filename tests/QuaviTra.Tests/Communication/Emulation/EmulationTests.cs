/*
 * Runs the EE31 protocol against emulated devices with timing emulation switched off, so no
 * hardware is involved. Connect puts an EE31 protocol object on an emulation transmission layer
 * that holds the device definition for a model text. Each test opens its own connection, so no
 * state is shared between tests. The tests cover the emulation scan, identification replies,
 * measured values, a refused command, a constant-value read, and a raw write followed by a read of
 * the calibration date.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Communication.Scan;
using QuaviTra.NetStd.Communication.TransmissionLayer;

namespace QuaviTra.Tests.Communication.Emulation
{
    public class EmulationTests
    {
        private static IEE31Protocol Connect(string modelText) =>
            EECommProtocolFactory.GetEE31Protocol(TransmissionLayerFactory.GetTransmissionLayerEmulation(new EmulationSettings
            {
                EmulateTimings = false,
                EmulationDevice = EmulationDeviceFactory.GetDevice(modelText, true)
            }));

        [Fact]
        public async Task Scan_FindsEveryDefinitionWithTextAndAddress_ButNotOmniport()
        {
            // The client's picker lists the definitions with Omniport first.
            var all = EmulationDeviceFactory.DeviceDefinitions(true, false);
            // Scans the emulation without timings and keeps only the EE31 results; each result
            // carries its model text and a protocol with its bus address.
            var found = (await DeviceScan.StartEmulationAsync(new EmulationSettings { EmulateTimings = false })).EE31;

            Assert.Contains(all, EmulationDeviceFactory.IsOmniport);
            // Both sides become sorted "model@address" strings, such as "X@5" for model X at
            // address 5. The scan order therefore does not matter, but each definition must be
            // found as often as it is listed.
            var expected = all.Where(d => !EmulationDeviceFactory.IsOmniport(d)).Select(d => $"{d.ModelText}@{d.BusAddr}").Order();
            Assert.Equal(expected, found.Select(r => $"{r.ModelText}@{r.EE31.DestinationBusAddress}").Order());
            // Several definitions share bus address 242.
            Assert.Equal(242, EmulationDeviceFactory.GetDevice(242).BusAddr);
        }

        [Fact]
        public async Task EE31_Identification()
        {
            var ee31 = Connect("EE600A-ZL");

            Assert.Equal(0x6030, (await ee31.GetModelCodeAsync()).ModelCode);
            Assert.Equal("EE600A-ZL", (await ee31.GetModelTextAsync()).ModelText);
            // Only checks that some serial comes back; the emulated serial itself is not pinned.
            Assert.False(string.IsNullOrEmpty((await ee31.GetSerialAsync(new GetSerialCmdParams(0))).Serial));
            var fw = await ee31.GetFWVersionAsync(GetFirmwareRevCmdParams.FromMain());
            Assert.Equal((1, 0, 0), (fw.Major, fw.Minor, fw.Revision));
            Assert.Equal(0x60A2, (await ee31.GetHWCodeAsync()).HWCodes[0]);
        }

        [Fact]
        public async Task EE31_MeasuredValues_TemperatureAndHumidity()
        {
            // The two values come back in the order of the requested codes, so Values[0] is
            // checked against the temperature range and Values[1] against the humidity range.
            var result = await Connect("EE212A").GetMeasurementValueAsync(new GetMeasValueCmdParams([1, 10]));

            Assert.Equal(EECmdResultCode.Success, result.Code);
            Assert.InRange(result.Values[0], 19f, 21f);
            Assert.InRange(result.Values[1], 48f, 52f);
        }

        [Fact]
        public async Task EE31_UnsupportedCommand_IsNaked()
        {
            // EE212A lists 0x2C (output configuration) among the commands it refuses.
            Assert.Equal(EECmdResultCode.UnknownCmd, (await Connect("EE212A").SendCommandAsync(0x2C, [1])).Code);
        }

        [Fact]
        public async Task EE31_ConstantValueRead_IsNotTakenAsWrite()
        {
            var result = await Connect("EE212A").GetConstantValueAsync(new GetConstantValueCmdParams(1));

            Assert.Equal(EECmdResultCode.Success, result.Code);
            // The read must answer Success and report the constant as not enabled for this
            // emulated model.
            Assert.False(result.Enabled);
        }

        [Fact]
        public async Task TDS501_EEPROMWrite_SetsTodayAsCalibrationDate()
        {
            var ee31 = Connect("TDS501");

            // After the raw 0x6F command with seven zero bytes succeeds, the humidity calibration
            // date must read as today's date.
            Assert.Equal(EECmdResultCode.Success, (await ee31.SendCommandAsync(0x6F, new byte[7])).Code);
            Assert.Equal(DateTime.Today, (await ee31.GetCalibrationDateAsync(new GetCalibrationDateCmdParams(MVCode.Humidity))).CalibrationDate);
        }
    }
}
