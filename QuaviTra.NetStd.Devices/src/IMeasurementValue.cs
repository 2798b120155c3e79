/*
 * A measured value in the unit given by Unit, with current, minimum, maximum, average and warning
 * bounds, and change notification. ViewPrecision is its only settable member.
 */
using QuaviTra.Measurement;
using System.ComponentModel;

namespace QuaviTra.NetStd.Devices
{
    public interface IMeasurementValue : INotifyPropertyChanged
    {
        double AvgValue { get; }
        double CurrentValue { get; }
        IDataPointConfiguration DataPoint { get; }
        double MaxValue { get; }
        double MinValue { get; }
        /// <summary>
        /// The unit in which every value here is expressed.
        /// </summary>
        MVCode Unit { get; }
        double WarningMax { get; }
        double WarningMin { get; }

        int ViewPrecision { get; set; }
    }
}
