using System.Collections.Generic;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.NetStd.Devices.Configuration
{
	/// <summary>
	/// Holds device configuration for the HTS401A, generation 1.x, based on PCS10-V1x3096.
	/// </summary>
	internal class HTS401A_Bruno : HTS401A_Meldetec
	{
		/// <inheritdoc />
		// Obsolete - FALSE DEFAULT VALUES FROM EEPROM - EE13 should be used: [FVE-7]
		public override AutomaticReCovery AutomaticReCovery => null;

		/// <inheritdoc />
		// Obsolete - FALSE DEFAULT VALUES FROM EEPROM - EE13 should be used: [FVE-7]
		public override CondensationGuard CondensationGuard => null;

		/// <inheritdoc />
		public override string ModelText => $"{nameof(DeviceType.HTS401A)}-Bruno";

		/// <inheritdoc />
		public override bool DisplayEnableBackLightSwitch => false;

		/// <inheritdoc />
		public override IReadOnlyDictionary<AnalogOutputMode, Limit<float>> AnalogOutLimit { get; }
			= new Dictionary<AnalogOutputMode, Limit<float>>
				{
					// 4-20 mA: 4 mA to 20 mA
					{ AnalogOutputMode.Current, new Limit<float>(4, 20) },

					// 0-10 mA: 0 mA to 10 mA
					{ AnalogOutputMode.Voltage, new Limit<float>(0, 10) },
				};

		/// <inheritdoc />
		public override IReadOnlyDictionary<AnalogOutputMode, Limit<float>> AnalogOutputErrorIndicationLimit { get; }
			= new Dictionary<AnalogOutputMode, Limit<float>>
				{
					// 4-20 mA: 21 mA - constant current, no fluctuation
					{ AnalogOutputMode.Current, new Limit<float>(4, 21) },

					// 0-10 mA: 11 mA - constant current, no fluctuation
					{ AnalogOutputMode.Voltage, new Limit<float>(0, 11) },
				};
	} // class HTS401A_Bruno
}
