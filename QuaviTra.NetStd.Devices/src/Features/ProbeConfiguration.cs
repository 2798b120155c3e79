/*
 * Holds one probe's settings and its data points. The data point list is never changed in place:
 * appending and removing build a new collection and swap it in, so a collection read earlier keeps
 * its contents.
 */
using System.Collections.Generic;
using System.Linq;

namespace QuaviTra.NetStd.Devices.Features
{
	internal class ProbeConfiguration : IProbeConfiguration
	{
		public IReadOnlyCollection<IDataPointConfiguration> DataPointList { get; set; } = [];

		public string FirmwareRev { get; set; } = string.Empty;

		public string ModelText { get; set; } = string.Empty;

		public string DisplayName { get; set; } = string.Empty;

        public string SerialNumber { get; set; } = string.Empty;

		/// <inheritdoc/>
		public byte BusAddr { get; set; }

		/// <inheritdoc/>
		public bool IsReadOnly { get; set; }

		/// <inheritdoc/>
		public int? NrOfRetriesOverride { get; set; }

		/// <inheritdoc/>
		public int? TimeoutMsOverride { get; set; }

		/// <inheritdoc/>
		public IDataPointConfiguration AppendDataPoint()
		{
			// ProbeId is copied from BusAddr now; a later BusAddr change does not reach points
			// already appended.
			DataPointConfiguration dataPoint = new DataPointConfiguration { ProbeId = BusAddr };
			DataPointList = DataPointList.Append(dataPoint).ToArray();
			return dataPoint;
		}

		/// <inheritdoc/>
		public void RemoveDataPoint(IDataPointConfiguration dataPoint)
		{
			List<IDataPointConfiguration> dataPoints = [.. DataPointList];
			// Only the first match is removed, using the object's own equality; the list is
			// replaced only when a removal happened.
			if (dataPoints.Remove(dataPoint))
			{
				DataPointList = dataPoints;
			}
		}
	}
}
