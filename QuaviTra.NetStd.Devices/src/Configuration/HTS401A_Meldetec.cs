/*
 * Configures HTS401A devices and acts as the base for HTS401A_Bruno, HTS401A_Caesar and HTS401D,
 * which override parts of it. BootloaderHWCode puts ModelText under key 0x401, so a subclass that
 * overrides only ModelText gets its own name under the same key. HideFeatureAsync is the only
 * member that talks to the device. It reads one EE31 mode configuration byte and removes ARC and
 * CondensationGuard from the caller's feature set when their bits are clear. MapDeviceError
 * replaces the description only for error code 11, and it returns a resource name rather than
 * localized text. The ARC and condensation-guard objects hold mode indexes and limits, and
 * HTS401A_Bruno replaces both with null.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.NetStd.Devices.Configuration
{
	/// <summary>
	/// Holds device configuration for the HTS401A, generation 3.x, based on PCS10-V3x3096.
	/// </summary>
	internal class HTS401A_Meldetec : DeviceConfigurationBase, IHideableFeatures, ICustomDeviceErrorMapping
	{
		/// <inheritdoc />
		public override IDictionary<ushort, string> BootloaderHWCode => new Dictionary<ushort, string>
			{
				{ 0x401, ModelText },
			};

		/// <inheritdoc />
		public override BusProtocolType CustomerBusProtocol => BusProtocolType.EE20;

		/// <inheritdoc />
		public override HashSet<DeviceFeature> DefaultFeatures
			=> base.DefaultFeatures.Append(
				DeviceFeature.CustomerCalibration,
				DeviceFeature.FactorySettings,
				DeviceFeature.ImportExport,
				DeviceFeature.LiveValues);

		/// <inheritdoc />
		public override IReadOnlyDictionary<MVCode, Limit<double>> DefaultMVCodeRanges
			=> MVCodeRangeFactory.Build(new Dictionary<MVCode, Limit<double>>
				{
					{ MVCode.T, new Limit<double>(-60, 100) },
					{ MVCode.X, new Limit<double>(0, 20) },
					{ MVCode.Hctx, new Limit<double>(0, 100) },
					{ MVCode.Tctx, new Limit<double>(0, 200) },
					{ MVCode.Tctd, new Limit<double>(-60, 100) },
					{ MVCode.T_MO, new Limit<double>(-50, 100) },
					{ MVCode.Tctx_MO, new Limit<double>(0, 150) },
					{ MVCode.Tftd, new Limit<double>(0, 425) },
					{ MVCode.Tftx, new Limit<double>(0, 400) },
					{ MVCode.Tctd_MO, new Limit<double>(-50, 100) },
					{ MVCode.X_ppm, new Limit<double>(0, 100000) },
					{ MVCode.Rn, new Limit<double>(0, 1) },
					{ MVCode.Hn, new Limit<double>(0, 100) },
					{ MVCode.X_mgm3, new Limit<double>(0, 200000) },
				});

		/// <inheritdoc />
		public override bool DisplayEnableBackLightBrightness => false;

		/// <inheritdoc />
		public override bool DisplayEnableBackLightSwitch => false;

		/// <inheritdoc />
		public override bool DisplayLineDisabling => false;

		/// <inheritdoc />
		public override HashSet<MVClass> ForceSoftwareMVLimits => new HashSet<MVClass> { MVClass.Class1 };

		/// <inheritdoc />
		public override string ModelText => $"{nameof(DeviceType.HTS401A)}-Meldetec";

		/// <inheritdoc />
		public override string GetCustomDeviceName(IEnumerable<MVCode> supportedMeasurands)
			=> AppResources.deviceName_HTS401A;

		/// <inheritdoc />
		public virtual async Task HideFeatureAsync(HashSet<DeviceFeature> availableFeatures,
												   IEE31Protocol ee31,
												   IEnumerable<MVCode> supportedMeasurands)
		{
			// The device is queried only when at least one of the two features is present, so
			// other feature sets cause no traffic. HashSet.Remove on a feature that is absent does
			// nothing.
			if (availableFeatures.Contains(DeviceFeature.ARC) || availableFeatures.Contains(DeviceFeature.CondensationGuard))
			{
				// One read of mode configuration index 0x01 serves both checks below.
				var resultGetModeConf0x01 = await ee31.GetModeConfAsync(new GetModeConfCmdParams(0x01));
				// A failed command counts the same as a cleared bit. A failed read therefore
				// removes both ARC and CondensationGuard. For example, a byte of 0x02 removes ARC
				// and keeps CondensationGuard, while 0x03 keeps both.
				if (resultGetModeConf0x01.Code != EECmdResultCode.Success
				 || (resultGetModeConf0x01.Value.Byte & 0x01) != 0x01)
				{
					availableFeatures.Remove(DeviceFeature.ARC);
				}

				// This checks bit 1 (mask 0x02) of the same byte, independently of the ARC result.
				if (resultGetModeConf0x01.Code != EECmdResultCode.Success
				 || (resultGetModeConf0x01.Value.Byte & 0x02) != 0x02)
				{
					availableFeatures.Remove(DeviceFeature.CondensationGuard);
				}
			}
		}

		/// <inheritdoc />
		public void MapDeviceError(DeviceErrorItem deviceError, out string customDescriptionResourceName)
		{
			// Only error code 11 is remapped, and its info code picks the message. Info code 0
			// maps to ARC at power-on.
			if (deviceError.ErrorCode == 11 && deviceError.InfoCode == 0)
			{
				customDescriptionResourceName = nameof(AppResources.ArcAtPowerOnInProgress);
			}
			else if (deviceError.ErrorCode == 11 && deviceError.InfoCode == 1)
			{
				// Info code 1 maps to ARC run now or cyclic.
				customDescriptionResourceName = nameof(AppResources.ArcNowOrCyclicInProgress);
			}
			else if (deviceError.ErrorCode == 11 && deviceError.InfoCode == 2)
			{
				// Info code 2 maps to condensation guard in progress.
				customDescriptionResourceName = nameof(AppResources.CgInProgress);
			}
			else
			{
				// Every other pair yields null, including error 11 with info code 3 or higher.
				// Null means no custom description.
				customDescriptionResourceName = null;
			}
		}

		/// <inheritdoc />
		public override IReadOnlyCollection<byte> RequestOutputIds(IEnumerable<MVCode> supportedMeasurands) => new[] { (byte)1, (byte)2 };

		/// <inheritdoc />
		public override IReadOnlyDictionary<MVClass, AsicAdjustment> AsicAdjustments { get; }
			= new Dictionary<MVClass, AsicAdjustment>
				{
					{
						MVClass.Class2, new AsicAdjustment
							{
								CalibrationMeasurand = MVCode.T,
							}
					},
					{
						MVClass.Class3, new AsicAdjustment
							{
								CalibrationMeasurand = MVCode.Hctx,
							}
					},
				};

		/// <inheritdoc />
		public override AutomaticReCovery AutomaticReCovery { get; } = new AutomaticReCovery
			{
				ModeIdxPowerOn = 0x05,
				ModeIdxCyclicIntervalOn = 0x06,
				Times = new AutomaticReCoveryTimes
					{
						UseEBCommand = false,
						D6IndexBakeOut2 = 0x0A,
						D6IndexFreeze2 = 0x0E,
					},
				BakeOutHoldTimeLimit = new Limit<System.TimeSpan>(System.TimeSpan.FromSeconds(60), System.TimeSpan.FromHours(1)),
				IntervalLimit = new Limit<System.TimeSpan>(System.TimeSpan.FromMinutes(10), System.TimeSpan.FromDays(10)),
			};

		/// <inheritdoc />
		public override CondensationGuard CondensationGuard { get; } = new CondensationGuard
			{
				ModeIdxEnabled = 0x84,
				ModeIdxSetPoint = 0x07,
				SetPointLimit = new Limit<float>(90, 100),
				Times = new CondensationGuardTimes
					{
						UseEBCommand = false,
					},
				IntervalCanBeDisabled = true,
			};

		/// <inheritdoc />
		public override Dictionary<MVCode, int[]> DisplayAvailablePrecisions { get; } = new Dictionary<MVCode, int[]>
				{
					{ MVCode.T, new[] { 0, 1, 2 } },
					{ MVCode.DP, new[] { 0, 1, 2 } },
					{ MVCode.DPAtm, new[] { 0, 1 } },
					{ MVCode.Hctx, new[] { 0, 1, 2 } },
					{ MVCode.Tctx, new[] { 0, 1, 2 } },
					{ MVCode.Vsat, new[] { 0, 1, 2 } },
					{ MVCode.Tctd, new[] { 0, 1, 2 } },
					{ MVCode.MixingRatio, new[] { 0, 1, 2 } },
					{ MVCode.H2O, new[] { 0, 1 } },
					{ MVCode.T_MO, new[] { 0, 1, 2 } },
					{ MVCode.SpecificEnthalpy, new[] { 0, 1, 2 } },
					{ MVCode.H2O_MO, new[] { 0, 1 } },
					{ MVCode.Tctx_MO, new[] { 0, 1 } },
					{ MVCode.Vs, new[] { 0, 1, 2 } },
					{ MVCode.Tftd, new[] { 0, 1 } },
					{ MVCode.P, new[] { 0, 1 } },
					{ MVCode.Tftx, new[] { 0, 1 } },
					{ MVCode.AbsolutePressure_MO, new[] { 0 } },
					{ MVCode.AbsolutePressure, new[] { 0, 1 } },
					{ MVCode.Tctd_MO, new[] { 0, 1, 2 } },
					{ MVCode.Hctx_MO, new[] { 0, 1, 2 } },
					{ MVCode.X_ppm_MO, new[] { 0, 1 } },
					{ MVCode.DP_MO, new[] { 0, 1, 2 } },
					{ MVCode.MixingRatio_MO, new[] { 0, 1, 2 } },
					{ MVCode.DPAtm_MO, new[] { 0, 1 } },
				};

		/// <inheritdoc />
		public override WorkingPressure WorkingPressure { get; } = new WorkingPressure(700, 1200);
	}
}
