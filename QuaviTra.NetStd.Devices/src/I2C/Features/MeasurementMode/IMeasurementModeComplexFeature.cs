/*
 * Reads and changes an I2C sensor's measurement mode, periodic frequency and separate temperature
 * and humidity bit resolutions, and starts single-shot or periodic measurement.
 */
namespace QuaviTra.NetStd.Devices.I2C.Features.MeasurementMode
{
    using System.Threading.Tasks;

    using QuaviTra.NetStd.Communication.Protocol.I2C.Commands;

    public interface IMeasurementModeComplexFeature
    {
        /// <summary>
        /// Both availability flags are settable, not only readable.
        /// </summary>
        bool IsChangeTemperatureResoloutionAvailable { get; set; }

        bool IsChangeHumidityResolutionAvailable { get; set; }

        /// <summary>
        /// CurrentMode is read synchronously; GetCurrentModeAsync returns the mode from an
        /// asynchronous call.
        /// </summary>
        MeasurementModes CurrentMode { get; }

        Task<Frequency> GetPeriodicMeasurementFrequencyAsync();

        Task<(BitResoloution, BitResoloution)> GetResoloutionsAsync();

        Task<(MeasurementModes, Frequency, BitResoloution, BitResoloution)> GetMeasurementSettingsAsync();

        Task SetBitResoloutionAsync(BitResoloution resoloution_T, BitResoloution resoloution_RH);

        /// <summary>
        /// Takes the frequency, then temperature resolution, then humidity resolution, matching
        /// SetBitResoloutionAsync's order.
        /// </summary>
        Task SetPeriodicMeasurementSettingsAsync(Frequency frequency, BitResoloution resoloution_T, BitResoloution resoloution_RH);

        Task<MeasurementModes> GetCurrentModeAsync();

        /// <summary>
        /// clockStrechning defaults to false, so callers may omit it.
        /// </summary>
        Task StartSingelShotModeAsync(bool clockStrechning = false);

        /// <summary>
        /// Starts periodic measurement with the frequency and resolutions already set, taking no
        /// arguments.
        /// </summary>
        Task StartPeriodicMeasurementWithCurrentSettingsAsync();
    }
}
