/*
 * Defines the EE355 profile on top of EE354, which it inherits commands, self-adjustment, baud
 * rates, the Modbus protocol and range checks from. It replaces the bootloader hardware code,
 * model text and device name, and swaps one calibration feature. It also adds medium-correction
 * settings and a firmware-gated step that hides medium correction. HideFeatureAsync edits the
 * caller's feature set in place, using the firmware revision held by the base class.
 */
using QuaviTra.Downloader.DeviceFirmware;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.Features.ProcessParameters;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices.Configuration
{
    /// <summary>
    /// Inherits EE354 commands, self-adjustment and range checks, and adds medium-correction
    /// hiding.
    /// </summary>
    internal class EE355 : EE354, IHideableFeatures
    {
		/// <summary>
		/// Does not call the base getter, so EE354's 48879 entry is dropped and only 20757 is
		/// listed.
		/// </summary>
		public override IDictionary<ushort, string> BootloaderHWCode
		{
			get
			{
				var res = new Dictionary<ushort, string>
				{
					[20757] = "EE355/TDS401H/TDS501"
				};

				return res;
			}
		}

        public override HashSet<DeviceFeature> DefaultFeatures
        {
            get
            {
                // Works on the set returned by the base, which is built per call, so removals do
                // not accumulate across reads.
                var res = base.DefaultFeatures;

                // Removing CustomerCalibration, which EE354 never adds, does nothing unless the
                // base set contains it.
                res.Remove(DeviceFeature.CustomerCalibration);
                // Swaps EE354's offset-only calibration for the one-point variant;
                // FactorySettings, ImportExport and LiveValues from EE354 remain.
                res.Remove(DeviceFeature.CustomerCalibrationOffsetOnly);
                res.Add(DeviceFeature.CustomerCalibrationOnePoint);

                return res;
            }
        }

        public override IReadOnlyDictionary<MVCode, Limit<double>> DefaultMVCodeRanges
        {
            get
            {
                // Matches EE354's table except LowerOutputLimit, whose lower bound is -125 instead
                // of -100, so a change to a shared entry must be made in both lists.
                return MVCodeRangeFactory.Build(new Dictionary<MVCode, Limit<double>>
                {
                    [MVCode.FrostPointTemperature] = new Limit<double>(-80, 250),
                    [MVCode.RelativeHumidity] = new Limit<double>(0, 100),
                    [MVCode.ElectricCurrent] = new Limit<double>(0, 10000),
                    [MVCode.LowerOutputLimit] = new Limit<double>(-125, 200),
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

        public override string ModelText
        {
            get
            {
                // Differs from EE354's "3540"; GetCustomDeviceName below also returns a fixed name
                // whatever measurands are passed.
                return "3550";
            }
        }

		public override string GetCustomDeviceName(IEnumerable<MVCode> supportedMeasurands)
        {
            return "EE355";
        }

		/// <summary>
		/// Hides medium correction only; EE354 defines no hiding of its own.
		/// </summary>
		public virtual async Task HideFeatureAsync(
            HashSet<DeviceFeature> availableFeatures,
            IEE31Protocol ee31,
            IEnumerable<MVCode> supportedMeasurands
            )
        {
            // Without MediumCorrection in the set there is nothing to hide, and the firmware
            // version is not decoded.
            if (availableFeatures.Contains(DeviceFeature.MediumCorrection))
            {
                // Splits the coded firmware revision into main, sub and patch numbers for the
                // threshold test below.
                VersionFormat.SplitFirmwareVersionCoded(
                    _firmwareRev,
                    out uint mainVersion,
                    out uint subVersion,
                    out uint patchVersion
                    );

                // Hidden for 1.0.x and 1.1.x below patch 79 and for 2.0.x below patch 4. For
                // example, 1.1.78 hides and 1.1.79 shows; 1.2.0 and 2.1.0 always show.
                if ((mainVersion == 1 && subVersion <= 1 && patchVersion < 79)
                    || (mainVersion == 2 && subVersion == 0 && patchVersion < 4)
                    )
                {
                    // Removes the feature from the caller's own set, so it is gone for every later
                    // user of that set.
                    availableFeatures.Remove(DeviceFeature.MediumCorrection);
                }
            }
        }

		/// <summary>
		/// Created once per instance with default settings.
		/// </summary>
		public override AutoAdjustmentBehavior AutoAdjustmentBehavior { get; } = new AutoAdjustmentBehavior();

		/// <summary>
		/// CO2 concentration is accepted from 0 to 100 %, and a RebootHandler is attached to
		/// changes of this value.
		/// </summary>
		public override MediumCorrection MediumCorrection { get; } = new MediumCorrection
		{
			CO2Concentration = new UnitValue
			{
				ValueLimit = new Limit<float>(0, 100),
				Unit = "%",
				RebootOnChange = new RebootHandler()
			},
		};
	}
}
