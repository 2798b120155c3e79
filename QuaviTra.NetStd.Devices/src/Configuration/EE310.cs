/*
 * Describes one transmitter model for the device layer: the bootloader hardware code and its
 * display text, serial baud rates, default measurand ranges, its feature set, probe data, working
 * pressure and slave firmware entries. EE360 derives from it and reuses all members it does not
 * override. HideFeatureAsync prunes a feature set the caller passes in, and it may query the
 * device once through the EE31 protocol object. GetCustomDeviceName and HideFeatureAsync apply the
 * same test to the measurand list: it must be non-empty and hold only Humidity-class codes.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices.Configuration
{
	internal class EE310 : DeviceConfigurationBase, IHideableFeatures
	{
		/// <summary>
		/// Maps hardware code 20730 to text naming both this model and EE360. A new dictionary is
		/// built on every read, so a caller that edits the result changes nothing here.
		/// </summary>
		public override IDictionary<ushort, string> BootloaderHWCode
		{
			get
			{
				return new Dictionary<ushort, string>
				{
					[20730] = "EE310/EE360"
				};
			}
		}

		public override string ModelText
		{
			get
			{
				return "EE310";
			}
		}

		/// <summary>
		/// Five rates, 9600 to 76800, returned as a fresh array on every read.
		/// </summary>
		public override IReadOnlyCollection<int> ComBaudRates
		{
			get
			{
				return new[]
				{ 
					9600,
					19200,
					38400,
					57600,
					76800,
				};
			}
		}

		public override bool ComDoNotUpdatePortSettings
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Each measurand code gets a pair of limits that passes through MVCodeRangeFactory.Build,
		/// for example ActivityA_w 0 to 1 and RelativeHumidity 0 to 100. EE354 differs only in the
		/// lower limit of LowerOutputLimit and Pressure2, which is -100 there and -80 here.
		/// </summary>
		public override IReadOnlyDictionary<MVCode, Limit<double>> DefaultMVCodeRanges
		{
			get
			{
				return MVCodeRangeFactory.Build(new Dictionary<MVCode, Limit<double>>
				{
					[MVCode.FrostPointTemperature] = new Limit<double>(-80, 250),
					[MVCode.RelativeHumidity] = new Limit<double>(0, 100),
					[MVCode.ElectricCurrent] = new Limit<double>(0, 10000),
					[MVCode.LowerOutputLimit] = new Limit<double>(-80, 200),
					[MVCode.UpperOutputLimit] = new Limit<double>(-80, 200),
					[MVCode.UpperOutputValue] = new Limit<double>(0, 5000),
					[MVCode.FrostPointAndFrostPointTemperature] = new Limit<double>(0, 10_000),
					[MVCode.RelativeHumidityAndFrostPointTemperature] = new Limit<double>(0, 10_000),
					[MVCode.Pressure2] = new Limit<double>(-80, 200),
					[MVCode.MixingRatio] = new Limit<double>(0, 100_000),
					[MVCode.MolarConcentration] = new Limit<double>(0, 200_000),
					[MVCode.ActivityA_w] = new Limit<double>(0, 1),
					[MVCode.T80] = new Limit<double>(0, 100),
				});
			}
		}

		/// <summary>
		/// Adds five features to the base set. HideFeatureAsync can later strip some of them from
		/// the set the caller holds.
		/// </summary>
		public override HashSet<DeviceFeature> DefaultFeatures
		{
			get
			{
				return base.DefaultFeatures.Append(
					DeviceFeature.CustomerCalibration,
					DeviceFeature.FactorySettings,
					DeviceFeature.ImportExport,
					DeviceFeature.LiveValues,
					DeviceFeature.UserText
					);
			}
		}

		public override bool DisplayEnableBackLightSwitch
		{
			get
			{
				return false;
			}
		}

		public override bool EnableAnalogOutputModeSelection
		{
			get
			{
				return true;
			}
		}

		public override bool ShareAnalogOutputMode
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// ModelText is virtual, so EE360 gets "EE360-M3T24" from this same code. For example, a
		/// list with only Humidity-class codes gives "EE310-M3T24", while a list with any other
		/// class, or an empty list, gives plain "EE310".
		/// </summary>
		public override string GetCustomDeviceName(IEnumerable<MVCode> supportedMeasurands)
		{
			// Any with a predicate returns false on an empty sequence. Without this guard, an
			// empty list would pass the inner test and get the suffix.
			if (supportedMeasurands.Any())
			{
				if (!supportedMeasurands.Any(x => MVEnumerator.GetClass(x) != MVClass.Humidity))
				{
					return ModelText + "-M3T24";
				}
			}

			return ModelText;
		}

		/// <summary>
		/// Works only by changing the set it is given, and returns no value. The three checks do
		/// not depend on each other, and only the second one talks to the device.
		/// </summary>
		public virtual async Task HideFeatureAsync(HashSet<DeviceFeature> availableFeatures, IEE31Protocol ee31, IEnumerable<MVCode> supportedMeasurands)
		{
			// Log download stays available only while DisplayLines is also present.
			if (availableFeatures.Contains(DeviceFeature.LogDataDownload) && !availableFeatures.Contains(DeviceFeature.DisplayLines))
			{
				availableFeatures.Remove(DeviceFeature.LogDataDownload);
			}

			if (availableFeatures.Contains(DeviceFeature.CustomerInterfaceSettings))
			{
				// The feature is removed only when the call returns Success and ModuleState equals
				// 1. A failed call or a null ModuleState leaves the feature in place.
				var res = await ee31.GetCommunicationParamsAsync();
				if (res.Code == EECmdResultCode.Success)
				{
					if (res.ModuleState is not null)
					{
						if (res.ModuleState == 1)
						{
							availableFeatures.Remove(DeviceFeature.CustomerInterfaceSettings);
						}
					}
				}
			}

			// Same humidity-only rule as GetCustomDeviceName. HashSet.Remove returns false for an
			// absent item, so these calls need no Contains check.
			if (supportedMeasurands.Any())
			{
				if (!supportedMeasurands.Any(x => MVEnumerator.GetClass(x) != MVClass.Humidity))
				{
					availableFeatures.Remove(DeviceFeature.WorkingPressure);
					availableFeatures.Remove(DeviceFeature.WaterContentParams);
					availableFeatures.Remove(DeviceFeature.SensingElement);
				}
			}
		}

		/// <summary>
		/// Always output IDs 1 to 4, whatever measurands are passed.
		/// </summary>
		public override IReadOnlyCollection<byte> RequestOutputIds(IEnumerable<MVCode> supportedMeasurands)
		{
			return new byte[] { 1, 2, 3, 4 };
		}

		/// <summary>
		/// Values are resource key names produced by nameof, not resolved text, and only outputs 3
		/// and 4 have an entry.
		/// </summary>
		public override IReadOnlyDictionary<int, string> OutputDescriptionResource { get; } = new Dictionary<int,string>
		{
			{ 3, nameof(AppResources.relayOut_Description_Alarm1) },
			{ 4, nameof(AppResources.relayOut_Description_Alarm2) },
		};

		/// <summary>
		/// Two groups of writable probe values: four HMC values and three Pt100 values. Only the
		/// first value of each group carries a heading key; the rest pass an empty string.
		/// </summary>
		public override SensingElement SensingElement { get; } = new SensingElement
		{
			DataGroupConfiguration = new[]
			{
				new SensingElementDataGroup
				{
					Type = SensingElementDataGroupType.SensingElementDataHMC,
					HideLabel = true,
					Values = new[]
					{
						new SensingElementData(nameof(AppResources.sensingelement_heading_RH_SensingElementData))
						{
							Type = SensingElementDataType.C76pF,
							ReadOnly = false
						},
						new SensingElementData(string.Empty)
						{
							Type = SensingElementDataType.FKppm,
							ReadOnly = false
						},
						new SensingElementData(string.Empty)
						{
							Type = SensingElementDataType.COffset,
							ReadOnly = false
						},
						new SensingElementData(string.Empty)
						{
							Type = SensingElementDataType.CGain,
							ReadOnly = false
						},
					}
				},
				new SensingElementDataGroup
				{
					Type = SensingElementDataGroupType.SensingElementDataPt100,
					HideLabel = true,
					Values = new ISensingElementData[]
					{
						new SensingElementData(nameof(AppResources.sensingelement_heading_T_SensingElementData))
						{
							Type = SensingElementDataType.R0Ohm,
							ReadOnly = false
						},
						new SensingElementData(string.Empty)
						{
							Type = SensingElementDataType.TKppm,
							ReadOnly = false
						},
						new SensingElementData(string.Empty)
						{
							Type = SensingElementDataType.ROffset,
							ReadOnly = false
						},
					}
				},
			}           
		};

		/// <summary>
		/// An auto-property initializer, so one instance is created per configuration object and
		/// shared across reads, unlike the getters above.
		/// </summary>
		public override WorkingPressure WorkingPressure { get; } = new WorkingPressure(0, 20000);

		public override EthernetSettings EthernetSettings { get; } = new EthernetSettings();

		/// <summary>
		/// Unlike OutputDescriptionResource, these entries hold the resource values read once when
		/// the object is constructed, not key names.
		/// </summary>
		public override IReadOnlyDictionary<DeviceFeature, string> FeatureCustomLabel { get; } = new Dictionary<DeviceFeature, string>
		{
			{ DeviceFeature.SensingElement, AppResources.FeatureLabel_ProbeReplacement },
			{ DeviceFeature.CustomerInterfaceSettings, AppResources.FeatureLabel_ModbusSettings }
		};

		public override LogDataDownload LogData { get; } = new LogDataDownload();

		/// <summary>
		/// Two slave firmware entries, numbered 1 and 2, each tied through Requires to the feature
		/// named with it.
		/// </summary>
		public override SlaveFirmwareVersions SlaveFirmwareVersions { get; } = new SlaveFirmwareVersions
		{
			Definitions = new[]
			{
				new SlaveFirmwareVersionDefinition(1, true, nameof(AppResources.FirmwareRevSlave_Display), Requires: DeviceFeature.DisplayLines),
				new SlaveFirmwareVersionDefinition(2, true, nameof(AppResources.FirmwareRevSlave_Ethernet), Requires:DeviceFeature.EthernetSettings),
			},
		};

	}
}
