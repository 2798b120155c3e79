/*
 * Adapts the HTS401A_Meldetec configuration for the HTS401D. It uses bootloader key 0x402, the
 * EE10 customer protocol, six baud rates, an empty list of output ids and its own Modbus map and
 * exchange-counter settings. HideFeatureAsync first runs the inherited mode-configuration checks,
 * then also hides SensingElementExchangeCounter according to the firmware revision stored in
 * _firmwareRev.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using QuaviTra.Downloader.DeviceFirmware;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.NetStd.Devices.Configuration
{
	/// <summary>
	/// Holds device configuration for the HTS401D, based on PCS10-V(1|2)x3099, PCS10-V1x3174, PCS10-V1x3242.
	/// </summary>
	internal class HTS401D : HTS401A_Meldetec
	{
		/// <inheritdoc />
		public override IDictionary<ushort, string> BootloaderHWCode => new Dictionary<ushort, string>
			{
				{ 0x402, ModelText },
			};

		/// <inheritdoc />
		public override IReadOnlyCollection<int> ComBaudRates => new[] { 9600, 19200, 38400, 57600, 76800, 115200 };

		/// <inheritdoc />
		public override BusProtocolType CustomerBusProtocol => BusProtocolType.EE10;

		/// <inheritdoc />
		public override string ModelText => $"{nameof(DeviceType.HTS401D)}-Dirk";

		/// <inheritdoc />
		public override string GetCustomDeviceName(IEnumerable<MVCode> supportedMeasurands)
			=> AppResources.deviceName_HTS401D;

		/// <inheritdoc />
		public override IReadOnlyCollection<byte> RequestOutputIds(IEnumerable<MVCode> supportedMeasurands) => System.Array.Empty<byte>();

		/// <inheritdoc />
		public override async Task HideFeatureAsync(HashSet<DeviceFeature> availableFeatures,
													IEE31Protocol ee31,
													IEnumerable<MVCode> supportedMeasurands)
		{
			// The base call runs first, so ARC and CondensationGuard may already be removed before
			// the version check.
			await base.HideFeatureAsync(availableFeatures, ee31, supportedMeasurands);

			if (availableFeatures.Contains(DeviceFeature.SensingElementExchangeCounter))
			{
				// _firmwareRev comes from the base class and is split into numeric major, minor
				// and patch parts.
				VersionFormat.SplitFirmwareVersionCoded(this._firmwareRev, out var major, out var minor, out var patch);

				// Only 1.0.x firmware is affected. For example, 1.0.7 loses the feature, while
				// 1.0.8, 1.1.0 and 2.0.0 keep it.
				if (major == 1 && minor == 0)
				{
					if (patch < 8)
					{
						// SensingElementExchangeCounter is only supported since v1.0.8
						availableFeatures.Remove(DeviceFeature.SensingElementExchangeCounter);
					}
				}
			}
		}

		/// <inheritdoc />
		public override CustomModbusMap CustomModbusMap { get; } = new CustomModbusMap();

		/// <inheritdoc />
		public override SensingElementExchangeCounter SensingElementExchangeCounter { get; } = new SensingElementExchangeCounter();
	} // class HTS401D
}
