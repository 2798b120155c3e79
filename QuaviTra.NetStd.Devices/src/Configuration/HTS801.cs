/*
 * Describes the HTS801 device on top of EE310: fixed model data, such as baud rates and
 * limit-output measurands, plus per-feature descriptors like condensation guard limits,
 * calibration tables, output simulation indices, sensing element groups and slave module
 * definitions. HideFeatureAsync lets the base class remove features first. It then queries the
 * device's mode configuration to choose between heating mode settings and condensation guard. It
 * also drops the custom Modbus map and low humidity operation when their preconditions fail. Error
 * code 0x0B is raised to Error severity, and only the sensing element feature needs an elevated
 * role.
 */
using QuaviTra.Downloader.DeviceFirmware;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Authentication;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.Features.EventLog;
using QuaviTra.NetStd.Devices.Features.Histograms;
using QuaviTra.NetStd.Devices.Features.MultiPointCalibration;

namespace QuaviTra.NetStd.Devices.Configuration;

internal class HTS801 : EE310, ICustomDeviceErrorMapping
{
	/// <summary>
	/// A new dictionary is built on every read, mapping bootloader hardware code 0x801 to the model
	/// text.
	/// </summary>
	public override IDictionary<ushort, string> BootloaderHWCode
	{
		get
		{
			Dictionary<ushort, string> result = new Dictionary<ushort, string>();
			result[0x801] = ModelText;
			return result;
		}
	}

	public override string CalibrationWarningMessage
	{
		get { return AppResources.CalibrationWarning_HTS801; }
	}

	public override string ModelText
	{
		get { return "HTS801"; }
	}

	public override IReadOnlyCollection<int> ComBaudRates
	{
		// A new array is returned on each read, so callers never share one instance.
		get { return new[] { 9600, 19200, 38400, 57600, 76800, 115200 }; }
	}

	public override IReadOnlyCollection<MVCode> LimitOutputMVCodes
	{
		// Several entries are integer casts rather than named MVCode members and are kept as they
		// stand.
		get { return new MVCode[] { MVCode.RHumidity, MVCode.XPercent2, MVCode.T_AF_CT_C, (MVCode)51, (MVCode)52, (MVCode)53, (MVCode)54, (MVCode)55, (MVCode)56, (MVCode)57, (MVCode)60, (MVCode)61, (MVCode)62, (MVCode)63, (MVCode)65, (MVCode)66 }; }
	}

	public override bool ShareAnalogOutputMode
	{
		get { return false; }
	}

	public override async Task HideFeatureAsync(HashSet<DeviceFeature> availableFeatures, IEE31Protocol ee31, IEnumerable<MVCode> supportedMeasurands)
	{
		// The base pruning runs first, so the checks below see the features that remain after it.
		await base.HideFeatureAsync(availableFeatures, ee31, supportedMeasurands);
		// Defaults for when neither query reports a nonzero byte: heating settings hidden,
		// condensation guard kept.
		bool heatingModeSettings = false;
		bool condensationGuard = true;
		{
			// A failed read is treated like a zero byte, meaning the feature is off, and does not
			// throw.
			var cmd = await ee31.GetModeConfAsync(new GetModeConfCmdParams(0x04));
			if (cmd.Code == EECmdResultCode.Success && cmd.Value.Byte != 0)
			{
				heatingModeSettings = true;
				condensationGuard = false;
			}

			// Index 0x05 is only read when 0x04 did not enable heating. For example, 0x04 returns
			// 0 and 0x05 returns 1, so heating is shown and condensation guard is hidden.
			if (!heatingModeSettings)
			{
				cmd = await ee31.GetModeConfAsync(new GetModeConfCmdParams(0x05));
				if (cmd.Code == EECmdResultCode.Success && cmd.Value.Byte != 0)
				{
					heatingModeSettings = true;
					condensationGuard = false;
				}
			}
		}

		// The two flags always hold opposite values, so exactly one of the two features is
		// removed.
		if (!heatingModeSettings)
		{
			availableFeatures.Remove(DeviceFeature.HeatingModeSettings);
		}

		if (!condensationGuard)
		{
			availableFeatures.Remove(DeviceFeature.CondensationGuard);
		}

		// The custom Modbus map survives only if customer interface settings or Ethernet settings
		// remain available.
		if (!availableFeatures.Contains(DeviceFeature.CustomerInterfaceSettings) &&
			!availableFeatures.Contains(DeviceFeature.EthernetSettings) &&
			availableFeatures.Contains(DeviceFeature.CustomModbusMap))
		{
			availableFeatures.Remove(DeviceFeature.CustomModbusMap);
		}
		
		if (availableFeatures.Contains(DeviceFeature.LowHumidityOperation))
		{
			uint major = 0, minor = 0, patch = 0;
			// The coded firmware revision is split so that it can be compared as major and minor.
			VersionFormat.SplitFirmwareVersionCoded(_firmwareRev, out major, out minor, out patch);
			// Firmware below 1.1 loses the feature: 1.0.9 and 0.5.0 are removed, while 1.1.0 and
			// 2.0.0 are kept.
			if (major < 1 || (major == 1 && minor < 1))
			{
				availableFeatures.Remove(DeviceFeature.LowHumidityOperation);
			}
		}
	}

