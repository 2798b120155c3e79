/*
 * Runs a Bluetooth LE scan and turns the advertisements it receives into protocol scan results.
 * One published scan stream is read one advertisement at a time until the timeout expires or no
 * advertisement arrives within TimeoutMs. Devices are kept when their manufacturer data carries
 * one of two accepted hardware codes and, if DeviceToScanFor is set, their UUID matches it. Each
 * device is added once, with a BLE transmission layer and an EE31 protocol built on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.TransmissionLayer;
using Plugin.BluetoothLE;

namespace QuaviTra.NetStd.Communication.Scan
{
    /// <summary>
    ///     Scan BluetoothLE devices.
    /// </summary>
    internal class ProtocolScanBLE : ProtocolScanBase
    {
        /// <summary>
        ///     ID of device to scan for.
        /// </summary>
        public Guid? DeviceToScanFor;

        /// <summary>
        ///     Implementation of scanning
        /// </summary>
        /// <returns>List of all devices foundö</returns>
        protected override async Task<ProtocolScanResult> DoScanAsync()
        {
            // If the adapter is already scanning, an empty result is returned and no second scan
            // is started.
            if (CrossBleAdapter.Current.IsScanning)
            {
                return ProtocolScanResult.Empty;
            }

            ScanConfig scanConfig = new ScanConfig { ScanType = BleScanType.LowLatency };
            // Publish and Connect share one running scan among the repeated FirstOrDefaultAsync
            // calls below, so each await does not start a new scan.
            IConnectableObservable<IScanResult> scanStream = CrossBleAdapter.Current.Scan(scanConfig).Publish();
            IDisposable scanConnection = scanStream.Connect();
            bool continueScanning = true;
            List<ProtocolScanResultEE31> foundDevices = new List<ProtocolScanResultEE31>();
            while (continueScanning)
            {
                // Each await yields the next advertisement from the scan stream, so the loop
                // handles one device sighting per pass; null when none arrives within TimeoutMs.
                IScanResult scanResult = await scanStream.FirstOrDefaultAsync().Timeout(TimeSpan.FromMilliseconds(TimeoutMs), Observable.Return<IScanResult>(null));

                // This is the only way out of the loop, and it stops the scan and releases the
                // shared subscription before leaving.
                if (IsTimeout || scanResult == null)
                {
                    CrossBleAdapter.Current.StopScan();
                    scanConnection.Dispose();
                    break;
                }

                if (scanResult.Device != null)
                {
                    // The code stays 0 when the manufacturer data is missing or shorter than 4
                    // bytes, so the device is skipped.
                    ushort hwCode = 0;
                    if (scanResult.AdvertisementData.ManufacturerData != null &&
                        scanResult.AdvertisementData.ManufacturerData.Length >= 4)
                    {
                        // Bytes 2 and 3 form a big-endian value; for example, 0x1C and 0xD1 give
                        // 0x1CD1.
                        hwCode = (ushort)((scanResult.AdvertisementData.ManufacturerData[2] << 8) | (scanResult.AdvertisementData.ManufacturerData[3] & 0xFF));
                    }

                    string uniqueID = scanResult.Device.Uuid.ToString();
                    if (hwCode == 0x1CD1 || hwCode == 0x1CD2)
                    {
                        // only add if not already in list and matches the device to scan for (if applicable)
                        if (DeviceToScanFor.HasValue && DeviceToScanFor != scanResult.Device.Uuid)
                        {
                            // This skips a non-matching device before ResetTimeout is reached.
                            continue;
                        }

                        // Devices are compared by UUID string, so repeated advertisements from one
                        // device add only one entry.
                        if (!foundDevices.Any(x => x.UniqueID == uniqueID))
                        {
                            ITransmissionLayer transmissionLayer = TransmissionLayerFactory.GetTransmissionLayerBLE(scanResult.Device);
                            foundDevices.Add(new ProtocolScanResultEE31(uniqueID)
                            {
                                ModelText = scanResult.Device.Name,
                                HWCode = hwCode,
                                IsBootloader = false,
                                EE31 = EECommProtocolFactory.GetEE31Protocol(transmissionLayer)
                            });
                            // The timeout is reset only when a new device is added.
                            ResetTimeout();
                        }
                    }
                }
            }

            // Devices appear in the order they were first seen.
            return new ProtocolScanResult(foundDevices.ToArray());
        }
    }
}
