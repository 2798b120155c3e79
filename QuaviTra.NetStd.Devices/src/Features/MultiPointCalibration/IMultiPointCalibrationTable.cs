/*
 * One calibration table per measurand, with a maximum entry count and measurand bounds; Entries is
 * replaced as a whole read-only list.
 */
namespace QuaviTra.NetStd.Devices.Features.MultiPointCalibration
{
    using System.Collections.Generic;
    using QuaviTra.Measurement;

    public interface IMultiPointCalibrationTable
    {
        MVCode Measurand { get; }
        int MaxEntries { get; }
        float MeasurandLowerBound { get; }
        float MeasurandUpperBound { get; }
        IReadOnlyList<MultiPointCalibrationTableEntry> Entries { get; set; }
    }
}