	public void MapDeviceError(Communication.Protocol.Commands.DeviceErrorItem deviceError, out string customDescriptionResourceName)
	{
		// Null means no custom description is supplied for any error code.
		customDescriptionResourceName = null;
		// Only code 0x0B is changed; its severity is overwritten in place on the passed item.
		if (deviceError.ErrorCode == 0x0B)
		{
			deviceError.Severity = (byte)ErrorSeverity.Error;
		}
	}
	
	public override bool CheckRoles(DeviceFeature feature, HashSet<PCS10Role> roles)
	{
		// Only the sensing element requires EEUser or higher; every other feature passes.
		switch (feature)
		{
			case DeviceFeature.SensingElement:
				return roles.IsElevated(PCS10Role.EEUser);

			default:
				return true;
		}
	}

	public override AnalogOutOverride AnalogOutOverrides { get; } = new AnalogOutOverride() { };

	public override AutomaticReCovery AutomaticReCovery { get; } = new AutomaticReCovery()
	{
	};

	/// <summary>
	/// The set-point limit covers 70 to 100.
	/// </summary>
	public override CondensationGuard CondensationGuard { get; } = new CondensationGuard
	{
		SetPointLimit = new Limit<float>(70, 100),
		IntervalLimit = new Limit<TimeSpan>(TimeSpan.FromSeconds(0), TimeSpan.FromMinutes(3600)), //0..3600 min
	};

	public override CustomModbusMap CustomModbusMap { get; } = new CustomModbusMap() { };

	public override EventLogFeature EventLog { get; } = new EventLogFeature() { };

	/// <summary>
	/// Customer interface settings are shown under the Modbus settings label.
	/// </summary>
	public override IReadOnlyDictionary<DeviceFeature, string> FeatureCustomLabel { get; } = new Dictionary<DeviceFeature, string>()
	{
		{ DeviceFeature.CustomerInterfaceSettings, AppResources.FeatureLabel_ModbusSettings },
	};

	public override IReadOnlyCollection<HeatingMode> HeatingModes { get; } = new HeatingMode[]
	{
		new HeatingMode()
		{
			// A single heating mode is offered, the probe type, tied to index 137.
			Mode = HeatingType.Probe,
			EE31_0xD5_Idx = 137,
		},
	};
	public override HistogramFeature Histogram { get; } = new HistogramFeature()
	{
	};

	public override LowHumidityOperation LowHumidityOperation { get; } = new LowHumidityOperation()
	{
	};
	
	public override MultiPointCalibrationFeature MultiPointCalibration { get; } = new MultiPointCalibrationFeature()
	{
		Tables = new IMultiPointCalibrationTable[]
		{
			new MultiPointCalibrationTable()
			{
				// Each table allows 10 points; the XPercent2 and AW tables are marked as derived
				// from RHumidity.
				Measurand = MVCode.T_AF_CT_C,
				MaxEntries = 10, //Spec: Max 10 points
			},
			new MultiPointCalibrationTable()
			{
				Measurand = MVCode.RHumidity,
				MaxEntries = 10, //Spec: Max 10 points
			},
			new MultiPointCalibrationTable()
			{
				Measurand = MVCode.XPercent2,
				MaxEntries = 10, //Spec: Max 10 points
				DerivedFromMeasurand = MVCode.RHumidity
			},
			new MultiPointCalibrationTable()
			{
				Measurand = MVCode.AW,
				MaxEntries = 10, //Spec: Max 10 points
				DerivedFromMeasurand = MVCode.RHumidity
			},
		},
	};

