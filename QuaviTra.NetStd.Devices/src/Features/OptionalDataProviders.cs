/*
 * Bundles the optional inputs a feature configuration receives when it is read from or written to
 * a device, including data point selection, device configuration and measurand limits.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices.Features
{
    internal class OptionalReadFeatureData
    {
        public IEnumerable<IDataPointConfiguration>? AvailableDataPoints { get; set; }

        public Func<IDataPointConfiguration, byte>? DataPointSelector { get; set; }

        public Configuration.IDeviceConfiguration? DeviceConfiguration { get; set; }

        public IReadOnlyDictionary<MVCode, Limit<double>>? MVLimits { get; set; }

        public IReadOnlyList<byte>? MVIndexes { get; set; }

        public bool ProbeDiscovery { get; set; }

        public bool? SupportsErrorIndictation { get; set; }

        public bool? SupportsChangeMode { get; set; }

        /// <summary>
        /// A code with no entry gets the full double range, so it is effectively unlimited.
        /// </summary>
        public Limit<double> GetMVLimit(MVCode code)
        {
            if (MVLimits.TryGetValue(code, out var result))
                return result;
            else
                return new Limit<double>(double.MinValue, double.MaxValue);
        }
    }

    internal class OptionalWriteFeatureData
    {
        public Configuration.IDeviceConfiguration? DeviceConfiguration { get; set; }

        /// <summary>
        /// Turns the selected data point into the byte sent to the device as the measurand code or
        /// index.
        /// </summary>
        public Func<IDataPointConfiguration, byte>? MVCodeOrIndexSelector { get; set; }
    }
}
