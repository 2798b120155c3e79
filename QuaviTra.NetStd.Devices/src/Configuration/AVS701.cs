using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices.Configuration {
	/// <summary>
	/// Represents the configuration settings for the AVS701 device and provides access to its available features.
	/// </summary>
	/// <remarks>AVS701 inherits from <see cref="DeviceConfigurationBase"/> and implements
	/// <see cref="IHideableFeatures"/>. Use this class to retrieve information about supported baud rates,
	/// output ranges, and feature availability for the AVS701 device.</remarks>
	internal class AVS701 : DeviceConfigurationBase, IHideableFeatures {

		/// <inheritdoc/>
		public override RangeBar RangeBarSettings { get; }

		/// <inheritdoc/>
		public override Averaging Averaging { get; }

		/// <inheritdoc/>
		public override System.Collections.Generic.IDictionary<ushort, string> BootloaderHWCode
			=> new System.Collections.Generic.Dictionary<ushort, string>() { { 0xA701, ModelText } };

		/// <inheritdoc/>
		public override HashSet<MVCode> CheckNanForAvailability { get; } = new HashSet<MVCode> {
			MVCode.AnalogOut1,
			MVCode.AnalogOut2,
			MVCode.AnalogOut3,
			MVCode.AnalogOut4
		};

		/// <inheritdoc/>
		public override bool ComDoNotUpdatePortSettings => true;

		/// <inheritdoc/>
		public override CustomModbusMap CustomModbusMap { get; }

		/// <inheritdoc/>
		public override HashSet<MVClass> ForceSoftwareMVLimits => new HashSet<MVClass>() {
			MVClass.FlowRate,
			MVClass.Pressure,
			MVClass.ReferenceFlowRate
		};

		/// <inheritdoc/>
		public override string ModelText { get; } = "AVS701";

		/// <inheritdoc/>
		public override IReadOnlyCollection<int> ComBaudRates =>
			[9600, 19200, 38400, 57600, 76800, 115200];

		/// <inheritdoc/>
		public override IReadOnlyDictionary<MVCode, Limit<double>> DefaultMVCodeRanges
		=> MVCodeRangeFactory.Build(new Dictionary<MVCode, Limit<double>>() {
				{MVCode.Temperature, new Limit<double>(-80, 200) },
				{MVCode.AnalogOut1, new Limit<double>(0, 100) },
				{MVCode.AnalogOut2, new Limit<double>(0, 100) },
				{MVCode.VolflowStd, new Limit<double>(0, 12000) },
				{MVCode.MassflowStd, new Limit<double>(0, 42000) }
			});

		/// <inheritdoc/>
		public override HashSet<DeviceFeature> DefaultFeatures => base.DefaultFeatures.Append(
				DeviceFeature.CustomerCalibration,
				DeviceFeature.FactorySettings,
				DeviceFeature.ImportExport,
				DeviceFeature.LiveValues,
				DeviceFeature.UserText
			);

		/// <inheritdoc/>
		public override bool EnableAnalogOutputModeSelection => true;

		/// <inheritdoc/>
		public override Features.ProcessParameters.GasLibrary GasLibrary { get; }

		/// <inheritdoc/>
		public override LowFlowCutOff LowFlowCutOff { get; }

		/// <inheritdoc/>
		public override int MaxNumberOfLiveMeasurements => 6;

		/// <inheritdoc/>
		public override IReadOnlyCollection<Measurement.MeasurementVariant> MeasurementVariants { get; } = [];

		/// <inheritdoc/>
		public override Features.ProcessParameters.MediumCorrection MediumCorrection { get; }

		/// <inheritdoc/>
		public override OpticalStatusIndication OpticalStatusIndication { get; }

		/// <inheritdoc/>
		public override IReadOnlyDictionary<int, string> OutputDescriptionResource { get; } = new Dictionary<int, string>();

		/// <inheritdoc/>
		public override bool ShareAnalogOutputMode => true;

		/// <inheritdoc/>
		public override Features.StandardRefTempAndPressureValue StdRefTempAndPressure { get; }

		/// <inheritdoc/>
		public override Features.VolFlowCrossSection.VolFlowCrossSection VolFlowCrossSection { get; }

		/// <inheritdoc/>
		public async Task HideFeatureAsync(HashSet<DeviceFeature> availableFeatures,
			IEE31Protocol ee31, IEnumerable<MVCode> supportedMeasurands) {

			// DisplayLines available only if display is activated
			if (availableFeatures.Contains(DeviceFeature.DisplayLines)) {
				// The display state is queried only when DisplayLines is currently offered, so
				// devices without that feature never receive this command.
				GetDisplayConfigCmdResult result =
					await ee31.GetDisplayWindowConfigAsync();

				// A failed query leaves DisplayLines in place; the feature is removed only when
				// the device answers successfully and reports the display window as inactive.
				if ((result.Code == EECmdResultCode.Success) && !result.Active) {
					// The caller's set is changed in place, so the removal is visible to whoever
					// passed it in and lasts for that set's lifetime.
					availableFeatures.Remove(DeviceFeature.DisplayLines);
				}
			}
		}

		/// <inheritdoc/>
		public override IReadOnlyCollection<byte> RequestOutputIds(
			IEnumerable<MVCode> supportedMeasurands) =>
			[1, 2, 3, 4];
	} // eo class AVS701
} // eo QuaviTra/NetStd/Devices/Configuration
