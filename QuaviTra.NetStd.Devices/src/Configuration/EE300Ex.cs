/*
 * Describes one device model: its firmware revision picks one of three command converter sets, and
 * a three-state variant flag shapes the naming, filtering and output behaviour.
 * SetOptionalDeviceVariantAsync reads the analog output fallback of outputs 1 and 2 to set that
 * flag. GetCustomDeviceName, GetLimitedMeasurands, GetLimitedOutputDatapoints, HideFeatureAsync
 * and the two output flags all read it. Until that method has succeeded, the flag stays null and
 * each of those members takes its non-M3 path. The constructor builds every configuration object
 * once, and the getters only choose among them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.Features.Outputs;

namespace QuaviTra.NetStd.Devices.Configuration
{
	internal class EE300Ex : DeviceConfigurationBase, IHideableFeatures
	{
		/// <summary>
		/// Three states: null means not yet read or the read failed, true means M3 and false means
		/// any other variant. Only SetOptionalDeviceVariantAsync writes it.
		/// </summary>
		private bool? _isVariantM3;

		/// <summary>
		/// Both thresholds are compared with _firmwareRev in CmdConverters and
		/// GetLimitedOutputDatapoints.
		/// </summary>
		protected const uint _fwVersion104 = 1000004;
		protected const uint _fwVersion2110 = 2001010;

		public override IAnalogOutputFallback AnalogOutputFallback { get; }

		/// <summary>
		/// A new dictionary is built on each access, mapping bootloader hardware code 0xBABA to
		/// ModelText, which is "3001".
		/// </summary>
		public override IDictionary<ushort, string> BootloaderHWCode => new Dictionary<ushort, string>
		{
			{0xBABA , ModelText },
		};

		public override BusProtocolType CustomerBusProtocol => BusProtocolType.EE31Slave;

		/// <summary>
		/// The arms are tried in order and their ranges do not overlap. For example, a revision of
		/// 1000005 is above _fwVersion104 and below _fwVersion2110, so it gets
		/// CmdConvertersFromFw105.
		/// </summary>
		public override IEECmdConverters CmdConverters => _firmwareRev switch
		{
			<= _fwVersion104 => CmdConvertersUntilFw104,
			>= _fwVersion2110 => CmdConvertersFromFw2110,
			_ => CmdConvertersFromFw105,
		};

		public override HashSet<DeviceFeature> DefaultFeatures => base.DefaultFeatures
			.Append(
				DeviceFeature.CustomerCalibrationOnePoint,
				DeviceFeature.CustomerCalibrationTwoPoints,
				DeviceFeature.FactorySettings,
				DeviceFeature.ImportExport,
				DeviceFeature.LiveValues
			);

		/// <summary>
		/// Code 75 has a range here whatever the firmware, although only the converters for the
		/// newest firmware translate it.
		/// </summary>
		public override IReadOnlyDictionary<MVCode, Limit<double>> DefaultMVCodeRanges =>
			MVCodeRangeFactory.Build(
				new Dictionary<MVCode, Limit<double>>
				{
					{(MVCode)1, new Limit<double>(-80.0, 250.0)},
					{(MVCode)10, new Limit<double>(0.0, 100.0)},
					{(MVCode)50, new Limit<double>(0.0, 10000.0)},
					{(MVCode)52, new Limit<double>(-80.0, 200.0)},
					{(MVCode)54, new Limit<double>(-80.0, 200.0)},
					{(MVCode)56, new Limit<double>(0.0, 5000.0)},
					{(MVCode)60, new Limit<double>(0.0, 10000.0)},
					{(MVCode)62, new Limit<double>(0.0, 10000.0)},
					{(MVCode)65, new Limit<double>(-80.0, 200.0)},
					{(MVCode)70, new Limit<double>(0.0, 100000.0)},
					{(MVCode)67, new Limit<double>(0.0, 1.0)},
					{(MVCode)68, new Limit<double>(0.0, 100.0)},
					{(MVCode)75, new Limit<double>(0.0, 200000.0)}
				});

		public override string DeviceWarning => AppResources.DeviceWarning_EE300Ex;

		public override HumidityNoiseReduction MeasurementFilter { get; }

		public override string ModelText => "3001";

		public override bool OutputMinMaxReadOnly => true;

		/// <summary>
		/// A null flag compares unequal to false, so this is true only once the variant is known
		/// and is not M3.
		/// </summary>
		public override bool OutputsNeedDifferentMeasurands => _isVariantM3 == false;

		public override SelfAdjustments SelfAdjustments { get; }

		/// <summary>
		/// True only for a confirmed M3; both null and false give false.
		/// </summary>
		public override bool ShareAnalogOutputMeasurandUnit => _isVariantM3 == true;

		public override WaterContentParamsAB WaterContentParams { get; }

		public override WorkingPressure WorkingPressure { get; }

		/// <summary>
		/// The constructor sets all three; CmdConverters returns one of them.
		/// </summary>
		protected virtual IEECmdConverters CmdConvertersFromFw2110 { get; }
		protected virtual IEECmdConverters CmdConvertersFromFw105 { get; }
		protected virtual IEECmdConverters CmdConvertersUntilFw104 { get; }

		public override string GetCustomDeviceName(IEnumerable<MVCode> supportedMeasurands)
		{
			// A false flag gives the M1 name, true gives the M3 name and null gives the generic
			// name; supportedMeasurands does not affect the result.
			return _isVariantM3 == false
				? AppResources.deviceName_EE300Ex_M1
				: _isVariantM3 == true
					? AppResources.deviceName_EE300Ex_M3
					: AppResources.deviceName_EE300Ex;
		}

		public override List<MeasurementValue> GetLimitedMeasurands(List<MeasurementValue> availableMeasurements)
		{
			var supportedMeasurands = new MVCode[0];
			if (_isVariantM3 == true)
			{
				supportedMeasurands =
					new[]
					{
						(MVCode)1,
						(MVCode)2,
						(MVCode)4,
					};

				// The inner join keeps the order of availableMeasurements and drops any
				// measurement whose measurand is not 1, 2 or 4. Since the key array has no
				// duplicates, each kept measurement appears once.
				return availableMeasurements.Join(supportedMeasurands,
					x => x.DataPoint.Measurand,
					y => y,
					(x, y) => x
				).ToList();
			}
			// For a false or null flag, the caller's list instance is returned unfiltered.
			return availableMeasurements;
		}

		public override IEnumerable<IDataPointConfiguration> GetLimitedOutputDatapoints(IEnumerable<IDataPointConfiguration> availableDataPoints)
		{
			MVCode[] limitedCodes;
			// A null flag skips this branch and is limited by firmware like a non-M3 device.
			if (_isVariantM3 == true)
			{
				limitedCodes = new[] {
					(MVCode)1,
					(MVCode)2
				};
			}
			else if (_firmwareRev <= _fwVersion104)
			{
				// Firmware up to _fwVersion104 offers code 63 where later firmware offers 64. This
				// matches the US code for EE31 index 7 in the matching converter tables.
				limitedCodes = new[] {
					(MVCode)1,
					(MVCode)2,
					(MVCode)10,
					(MVCode)50,
					(MVCode)51,
					(MVCode)52,
					(MVCode)53,
					(MVCode)54,
					(MVCode)55,
					(MVCode)56,
					(MVCode)57,
					(MVCode)60,
					(MVCode)61,
					(MVCode)62,
					(MVCode)63,
					(MVCode)65,
					(MVCode)66,
					(MVCode)67,
					(MVCode)70,
				};
			}
			else
			{
				limitedCodes = new[] {
					(MVCode)1,
					(MVCode)2,
					(MVCode)10,
					(MVCode)50,
					(MVCode)51,
					(MVCode)52,
					(MVCode)53,
					(MVCode)54,
					(MVCode)55,
					(MVCode)56,
					(MVCode)57,
					(MVCode)60,
					(MVCode)61,
					(MVCode)62,
					(MVCode)64,
					(MVCode)65,
					(MVCode)66,
					(MVCode)67,
					(MVCode)70,
				};
			}

			// The filter is lazy: it runs each time the result is enumerated, against the array
			// chosen here.
			return availableDataPoints.Where(x => limitedCodes.Contains(x.Measurand));
		}

		/// <summary>
		/// Only a confirmed M3 loses the working pressure and water content features. The caller's
		/// set is changed in place, and a null or false flag leaves it as it was.
		/// </summary>
		public virtual async Task HideFeatureAsync(HashSet<DeviceFeature> availableFeatures, IEE31Protocol ee31,
			IEnumerable<MVCode> supportedMeasurands)
		{
			if (_isVariantM3 == true)
			{
				availableFeatures.Remove(DeviceFeature.WorkingPressure);
				availableFeatures.Remove(DeviceFeature.WaterContentParams);
			}
		}

		public override IReadOnlyCollection<byte> RequestOutputIds(IEnumerable<MVCode> supportedMeasurands)
		{
			// Always requests outputs 1 and 2, the same channels read in
			// SetOptionalDeviceVariantAsync and given to AnalogOutputFallback2.
			return new byte[] {
				1,
				2
			};
		}

		public override async Task SetOptionalDeviceVariantAsync(IEE31Protocol ee31)
		{
			// The flag is reset first, so a failed read leaves null rather than the result of an
			// earlier call.
			_isVariantM3 = null;

			try
			{
				// Output 1 is read before output 2. An exception from either read ends the attempt
				// and leaves the flag null.
				var fallback1 = await AnalogOutputFallback.ReadAsync(ee31, 1);
				var fallback2 = await AnalogOutputFallback.ReadAsync(ee31, 2);

				// If both match, assume M3 variant.
				if (fallback1.Measurand == fallback2.Measurand && fallback1.Measurand is 1 or 2 or 4)
				{
					_isVariantM3 = true;
					return;
				}
				_isVariantM3 = false;
			}
			catch (Exception)
			{
				// Leave as null if reading fails
			}
		}


		public EE300Ex()
		{
			// Outputs 1 and 2 are the channels RequestOutputIds reports and
			// SetOptionalDeviceVariantAsync reads.
			AnalogOutputFallback = new AnalogOutputFallback2(
				1,
				2);

			MeasurementFilter = new HumidityNoiseReduction();

			// Both adjustments read back with command 107 and use separate offset, gain and date
			// addresses. Relative humidity (code 1) writes with CmdReadWrite.CalibrationHMC, and
			// temperature (code 10) writes with command 88.
			SelfAdjustments = new SelfAdjustments
			{
				Adjustments = new Dictionary<MVClass, ISelfAdjustment>
				{
					{
						MVClass.HumidityRelative,
						new SelfAdjustment
						{
							CmdWrite = CmdReadWrite.CalibrationHMC,
							MVCode = (MVCode)1,
							CmdRead = 107,
							AddressOffset = 6292,
							AddressGain = 6288,
							AddressDate = 6326,
							SupportsCmd63Reset = true,
							UseGlobalReset = true,
							FailureMessageResource = "Calibration_Failure"
						}
					},
					{
						MVClass.Temperature,
						new SelfAdjustment
						{
							CmdWrite = 88,
							MVCode = (MVCode)10,
							CmdRead = 107,
							AddressOffset = 6300,
							AddressGain = 6296,
							AddressDate = 6322,
							SupportsCmd63Reset = true,
							UseGlobalReset = true,
							FailureMessageResource = "Calibration_Failure"
						}
					},
				}
			};

			WaterContentParams = new WaterContentParamsAB();
			// The working pressure limits run from 0 to 400000.
			WorkingPressure = new WorkingPressure(0.0f, 400000.0f);

			//Commands
			CmdConvertersFromFw2110 = new EECmdConverters
			{
				UseMVCodeInsteadOfEE31Index = false,
				CmdSpecialTreatments = new Dictionary<byte, CmdSpecialTreatment>
				{
					{ 52, new CmdSpecialTreatment {MaxParams = 12} },
					{ 103, new CmdSpecialTreatment {MaxParams = 12} },
				},
				CfgMVCodeTranslations = new Dictionary<byte, IList<MVCodeTranslationData>>
				{
					{
						51, new List<MVCodeTranslationData>(1)
						{
							new MVCodeTranslationData {EE31Index = 7, MVCode = (MVCode)62 , MVCodeUS = (MVCode)64},
						}
					},
					{
						103, new List<MVCodeTranslationData>(12)
						{
							new MVCodeTranslationData {EE31Index = 0, MVCode = (MVCode)1, MVCodeUS = (MVCode)2},
							new MVCodeTranslationData {EE31Index = 1, MVCode = (MVCode)10, MVCodeUS = (MVCode)10},
							new MVCodeTranslationData {EE31Index = 2, MVCode = (MVCode)50, MVCodeUS = (MVCode)51},
							new MVCodeTranslationData {EE31Index = 3, MVCode = (MVCode)52, MVCodeUS = (MVCode)53},
							new MVCodeTranslationData {EE31Index = 4, MVCode = (MVCode)54, MVCodeUS = (MVCode)55},
							new MVCodeTranslationData {EE31Index = 5, MVCode = (MVCode)56, MVCodeUS = (MVCode)57},
							new MVCodeTranslationData {EE31Index = 6, MVCode = (MVCode)60, MVCodeUS = (MVCode)61},
							new MVCodeTranslationData {EE31Index = 7, MVCode = (MVCode)62, MVCodeUS = (MVCode)64},
							new MVCodeTranslationData {EE31Index = 8, MVCode = (MVCode)65, MVCodeUS = (MVCode)66},
							new MVCodeTranslationData {EE31Index = 13, MVCode = (MVCode)67, MVCodeUS = (MVCode)67},
							new MVCodeTranslationData {EE31Index = 14, MVCode = (MVCode)70, MVCodeUS = (MVCode)70},
							new MVCodeTranslationData {EE31Index = 27, MVCode = (MVCode)75, MVCodeUS = (MVCode)75},
						}
					},
				},
			};
			// This set differs from the set for _fwVersion2110 and later only in its command 103
			// table. That table has 11 entries and lacks EE31 index 27 for code 75. All three sets
			// cap commands 52 and 103 at 12 parameters.
			CmdConvertersFromFw105 = new EECmdConverters
			{
				UseMVCodeInsteadOfEE31Index = false,
				CmdSpecialTreatments = new Dictionary<byte, CmdSpecialTreatment>
				{
					{ 52, new CmdSpecialTreatment {MaxParams = 12} },
					{ 103, new CmdSpecialTreatment {MaxParams = 12} },
				},
				CfgMVCodeTranslations = new Dictionary<byte, IList<MVCodeTranslationData>>
				{
					{
						51, new List<MVCodeTranslationData>(1)
						{
							new MVCodeTranslationData {EE31Index = 7, MVCode = (MVCode)62 , MVCodeUS = (MVCode)64},
						}
					},
					{
						103, new List<MVCodeTranslationData>(11)
						{
							new MVCodeTranslationData {EE31Index = 0, MVCode = (MVCode)1, MVCodeUS = (MVCode)2},
							new MVCodeTranslationData {EE31Index = 1, MVCode = (MVCode)10, MVCodeUS = (MVCode)10},
							new MVCodeTranslationData {EE31Index = 2, MVCode = (MVCode)50, MVCodeUS = (MVCode)51},
							new MVCodeTranslationData {EE31Index = 3, MVCode = (MVCode)52, MVCodeUS = (MVCode)53},
							new MVCodeTranslationData {EE31Index = 4, MVCode = (MVCode)54, MVCodeUS = (MVCode)55},
							new MVCodeTranslationData {EE31Index = 5, MVCode = (MVCode)56, MVCodeUS = (MVCode)57},
							new MVCodeTranslationData {EE31Index = 6, MVCode = (MVCode)60, MVCodeUS = (MVCode)61},
							new MVCodeTranslationData {EE31Index = 7, MVCode = (MVCode)62, MVCodeUS = (MVCode)64},
							new MVCodeTranslationData {EE31Index = 8, MVCode = (MVCode)65, MVCodeUS = (MVCode)66},
							new MVCodeTranslationData {EE31Index = 13, MVCode = (MVCode)67, MVCodeUS = (MVCode)67},
							new MVCodeTranslationData {EE31Index = 14, MVCode = (MVCode)70, MVCodeUS = (MVCode)70},
						}
					},
				}
			};
			// Unlike the later sets, this one has no command 51 table. In its command 103 table,
			// EE31 index 7 maps the US code to 63 instead of 64.
			CmdConvertersUntilFw104 = new EECmdConverters
			{
				UseMVCodeInsteadOfEE31Index = false,
				CmdSpecialTreatments = new Dictionary<byte, CmdSpecialTreatment>
				{
					{ 52, new CmdSpecialTreatment {MaxParams = 12} },
					{ 103, new CmdSpecialTreatment {MaxParams = 12} },
				},
				CfgMVCodeTranslations = new Dictionary<byte, IList<MVCodeTranslationData>>
				{
					{
						103, new List<MVCodeTranslationData>(11)
						{
							new MVCodeTranslationData {EE31Index = 0, MVCode = (MVCode)1, MVCodeUS = (MVCode)2},
							new MVCodeTranslationData {EE31Index = 1, MVCode = (MVCode)10, MVCodeUS = (MVCode)10},
							new MVCodeTranslationData {EE31Index = 2, MVCode = (MVCode)50, MVCodeUS = (MVCode)51},
							new MVCodeTranslationData {EE31Index = 3, MVCode = (MVCode)52, MVCodeUS = (MVCode)53},
							new MVCodeTranslationData {EE31Index = 4, MVCode = (MVCode)54, MVCodeUS = (MVCode)55},
							new MVCodeTranslationData {EE31Index = 5, MVCode = (MVCode)56, MVCodeUS = (MVCode)57},
							new MVCodeTranslationData {EE31Index = 6, MVCode = (MVCode)60, MVCodeUS = (MVCode)61},
							new MVCodeTranslationData {EE31Index = 7, MVCode = (MVCode)62, MVCodeUS = (MVCode)63},
							new MVCodeTranslationData {EE31Index = 8, MVCode = (MVCode)65, MVCodeUS = (MVCode)66},
							new MVCodeTranslationData {EE31Index = 13, MVCode = (MVCode)67, MVCodeUS = (MVCode)67},
							new MVCodeTranslationData {EE31Index = 14, MVCode = (MVCode)70, MVCodeUS = (MVCode)70},
						}
					},
				}
			};
		}
	}
}
