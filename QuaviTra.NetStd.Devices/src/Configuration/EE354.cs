/*
 * Describes a Modbus model whose ModelText is "3540" while GetCustomDeviceName always returns
 * "EE354". The get-only properties AnalogOutputFallback, CmdConverters, SelfAdjustments and
 * WorkingPressure are filled once, in the constructor. CmdConverters flags commands 51 and 52 as
 * unsupported, caps commands 52 and 103 at 12 parameters, and gives command 103 a table from EE31
 * index to measurand code, with a separate code for US units. The range getters differ from EE310
 * in a few lower limits, and this model adds a set of limit measurands and a fixed range-check
 * mode.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.Features.Outputs;
using System.Collections;
using System.Collections.Generic;

namespace QuaviTra.NetStd.Devices.Configuration
{
	internal class EE354 : DeviceConfigurationBase
	{
		/// <summary>
		/// Get-only, so it can be assigned only in the constructor below.
		/// </summary>
		public override IAnalogOutputFallback AnalogOutputFallback { get; }

		/// <summary>
		/// Maps hardware code 48879 to text naming both EE354 and EE364; a new dictionary is built
		/// per read.
		/// </summary>
		public override IDictionary<ushort, string> BootloaderHWCode
		{
			get
			{
				return new Dictionary<ushort, string>
				{
					[48879] = "EE354/EE364"
				};
			}
		}

		/// <summary>
		/// Three rates, 9600 to 38400.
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
				};
			}
		}

		public override BusProtocolType CustomerBusProtocol
		{
			get
			{
				return BusProtocolType.Modbus;
			}
		}

		/// <summary>
		/// Adds offset-only customer calibration where EE310 adds full calibration, and adds no
		/// UserText.
		/// </summary>
		public override HashSet<DeviceFeature> DefaultFeatures
		{
			get
			{
				return base.DefaultFeatures.Append(
					DeviceFeature.CustomerCalibrationOffsetOnly,
					DeviceFeature.FactorySettings,
					DeviceFeature.ImportExport,
					DeviceFeature.LiveValues
				);
			}
		}

		/// <summary>
		/// LowerOutputLimit and Pressure2 start at -100 here; the other entries match EE310.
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
					[MVCode.LowerOutputLimit] = new Limit<double>(-100, 200),
					[MVCode.UpperOutputLimit] = new Limit<double>(-80, 200),
					[MVCode.UpperOutputValue] = new Limit<double>(0, 5000),
					[MVCode.FrostPointAndFrostPointTemperature] = new Limit<double>(0, 10000),
					[MVCode.RelativeHumidityAndFrostPointTemperature] = new Limit<double>(0, 10000),
					[MVCode.Pressure2] = new Limit<double>(-100, 200),
					[MVCode.MixingRatio] = new Limit<double>(0, 100_000),
					[MVCode.MolarConcentration] = new Limit<double>(0, 200_000),
					[MVCode.ActivityA_w] = new Limit<double>(0, 1),
					[MVCode.T80] = new Limit<double>(0, 100),
				});
			}
		}

		/// <summary>
		/// Ten codes, including the US variants. The first five are the same codes that
		/// LimitOutputMVCodes returns.
		/// </summary>
		public override IReadOnlyCollection<MVCode> LimitMeasurands
		{
			get
			{
				return new[]
				{
					MVCode.LowerOutputLimit,
					MVCode.LowerOutputLimitUS,
					MVCode.Pressure2,
					MVCode.Pressure2US,
					MVCode.MolarConcentration,
					MVCode.FrostPointTemperature,
					MVCode.FrostPointTemperatureUS,
					MVCode.RelativeHumidity,
					MVCode.ElectricCurrent,
					MVCode.ElectricCurrentUS,
				};
			}
		}

		public override IReadOnlyCollection<MVCode> LimitOutputMVCodes
		{
			get
			{
				return new[]
				{
					MVCode.LowerOutputLimit,
					MVCode.LowerOutputLimitUS,
					MVCode.Pressure2,
					MVCode.Pressure2US,
					MVCode.MolarConcentration,
				};
			}
		}

		public override string ModelText
		{
			get
			{
				return "3540";
			}
		}

		public override SelfAdjustments SelfAdjustments { get; }

		public override WorkingPressure WorkingPressure { get; }

		public override IEECmdConverters CmdConverters { get; }

		/// <summary>
		/// Ignores its argument and never uses ModelText.
		/// </summary>
		public override string GetCustomDeviceName(IEnumerable<MVCode> supportedMeasurands)
		{
			return "EE354";
		}

		/// <summary>
		/// probeDiscovery is not read. Both flags are combined with a bitwise OR, and the warning
		/// text is read from AppResources on each call.
		/// </summary>
		public override void GetOutputMeasurementRangeCheck(
			bool probeDiscovery,
			out CheckOutputMeasurementRangeMode mode,
			out string warningText
			)
		{
			mode = CheckOutputMeasurementRangeMode.Check | CheckOutputMeasurementRangeMode.Warn;
			warningText = AppResources.analogOutput_RangeWarning;
		}

		/// <summary>
		/// Only output 2 is requested.
		/// </summary>
		public override IReadOnlyCollection<byte> RequestOutputIds(IEnumerable<MVCode> supportedMeasurands)
		{
			return new byte[] { 2 };
		}

		public EE354()
		{
			AnalogOutputFallback = new AnalogOutputFallback2(null, 1);

			// Command 103's table holds exactly 12 entries, for indices 0 to 8, 13, 14 and 17,
			// which matches its MaxParams of 12. Indices 9 to 12, 15 and 16 have no entry.
			// RelativeHumidity, ActivityA_w, MixingRatio and MolarConcentration reuse the same
			// code for US units.
			CmdConverters = new EECmdConverters
			{
				UseMVCodeInsteadOfEE31Index = false,
				CmdSpecialTreatments = new Dictionary<byte, CmdSpecialTreatment>
				{
					[51] = new CmdSpecialTreatment
					{
						Unsupported = true
					},

					[52] = new CmdSpecialTreatment
					{
						Unsupported = true,
						MaxParams = 12
					},

					[103] = new CmdSpecialTreatment
					{
						MaxParams = 12
					},
				},
				CfgMVCodeTranslations = new Dictionary<byte, IList<MVCodeTranslationData>>
				{
					{
						103,
						new List<MVCodeTranslationData>(12)
						{
							new MVCodeTranslationData { EE31Index = 0, MVCode = MVCode.FrostPointTemperature, MVCodeUS = MVCode.FrostPointTemperatureUS },
							new MVCodeTranslationData { EE31Index = 1, MVCode = MVCode.RelativeHumidity, MVCodeUS = MVCode.RelativeHumidity },
							new MVCodeTranslationData { EE31Index = 2, MVCode = MVCode.ElectricCurrent, MVCodeUS = MVCode.ElectricCurrentUS },
							new MVCodeTranslationData { EE31Index = 3, MVCode = MVCode.LowerOutputLimit, MVCodeUS = MVCode.LowerOutputLimitUS },
							new MVCodeTranslationData { EE31Index = 4, MVCode = MVCode.UpperOutputLimit, MVCodeUS = MVCode.UpperOutputLimitUS },
							new MVCodeTranslationData { EE31Index = 5, MVCode = MVCode.UpperOutputValue, MVCodeUS = MVCode.UpperOutputValueUS },
							new MVCodeTranslationData { EE31Index = 6, MVCode = MVCode.FrostPointAndFrostPointTemperature, MVCodeUS = MVCode.FrostPointAndFrostPointTemperatureUS },
							new MVCodeTranslationData { EE31Index = 7, MVCode = MVCode.RelativeHumidityAndFrostPointTemperature, MVCodeUS = MVCode.RelativeHumidityAndFrostPointTemperatureUS },
							new MVCodeTranslationData { EE31Index = 8, MVCode = MVCode.Pressure2, MVCodeUS = MVCode.Pressure2US },
							new MVCodeTranslationData { EE31Index = 13, MVCode = MVCode.ActivityA_w, MVCodeUS = MVCode.ActivityA_w },
							new MVCodeTranslationData { EE31Index = 14, MVCode = MVCode.MixingRatio, MVCodeUS = MVCode.MixingRatio },
							new MVCodeTranslationData { EE31Index = 17, MVCode = MVCode.MolarConcentration, MVCodeUS = MVCode.MolarConcentration },
						}
					},
				}
			};

			// One adjustment, keyed by the FrostpointTemperature class. It writes with
			// CalibrationTDewPoint, reads with command 107, and uses offset address 437, gain
			// address 433 and date address 0x01DB. Its MVCode is LowerOutputLimit.
			SelfAdjustments = new SelfAdjustments
			{
				Adjustments = new Dictionary<MVClass, ISelfAdjustment>
				{
					[MVClass.FrostpointTemperature] = new SelfAdjustment
					{
						CmdWrite = CmdReadWrite.CalibrationTDewPoint,
						MVCode = MVCode.LowerOutputLimit,
						CmdRead = 107,
						AddressOffset = 437,
						AddressGain = 433,
						AddressDate = 0x01DB,
						SupportsCmd63Reset = true,
						UseGlobalReset = true,
						FailureMessageResource = nameof(AppResources.Calibration_Failure_DewPoint)
					}
				}
			};

			// Ranges from 0 to 400000, twenty times the 20000 upper limit in EE310.
			WorkingPressure = new WorkingPressure(0, 400000);
		}
	}
}
