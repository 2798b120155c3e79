/*
 * Exposes a device's multi-point calibration as a read-only collection of tables.
 */
namespace QuaviTra.NetStd.Devices.Features.MultiPointCalibration
{
    using System.Collections.Generic;

    public interface IMultiPointCalibration
    {
        IReadOnlyCollection<IMultiPointCalibrationTable> Tables { get; }
    }
}
