using QuaviTra.Measurement;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.NetStd.Devices.Configuration
{
	/// <summary>
	/// Holds device configuration for the HTS201 / HTW201, based on PCS-V1x261.
	/// </summary>
	internal class HTS201 : RoomSensorBase
	{
		/// <inheritdoc />
		public override string ModelText => nameof(DeviceType.HTS201);
	}
}
