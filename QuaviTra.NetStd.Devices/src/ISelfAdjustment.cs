/*
 * Internal calibration contract whose set, get and reset methods each take an IEE31Protocol. The
 * unit system argument may be null, and UseGlobalReset is a read-only flag.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices
{
    internal interface ISelfAdjustment
    {
        bool UseGlobalReset { get; }

        Task<CalibrationResult> SetCalibrationDataAsync(IEE31Protocol ee31, SIUSUnit? unitSystem, MeasValue reference);
        Task<CalibrationData> GetCalibrationDataAsync(IEE31Protocol ee31, SIUSUnit? unitSystem, IDataPointConfiguration dataPoint);
        Task<bool> ResetCalibrationDataAsync(IEE31Protocol ee31);
    }
}
