/*
 * Describes the CDS201 as a RoomSensorBase configuration that differs only by its model text and
 * by starting with StateMeasSysMode set to Filtered.
 */
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features.ProcessParameters;

namespace QuaviTra.NetStd.Devices.Configuration {
	internal class CDS201 : RoomSensorBase {

		/// <inheritdoc/>
		public override string ModelText { get; } = "CDS201";

		public CDS201() {
			// Set in the constructor, so every new instance starts with the Filtered mode.
			StateMeasSysMode = StateMeasSysMode.Filtered;
		}
	} // eo class CDS201
}
