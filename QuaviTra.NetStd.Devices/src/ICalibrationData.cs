/*
 * Pairs a data point with a nullable timestamp and supports cloning.
 */
using System;

namespace QuaviTra.NetStd.Devices
{
    public interface ICalibrationData : ICloneable
    {
        IDataPointConfiguration DataPoint { get; }
        DateTime? Timestamp { get; }
    }
}
