/*
 * Shared shape of output configurations, generic over the type of the error indication value and
 * the mode type. IAnalogOutputConfiguration uses float and AnalogOutputMode.
 */
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices
{
    public interface IOutputConfigurationBase<TErrorIndicator, TMode> : IReadOnlyConfiguration, ISelectableDataPoint
    {
        /// <summary>
        /// Read-only; see CheckOutputMeasurementRangeMode for the three possible values.
        /// </summary>
        CheckOutputMeasurementRangeMode CheckMeasurementRangeMode { get; }
        string Description { get; }
        bool ErrorIndication { get; set; }
        TErrorIndicator ErrorIndicationValue { get; set; }
        float MeasurementRangeMax { get; set; }
        float MeasurementRangeMin { get; set; }
        /// <summary>
        /// Settable, although SupportsChangeMode reports whether the output supports changing it.
        /// </summary>
        TMode Mode { get; set; }
        byte PortId { get; }
        bool ShareMode { get; }
        bool SupportsChangeMode { get; }
        bool SupportsErrorIndication { get; }
    }
}
