/*
 * Reuses the EE310 configuration, but changes the model text and the limit output codes, sets
 * working pressure to null and adds water content parameters. The inherited GetCustomDeviceName
 * therefore yields "EE360" or "EE360-M3T24".
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Features;
using System.Collections.Generic;

namespace QuaviTra.NetStd.Devices.Configuration
{
	internal class EE360 : EE310
	{
		public override string ModelText
		{
			get
			{
				return "EE360";
			}
		}
		public override IReadOnlyCollection<MVCode> LimitOutputMVCodes
		{
			get
			{
				return new[]
				{
					MVCode.FrostPointTemperature,
					MVCode.FrostPointTemperatureUS,
					MVCode.RelativeHumidity,
					MVCode.MixingRatio,
					MVCode.ActivityA_w
				};
			}
		}

		public override WorkingPressure? WorkingPressure { get; } = null;

		public override WaterContentParamsAB WaterContentParams { get; } = new WaterContentParamsAB();
	}
}
