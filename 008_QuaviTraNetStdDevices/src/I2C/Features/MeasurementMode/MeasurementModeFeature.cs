using QuaviTra.NetStd.Communication.Protocol.I2C;
using QuaviTra.NetStd.Communication.Protocol.I2C.Commands;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices.I2C.Features.MeasurementMode
{
    /// <summary>
    /// Frequency and repeatability mode handling with a fixed default table of supported
    /// combinations.
    /// </summary>
    public class MeasurementModeFeature : I2CFeatureBase, IMeasurementModeFeature
    {
        private Func<byte, Repeatability> _repeatabilityConverter;

        public MeasurementModeFeature(II2CProtocol i2C)
        {
            this.I2C = i2C;
            this.InitDefaultMeasurementModes();
        }

        public MeasurementModeFeature(II2CProtocol i2C, Func<byte, Repeatability> converter)
            : this(i2C)
        {
            this._repeatabilityConverter = converter;
        }

        /// <summary>
        /// The first entry, single shot with UnKnown repeatability, is listed but is refused by
        /// SetCurrentMeasurementModeAsync.
        /// </summary>
        public IReadOnlyCollection<(Frequency, Repeatability)> AvailableMeasurementModes { get; set; }

        public async Task<QuaviTra.NetStd.Communication.Protocol.I2C.Commands.MeasurementMode> GetCurrentMeasurementModeAsync()
        {
            // Without a chip-specific converter the default decoding of the read command is used.
            if (this._repeatabilityConverter == null)
            {
                return await QuaviTra.NetStd.Communication.Protocol.I2C.Commands.MeasurementMode.ReadAsync(this.I2C);
            }
            else
            {
                return await QuaviTra.NetStd.Communication.Protocol.I2C.Commands.MeasurementMode.ReadAsync(this.I2C, this._repeatabilityConverter);
            }
        }

        public async Task SetCurrentMeasurementModeAsync(Frequency frequency, Repeatability repeatability)
        {
            // Single shot or UnKnown repeatability are returned early without writing and without
            // raising an error.
            if (frequency == Frequency.SingleShotInPowerdownMode || repeatability == Repeatability.UnKnown)
            {
                return;
            }

            await QuaviTra.NetStd.Communication.Protocol.I2C.Commands.MeasurementMode.WriteAsync(this.I2C, frequency, repeatability);
        }

        private void InitDefaultMeasurementModes()
        {
            this.AvailableMeasurementModes = new[]
            {
                (Frequency.SingleShotInPowerdownMode, Repeatability.UnKnown),
                (Frequency.FrequencyHz05, Repeatability.HighRepeatability),
                (Frequency.FrequencyHz05, Repeatability.MediumRepeatability),
                (Frequency.FrequencyHz05, Repeatability.LowRepeatability),
                (Frequency.Hz1, Repeatability.HighRepeatability),
                (Frequency.Hz1, Repeatability.MediumRepeatability),
                (Frequency.Hz1, Repeatability.LowRepeatability),
                (Frequency.Hz2, Repeatability.HighRepeatability),
                (Frequency.Hz2, Repeatability.MediumRepeatability),
                (Frequency.Hz2, Repeatability.LowRepeatability),
                (Frequency.Hz4, Repeatability.HighRepeatability),
                (Frequency.Hz4, Repeatability.MediumRepeatability),
                (Frequency.Hz4, Repeatability.LowRepeatability),
                (Frequency.Hz10, Repeatability.HighRepeatability),
                (Frequency.Hz10, Repeatability.MediumRepeatability),
                (Frequency.Hz10, Repeatability.LowRepeatability),
            };
        }
    }
}
