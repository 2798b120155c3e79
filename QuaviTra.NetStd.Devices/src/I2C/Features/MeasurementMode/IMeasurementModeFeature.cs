/*
 * Lists supported pairs of frequency and repeatability, and reads or sets the current measurement
 * mode from one such pair.
 */
namespace QuaviTra.NetStd.Devices.I2C.Features.MeasurementMode
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using QuaviTra.NetStd.Communication.Protocol.I2C.Commands;

    public interface IMeasurementModeFeature
    {
        IReadOnlyCollection<(Frequency Frequency, Repeatability Repeatability)> AvailableMeasurementModes { get; }

        Task<MeasurementMode> GetCurrentMeasurementModeAsync();

        /// <summary>
        /// Takes the pair's two parts as separate arguments.
        /// </summary>
        Task SetCurrentMeasurementModeAsync(Frequency frequency, Repeatability repeatability);
    }
}
