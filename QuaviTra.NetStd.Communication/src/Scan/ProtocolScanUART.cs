/*
 * Scans one serial port in three stages. It first probes for an Omniport gateway and, if found,
 * returns it with its attached sensors. Otherwise it runs EE31 discovery for every serial setting,
 * repeating rounds until no new device answers within TimeoutMs. Only if discovery found nothing
 * does it try a USB-HLK adapter and scan its I2C bus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using QuaviTra.FTDI;
using QuaviTra.NetStd.Communication.Logging;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Communication.Scan.Omniport;
using QuaviTra.NetStd.Communication.TransmissionLayer;
using HidSharp;
using Microsoft.Extensions.Logging;

namespace QuaviTra.NetStd.Communication.Scan
{
    internal class ProtocolScanUART : ProtocolScanBase
    {
        private static readonly ILogger Logger = LogManager.GetLogger(nameof(ProtocolScanUART));
        public ushort? BusAddrToScanFor { get; set; }

        public string Port { get; set; }

        public IEnumerable<ComPortSettings> Settings { get; set; }

        protected override async Task<ProtocolScanResult> DoScanAsync()
        {
            // An OmniportNeedsPinException from here is not caught and ends the whole scan.
            var omniportScanResult = await ProtocolScanResultOmniport.GetAsync(Port, DevicePin, Settings);
            if (omniportScanResult is not null)
            {
                Logger.LogDebug("Found Omniport device at {port}", Port);
#pragma warning disable IDE0290
                omniportScanResult.Sensors = await omniportScanResult.Protocol.ScanForAttachedSensorsAsync();
                return new ProtocolScanResult(omniportScanResult);
#pragma warning restore IDE0290
            }

            // The deadline set in ScanAsync is renewed because the Omniport probe has already used
            // part of it.
            ResetTimeout();
            var lstEE31TransLayer = new List<ProtocolScanResultEE31>();
            var isE31 = false;
            // isE31 is true only when the port's friendly name contains the adapter text, ignoring
            // case; it is passed to both factory calls below.
            if (DeviceList.Local.TryGetSerialDevice(out SerialDevice? serialDevice, Port))
            {
                var fullName = serialDevice!.GetFriendlyName();
                isE31 = fullName.Contains("E+E Uni-Adapter", StringComparison.OrdinalIgnoreCase);
            }

            // One discovery ID is built for the whole scan and reused by every discovery and
            // acknowledgement, across all settings and rounds.
            var discoveryId = DiscoveryCmdParams.BuildNewDiscoveryId(1);
            if (Logger.IsEnabled(LogLevel.Trace))
            {
                Logger.LogTrace("Start scan with discovery ID 0x{discoveryId:X4}", discoveryId);
            }

            foreach (var comPortSettings in Settings)
            {
                // Rounds repeat until the deadline passes; the deadline moves only when a new
                // unique device is added, so a setting is abandoned after TimeoutMs without new
                // finds.
                while (!IsTimeout)
                {
                    if (Logger.IsEnabled(LogLevel.Trace))
                    {
                        Logger.LogTrace("Start scan with discovery ID 0x{discoveryId:X4} and settings: {comPortSettings}",
                            discoveryId, comPortSettings.ToString());
                    }

                    // Each round gets a new protocol instance, which the finally block detaches
                    // even on early return or a failed discovery.
                    var ee31Protocol = EECommProtocolFactory.GetEE31ProtocolUART(
                        Port,
                        comPortSettings,
                        isE31);

                    try
                    {
                        // Thread.Sleep blocks the pool thread that ScanAsync runs this on.
                        Thread.Sleep(50);
                        var result = await ee31Protocol.DiscoveryAsync(new DiscoveryCmdParams(
                            discoveryId, 0, 20, 500, BusProtocolType.EE31Slave));
                        // A failed discovery starts another round with this setting until the
                        // deadline passes, not the next setting.
                        if (result.Code != EECmdResultCode.Success) continue;

                        foreach (var device in result.Devices)
                        {
                            if (Logger.IsEnabled(LogLevel.Trace))
                            {
                                Logger.LogTrace("Found device: {model} ({addr})", device.ModelText, device.BusAddr);
                            }

                            Thread.Sleep(50);
                            // Every discovered device is acknowledged before the bus address
                            // filter, so filtered-out devices are acknowledged as well.
                            var res = await ee31Protocol.DiscoveryAckAsync(new DiscoveryAckCmdParams(device.BusAddr,
                                discoveryId));
                            if (Logger.IsEnabled(LogLevel.Trace))
                            {
                                Logger.LogTrace("Discovery ACK returned: {code}", res.Code);
                            }

                            if (BusAddrToScanFor != null && device.BusAddr != BusAddrToScanFor) continue;

                            var transmissionLayer = TransmissionLayerFactory.GetTransmissionLayerUART(
                                device.BusAddr,
                                Port,
                                comPortSettings,
                                isE31);
                            //check if a device with the same ModelText is already there
                            var uniqueID = $"{Port}_{device.ModelText}_{device.BusAddr}";
                            // The ID joins port, model and bus address, so port COM3, model X and
                            // address 5 give "COM3_X_5"; a device found again in a later round or
                            // setting is not added twice.
                            if (lstEE31TransLayer.FirstOrDefault(x => x.UniqueID == uniqueID) == null)
                            {
                                lstEE31TransLayer.Add(new ProtocolScanResultEE31(uniqueID)
                                {
                                    ModelText = device.ModelText,
                                    HWCode = device.HwCode,
                                    IsBootloader = device.IsBootloader,
                                    EE31 = EECommProtocolFactory.GetEE31Protocol(transmissionLayer)
                                });
                                ResetTimeout();
                                // A bootloader device ends the scan at once, and only bootloader
                                // entries are returned, dropping normal devices found before it.
                                if (device.IsBootloader == true)
                                {
                                    return new ProtocolScanResult(lstEE31TransLayer.Where(x => x.IsBootloader == true)
                                        .ToArray());
                                }
                            }
                        }
                    }
                    finally
                    {
                        ee31Protocol?.Detach();
                    }
                }

                // The next setting starts with a full TimeoutMs window.
                ResetTimeout();
            }

            // The USB-HLK fallback runs only when EE31 discovery found no device at all.
            if (lstEE31TransLayer.Count == 0)
            {
                if (USBHLKAdapter.TryOpen(Port, out var adapter, out var result))
                {
                    Logger.LogDebug("Found USB-HLK adapter at {port}", Port);
                    var adapterI2CDevices = ProtocolScanResultI2C.Get(Port, adapter);
                    if (adapterI2CDevices.Length != 0)
                    {
                        // The adapter stays open and is handed to the caller through the result;
                        // when no I2C device answers it is closed below.
                        return new ProtocolScanResult(adapterI2CDevices) { USBHLKAdapter = adapter };

                    }

                    adapter.Close();
                    Logger.LogDebug("No I²C device found at USB-HLK adapter.");
                }
                else if (!string.IsNullOrEmpty(result.ErrorMessage))
                {
                    // The error text is logged only when opening failed with a message.
                    Logger.LogDebug("{err}", result.ErrorMessage);
                }
            }

            return new ProtocolScanResult(lstEE31TransLayer.ToArray());
        }
    }
}
