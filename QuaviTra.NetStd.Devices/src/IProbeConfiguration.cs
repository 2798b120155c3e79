/*
 * Describes one probe: its bus address, identity strings, optional overrides for retries and
 * timeout, and a list of data points that can grow or shrink.
 */
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Resources;
using System;
using System.Collections.Generic;

namespace QuaviTra.NetStd.Devices
{
    public interface IProbeConfiguration : IReadOnlyConfiguration, ICloneable
    {
        byte BusAddr { get; set; }

        IReadOnlyCollection<IDataPointConfiguration> DataPointList { get; }

        string FirmwareRev { get; set; }

        string ModelText { get; set; }

        /// <summary>
        /// Nullable so a probe can keep the general setting rather than overriding it.
        /// </summary>
        int? NrOfRetriesOverride { get; set; }

        string SerialNumber { get; set; }

        int? TimeoutMsOverride { get; set; }

        /// <summary>
        /// Returns the newly added data point so the caller can configure it.
        /// </summary>
        IDataPointConfiguration AppendDataPoint();
        void RemoveDataPoint(IDataPointConfiguration dataPoint);
    }
}
