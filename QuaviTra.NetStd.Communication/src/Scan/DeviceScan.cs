using System.Collections.Generic;
using System.Threading.Tasks;
using QuaviTra.NetStd.Communication.Protocol.Ethernet;
using QuaviTra.NetStd.Communication.Protocol.Modbus;
using QuaviTra.NetStd.Communication.Scan.Ethernet;
using QuaviTra.NetStd.Communication.Scan.Modbus;
using QuaviTra.NetStd.Communication.TransmissionLayer;
using QuaviTra.NetStd.FastIOW;

namespace QuaviTra.NetStd.Communication.Scan
{
    /// <summary>
    /// Provides methods to find devices.
    /// </summary>
    public static class DeviceScan
    {
        /// <summary>
        /// Returns the emulation protocol scan result.
        /// </summary>
        /// <param name="emulationSettings">The protocol emulation settings.</param>
        /// <param name="busAddress">The bus address to filter for.</param>
        /// <returns>Protocol scan result.</returns>
        public static Task<ProtocolScanResult> StartEmulationAsync(EmulationSettings emulationSettings, ushort? busAddress = null)
        {
            // The shared TimeoutMs is read at call time, so changing it later does not affect a
            // scan already started.
            return new ProtocolScanEmulation
            {
                TimeoutMs = TimeoutMs,
                BusAddrToScanFor = busAddress,
                Emulation = emulationSettings
            }.ScanAsync();
        }

        /// <summary>
        /// Returns the UART protocol scan result.
        /// </summary>
        /// <param name="port">The COM Port string.</param>
        /// <param name="portSettings">The COM Port settings array.</param>
        /// <param name="busAddress">The device bus ID to filter for.</param>
        /// <param name="devicePin">The Omniport PIN code to use.</param>
        /// <returns>Protocol scan result.</returns>
        public static ProtocolScanResult StartUART(string port, ComPortSettings[] portSettings, ushort? busAddress = null, string? devicePin = null)
        {
            // Blocks the calling thread until the async scan finishes; a failure surfaces wrapped
            // in an AggregateException.
            return StartUARTAsync(port, portSettings, busAddress, devicePin).Result;
        }

        /// <summary>
        /// This method returns an asynchronous task for the asynchronous scan.
        /// </summary>
        /// <param name="port">The COM Port string.</param>
        /// <param name="portSettings">The COM Port settings array.</param>
        /// <param name="busAddress">The device bus ID to filter for.</param>
        /// <param name="devicePin">The Omniport PIN code to use.</param>
        /// <returns>Protocol scan result.</returns>
        public static Task<ProtocolScanResult> StartUARTAsync(string port, ComPortSettings[] portSettings, ushort? busAddress = null, string? devicePin = null)
        {
            // The timeout restarts after each device that answers, so a scan ends only after
            // TimeoutMs passes with no new device.
            return new ProtocolScanUART
            {
                TimeoutMs = TimeoutMs,
                Port = port,
                Settings = portSettings,
                BusAddrToScanFor = busAddress,
                DevicePin = devicePin
            }.ScanAsync();
        }

        /// <summary>
        /// Both bounds are inclusive. The defaults override the 1..127 range that the I²C scanner
        /// would otherwise use.
        /// </summary>
        public static Task<ProtocolScanResult> StartI2CAsync(IOWarrior ioWarrior, byte scanFromAddress = 1, byte scanToAddress = 255)
        {
            return new ProtocolScanI2C
            {
                IOWarrior = ioWarrior,
                AddressRangeToScan = (scanFromAddress, scanToAddress)
            }.ScanAsync();
        }

        /// <summary>
        /// Uses a fixed 4000 ms timeout instead of the shared TimeoutMs.
        /// </summary>
        public static Task<ProtocolScanResult> StartMcp2221Async(IModbusProtocol modbus)
        {
            return new ProtocolScanModbus(modbus)
            {
                TimeoutMs = 4000
            }.ScanAsync();
        }

        /// <summary>
        /// Uses a fixed 2000 ms timeout instead of the shared TimeoutMs.
        /// </summary>
        public static Task<ProtocolScanResult> StartEthernetAsync(IEthernetProtocol ethernet, IEnumerable<string> addressesToScan)
        {
            return new ProtocolScanEthernet(ethernet, addressesToScan)
            {
                TimeoutMs = 2000
            }.ScanAsync();
        }

        /// <summary>
        /// Returns the BluetoothLE protocol scan result.
        /// </summary>
        /// <param name="deviceToScanFor">The ID of the device to scan for; null accepts every device.</param>
        /// <returns>Protocol scan result.</returns>
        public static Task<ProtocolScanResult> StartBLEAsync(Guid? deviceToScanFor = null)
        {
            return new ProtocolScanBLE
            {
                TimeoutMs = TimeoutMs,
                DeviceToScanFor = deviceToScanFor
            }.ScanAsync();
        }

        /// <summary>
        /// Gets or sets the scan timeout after the last received response.
        /// </summary>
        public static int TimeoutMs { get; set; } = 1000;
    }
}