	/// <summary>
	/// Simulation duration is written at index 13000 and capped at 5999 s. Temperature and humidity
	/// overrides use indices 13002 and 13001.
	/// </summary>
	public override OutputSimulation OutputSimulation { get; } = new OutputSimulation()
	{
		DurationIndex = 13000,
		MaxDurationSec = 5999,
		MeasurandOverrides = new IMeasurandOverride[]
			{
				new MeasurandOverride(MVCode.T_AF_CT_C, 13002)
				{
					// Temperature allows only its own unit, while the humidity override can switch
					// to XPercent2.
					AvailableUnits = new[] { MVCode.T_AF_CT_C },
					SelectedUnit = MVCode.T_AF_CT_C,
				},
				new MeasurandOverride(MVCode.RHumidity, 13001)
				{
					AvailableUnits = new[] { MVCode.RHumidity, MVCode.XPercent2 },
					SelectedUnit = MVCode.RHumidity,
				},
			}
	};

	public override SensingElement SensingElement { get; } = new SensingElement()
	{
		DataGroupConfiguration = new List<SensingElementDataGroup>()
		{
			new SensingElementDataGroup()
			{
				// The first group sets neither CmdD5IndexCheck nor SensorNr, unlike the Pt1000
				// group below.
				Type = SensingElementDataGroupType.SensingElementDataHMC,
				Values = new SensingElementData[]
				{
					new SensingElementData("sensingelement_heading_RH_SensingElementDataHMC")
					{
						// Only the first humidity entry and the first temperature entry carry a
						// heading resource name; the others pass null.
						Type = SensingElementDataType.C76pF,
						ReadOnly = false,
					},
					new SensingElementData((string)null)
					{
						Type = SensingElementDataType.FKppm,
						ReadOnly = false,
					},
					new SensingElementData((string)null)
					{
						Type = SensingElementDataType.COffset,
						ReadOnly = false,
					},
					new SensingElementData((string)null)
					{
						Type = SensingElementDataType.CGain,
						ReadOnly = false,
					},
					new SensingElementData("sensingelement_heading_T_SensingElementDataHMC")
					{
						Type = SensingElementDataType.R0Ohm,
						ReadOnly = false,
					},
					new SensingElementData((string)null)
					{
						Type = SensingElementDataType.TKppm,
						ReadOnly = false,
					},
					new SensingElementData((string)null)
					{
						Type = SensingElementDataType.ROffset,
						ReadOnly = false,
					},
				},
			},
			new SensingElementDataGroup()
			{
				CmdD5IndexCheck = 5,
				SensorNr = 2,
				Type = SensingElementDataGroupType.SensingElementDataPt1000,
				Values = new SensingElementData[]
				{
					new SensingElementData((string)null)
					{
						// This group checks index 5 and targets sensor 2, holding only R0Ohm and
						// TKppm.
						Type = SensingElementDataType.R0Ohm,
						ReadOnly = false,
					},
					new SensingElementData((string)null)
					{
						Type = SensingElementDataType.TKppm,
						ReadOnly = false,
					},
				},
			},
		},
	};

	/// <summary>
	/// The ARC entry shares module 2 with Ethernet and lists Ethernet settings as a second feature.
	/// </summary>
	public override SlaveFirmwareVersions SlaveFirmwareVersions { get; } = new SlaveFirmwareVersions()
	{
		Definitions = new SlaveFirmwareVersionDefinition[]
		{
			new SlaveFirmwareVersionDefinition(1, true, "FirmwareRevSlave_Display", DeviceFeature.DisplayLines),
			new SlaveFirmwareVersionDefinition(2, true, "FirmwareRevSlave_Ethernet", DeviceFeature.EthernetSettings),
			new SlaveFirmwareVersionDefinition(2, true, "FirmwareRevSlave_ARC", DeviceFeature.ARC, DeviceFeature.EthernetSettings),
		},
	};

	/// <summary>
	/// One serial number is required, for module 3, and it must not be empty.
	/// </summary>
	public override SlaveSerialNumbers SlaveSerialNumbers { get; } = new SlaveSerialNumbers
	{
		Definitions = new SlaveSerialNumberDefinition[]
		{
			new SlaveSerialNumberDefinition(
				Module: 3,
				IsOptional: false,
				ResourceName: "SerialNumberSlave_SmartProbe",
				MustBeNonEmpty: true,
				Requires: null),
		},
	};

	/// <summary>
	/// Working pressure is bounded from 0 to 300000.
	/// </summary>
	public override WorkingPressure WorkingPressure { get; } = new WorkingPressure(0, 300000);
}
