/*
 * Exposes the measurement mode, periodic frequency and bit-resolution settings over I2C by
 * forwarding to the static MeasurementModeComplex, StatusRegisterTwo and start-measurement
 * commands. A cached mode in _currentMode backs CurrentMode without any bus access. The cache is
 * updated by GetCurrentModeAsync, by the periodic setter and by the single-shot starts, so
 * CurrentMode is only as fresh as the last of those calls. Byte-to-resolution converters given to
 * the three-argument constructor are passed to the reading calls; with the one-argument
 * constructor they stay null.
 */
using QuaviTra.NetStd.Communication.Protocol.I2C;
using QuaviTra.NetStd.Communication.Protocol.I2C.Commands;
using System;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices.I2C.Features.MeasurementMode
{
    public class MeasurementModeComplexFeature : I2CFeatureBase, IMeasurementModeComplexFeature
    {
        private MeasurementModes _currentMode;
        /// <summary>
        /// These decode the raw register bytes into temperature and humidity resolutions for the
        /// read calls.
        /// </summary>
        private Func<byte, BitResoloution> _tempResoloutionConverter;
        private Func<byte, BitResoloution> _humidityResoloutionConverter;
        /// <summary>
        /// Both flags default to true and are only stored here; nothing in this class reads them.
        /// </summary>
        public bool IsChangeTemperatureResoloutionAvailable { get; set; } = true;

        public bool IsChangeHumidityResolutionAvailable { get; set; } = true;

        public MeasurementModeComplexFeature(II2CProtocol i2C)
        {
            this.I2C = i2C;
        }

        public MeasurementModeComplexFeature(
            II2CProtocol i2C,
            Func<byte, BitResoloution> tempConverter,
            Func<byte, BitResoloution> humidityConverter)
            : this(i2C)
        {
            this._tempResoloutionConverter = tempConverter;
            this._humidityResoloutionConverter = humidityConverter;
        }

        public MeasurementModes CurrentMode => this._currentMode;

        public async Task<Frequency> GetPeriodicMeasurementFrequencyAsync()
        {
            this.CheckIfI2cIsAvailable();

            return await MeasurementModeComplex.GetFrequencyAsync(this.I2C);
        }

        public async Task<(MeasurementModes, 
            Frequency, 
            BitResoloution, 
            BitResoloution)> GetMeasurementSettingsAsync()
        {
            this.CheckIfI2cIsAvailable();

            // Reading the mode first also refreshes the cached mode. A second exchange then
            // fetches the frequency and both resolutions, returned in the order mode, frequency,
            // temperature resolution, humidity resolution.
            var mode = await this.GetCurrentModeAsync();
            var measurementSettings = await MeasurementModeComplex.GetPeriodicMeasurementSettingsAsync(this.I2C, this._tempResoloutionConverter, this._humidityResoloutionConverter);

            return (mode, measurementSettings.Item1, measurementSettings.Item2, measurementSettings.Item3);
        }

        public async Task<(BitResoloution, BitResoloution)> GetResoloutionsAsync()
        {
            this.CheckIfI2cIsAvailable();

            return await MeasurementModeComplex.GetResoloutionsAsync(this.I2C, this._tempResoloutionConverter, this._humidityResoloutionConverter);
        }

        public async Task SetBitResoloutionAsync(BitResoloution resoloution_T, BitResoloution resoloution_RH)
        {
            this.CheckIfI2cIsAvailable();

            await MeasurementModeComplex.SetBitResoloutionAsync(this.I2C, resoloution_T, resoloution_RH);
        }

        public async Task SetPeriodicMeasurementSettingsAsync(Frequency frequency, BitResoloution resoloution_T, BitResoloution resoloution_RH)
        {
            this.CheckIfI2cIsAvailable();

            // The cached mode is set before the write, so it reads Periodic even if the write
            // fails, whatever frequency was requested.
            this._currentMode = MeasurementModes.Periodic;
            await MeasurementModeComplex.SetPeriodicMeasurementModeAsync(this.I2C, frequency, resoloution_T, resoloution_RH);
        }

        public async Task<MeasurementModes> GetCurrentModeAsync()
        {
            this.CheckIfI2cIsAvailable();

            // If the status register cannot be read, Periodic is reported and cached.
            var currentMode = MeasurementModes.Periodic;
            var statusRegister = await StatusRegisterTwo.ReadFromStatusRegisterAsync(this.I2C);
            if (statusRegister != null)
            {
                // Bit 10 of the status register set means periodic; clear means single shot.
                currentMode = statusRegister[10] ? MeasurementModes.Periodic : MeasurementModes.SingleShot;
            }

            this._currentMode = currentMode;

            return currentMode;
        }

        public async Task StartSingelShotModeAsync(bool clockStrechning = false)
        {
            this.CheckIfI2cIsAvailable();

            // With the default of false, the command without clock stretching is sent. The cached
            // mode records which variant was started, so later single-shot reads can repeat the
            // same one.
            if (!clockStrechning)
            {
                this._currentMode = MeasurementModes.SingleShot;
                await StartSingleShotMeasurement.StartSingleShotClockStrechingDisabledAsync(this.I2C);
            }
            else
            {
                this._currentMode = MeasurementModes.SingleShot_ClockStreching;
                await StartSingleShotMeasurement.StartSingleShotClockStrechingEnabledAsync(this.I2C);
            }
        }

        public async Task StartPeriodicMeasurementWithCurrentSettingsAsync()
        {
            // This leaves the cached mode unchanged, so CurrentMode keeps whatever value it held
            // before the write.
            await StartPeriodicMeasurement.WriteAsync(this.I2C);
        }
    }
}
