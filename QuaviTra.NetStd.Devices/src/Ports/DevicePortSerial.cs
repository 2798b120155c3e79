/*
 * Scans a serial port through DeviceScan.StartUARTAsync using the port name, settings, optional
 * bus address and pin, then builds device objects from the result. The result is checked in order:
 * an Omniport hub and its sensors first, then I2C devices, and otherwise EE31 devices.
 */
using QuaviTra.NetStd.Communication;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Scan;
using QuaviTra.NetStd.Communication.Scan.Omniport;
using QuaviTra.NetStd.Devices.Omniport;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices.Ports;

internal class DevicePortSerial :
	IDevicePortSerial
{
	#region Properties

	public string Name { get; set; } 

	public string AdditionalInfo => string.Empty;

	public ushort? BusAddressToScan { get; set; }

	public string DevicePin { get; set; }

	#endregion Properties

	#region Methods

	public async Task<IReadOnlyCollection<IEEDevice>> StartScanAsync()
	{
		var scanResult =
			await DeviceScan.StartUARTAsync(Name, SettingsToScan?.ToArray() ?? [], BusAddressToScan, DevicePin);

		if (scanResult.Omniport != null)
		{
			// The Omniport complex device is placed first, ahead of its sensors.
			var devices = new List<IEEDevice> { EEComplexDeviceOmniport.Create(scanResult.Omniport) };
			devices.AddRange(scanResult.Omniport.Sensors.Select(s => EEDeviceFactory.CreateDeviceAsync(s)));
			return devices;
		}
		else if (scanResult.I2C?.Length > 0)
		{
			var devices = await DevicePortI2C.CreateDevicesAsync(scanResult.I2C);
			if (devices.Count == 0)
			{
				// When no I2C device could be created, the adapter is closed before the empty
				// collection is returned.
				scanResult.USBHLKAdapter?.Close();
			}
			return devices;
		}
		else
		{
			// With two EE31 devices this is true for both; a single device gets false.
			bool isNetwork = scanResult.EE31.Length > 1;
			return await Task.WhenAll(scanResult.EE31.Select(d
				=> EEDeviceFactory.CreateDeviceAsync(
					d.UniqueID, d.ModelText, d.HWCode, d.IsBootloader, isNetwork, d.EE31.TransmissionLayer)));
		}
	}

	public IEnumerable<ComPortSettings> SettingsToScan { get; set; } = [];

	#endregion Methods
}
