using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Authentication;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.NetStd.Devices.Configuration
{
	/// <summary>
	/// Holds device configuration for the HTP501 / HTP511 / MOP301 / MOP511, based on PCS10-V3x3094, PCS10-V3x3097.
	/// </summary>
	internal class HTP501 : DeviceConfigurationBase
	{
		/// <inheritdoc />
		public override IDictionary<ushort, string> BootloaderHWCode => new Dictionary<ushort, string>
			{
				{ 58117, "HTP501/MOP301" },
			};

		/// <inheritdoc />
		public override IReadOnlyCollection<int> ComBaudRates => new[] { 9600, 19200, 38400, 57600, 76800, 115200 };

		/// <inheritdoc />
		public override IReadOnlyDictionary<MVCode, Limit<double>> DefaultMVCodeRanges
			=> MVCodeRangeFactory.Build(new Dictionary<MVCode, Limit<double>>
				{
					{ MVCode.T, new Limit<double>(-70, 200) },
					{ MVCode.Hctx, new Limit<double>(0, 100) },
				});

		/// <inheritdoc />
		public override HashSet<DeviceFeature> DefaultFeatures
			=> base.DefaultFeatures.Append(
				DeviceFeature.CustomerCalibration,
				DeviceFeature.FactorySettings,
				DeviceFeature.ImportExport,
				DeviceFeature.LiveValues,
				DeviceFeature.UserText);

		/// <inheritdoc />
		public override CustomModbusMap CustomModbusMap { get; } = new CustomModbusMap();

		/// <inheritdoc />
		public override string ModelText => nameof(DeviceType.HTP501);

		/// <inheritdoc />
		public override bool CheckRoles(DeviceFeature feature, HashSet<Authentication.PCS10Role> roles) => feature != DeviceFeature.SensingElement || roles.IsElevated(Authentication.PCS10Role.EEUser);

		/// <inheritdoc />
		public override SensingElement SensingElement { get; } = new SensingElement
			{
				DataGroupConfiguration = new SensingElementDataGroup[]
					{
						new SensingElementDataGroup
							{
								// The layout has one data group, and its label is hidden. Its four
								// values form two pairs. In each pair, the first entry is named by
								// a heading resource and the second has an empty name, so the
								// second adds no heading of its own.
								Type = SensingElementDataGroupType.SensingElementDataHMC,
								HideLabel = true,
								Values = new[]
									{
										new SensingElementData(nameof(AppResources.sensingelement_heading_RH_SensingElementData))
											{
												// All four entries set ReadOnly to true, and none is
												// given a limit or any other setting here. The Type
												// values are used as they stand.
												Type = SensingElementDataType.C76pF,
												ReadOnly = true,
											},
										new SensingElementData(string.Empty)
											{
												Type = SensingElementDataType.FKppm,
												ReadOnly = true,
											},
										new SensingElementData(nameof(AppResources.sensingelement_heading_T_SensingElementData))
											{
												Type = SensingElementDataType.R0Ohm,
												ReadOnly = true,
											},
										new SensingElementData(string.Empty)
											{
												Type = SensingElementDataType.TKppm,
												ReadOnly = true,
											},
									},
							},
					},
			};

		/// <inheritdoc />
		public override StatusInformation StatusInformation { get; } = new StatusInformation
			{
				ModbusStatusRegister = 601,
				StatusCodeToStringResources = new Dictionary<int, (int id, StatusInformationType severity, string messageResId, string infoResId)>
				{
					{ 1,    (0,  StatusInformationType.Error,   AppResources.DeviceStatus_Error_HardwareTSensing, AppResources.DeviceStatus_Info_ReturnToService) },
					{ 2,    (1,  StatusInformationType.Error,   AppResources.DeviceStatus_Error_ShortCircuitTSensing, AppResources.DeviceStatus_Info_CleanOrReturn) },
					{ 4,    (2,  StatusInformationType.Error,   AppResources.DeviceStatus_Error_OpenLoopTSensing, AppResources.DeviceStatus_Info_ReturnToService) },
					{ 8,    (3,  StatusInformationType.Error,   AppResources.DeviceStatus_Error_ShortCircuitRH, AppResources.DeviceStatus_Info_CleanOrReturn) },
					{ 16,   (4,  StatusInformationType.Error,   AppResources.DeviceStatus_Error_OpenLoopRH, AppResources.DeviceStatus_Info_CleanOrReturn) },
					{ 32,   (5,  StatusInformationType.Warning, AppResources.DeviceStatus_Warning_PollutedRH, AppResources.DeviceStatus_Info_CleanHead) },
					{ 64,   (6,  StatusInformationType.Warning, AppResources.DeviceStatus_Warning_TLow, AppResources.DeviceStatus_Info_ObserveLow) },
					{ 128,  (7,  StatusInformationType.Warning, AppResources.DeviceStatus_Warning_THigh, AppResources.DeviceStatus_Info_ObserveHigh) },
					{ 256,  (8,  StatusInformationType.Error,   AppResources.DeviceStatus_Error_TSensingDefective, AppResources.DeviceStatus_Info_ReturnToService) },
					{ 512,  (9,  StatusInformationType.Warning, AppResources.DeviceStatus_Warning_RHLow, AppResources.DeviceStatus_Info_ObserveLow) },
					{ 1024, (10, StatusInformationType.Warning, AppResources.DeviceStatus_Warning_RHHigh, AppResources.DeviceStatus_Info_ObserveHigh) },
					{ 2048, (11, StatusInformationType.Error,   AppResources.DeviceStatus_Error_RHDefective, AppResources.DeviceStatus_Info_ReturnToService) },
					{ 4096, (12, StatusInformationType.Error,   AppResources.DeviceStatus_Error_HardwareRH, AppResources.DeviceStatus_Info_ReturnToService) },
				},
				StatusCodeToEE31Error = new Dictionary<int, (byte MainNr, ErrorSeverity Severity, ushort? Nr)>
				{
					{ 1,    (6, ErrorSeverity.Warning, null) },
					{ 2,    (12, ErrorSeverity.Error, 1) },
					{ 4,    (12, ErrorSeverity.Error, 2) },
					{ 8,    (20, ErrorSeverity.Error, 1) },
					{ 16,   (20, ErrorSeverity.Error, 2) },
					{ 32,   (3, ErrorSeverity.Error, null) },
					{ 64,   (7, ErrorSeverity.Warning, 1) },
					{ 128,  (7, ErrorSeverity.Warning, 2) },
					{ 256,  (7, ErrorSeverity.Warning, 3) },
					{ 512,  (9, ErrorSeverity.Warning, 1) },
					{ 1024, (9, ErrorSeverity.Warning, 2) },
					{ 2048, (9, ErrorSeverity.Warning, 3) },
					{ 4096, (8, ErrorSeverity.Error, null) },
				},
			};

		/// <inheritdoc />
		public override WorkingPressure WorkingPressure { get; } = new WorkingPressure(0, 20000);
	}
}
