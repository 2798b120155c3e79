/*
 * Reads and writes an I2C device's measurement mode, a frequency paired with a repeatability, by
 * passing calls to the MeasurementMode command class. It also publishes a default table of
 * supported pairs. Both constructors fill that table. The two-argument constructor also stores a
 * repeatability converter, and whether one is set decides which read overload is used.
 */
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
        /// <summary>
        /// Stays null after the single-argument constructor, which sends
        /// GetCurrentMeasurementModeAsync down the default read path.
        /// </summary>
        private Func<byte, Repeatability> _repeatabilityConverter;

        public MeasurementModeFeature(II2CProtocol i2C)
        {
            this.I2C = i2C;
            this.InitDefaultMeasurementModes();
        }

        /// <summary>
        /// Chaining to the first constructor sets I2C and fills the table before the converter is
        /// stored.
        /// </summary>
        public MeasurementModeFeature(II2CProtocol i2C, Func<byte, Repeatability> converter)
            : this(i2C)
        {
            this._repeatabilityConverter = converter;
        }

        /// <summary>
        /// The first entry, single shot with Unknown repeatability, is listed but is refused by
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
            // Single shot or Unknown repeatability are returned early without writing and without
            // raising an error.
            if (frequency == Frequency.Unknown || repeatability == Repeatability.Unknown)
            {
                return;
            }

            // The pair is written as given and is not checked against AvailableMeasurementModes,
            // so (Ten, Low) would still be written after a caller replaced the table with one
            // lacking it.
            await QuaviTra.NetStd.Communication.Protocol.I2C.Commands.MeasurementMode.WriteAsync(this.I2C, frequency, repeatability);
        }

        private void InitDefaultMeasurementModes()
        {
            // Five frequencies times three repeatabilities give fifteen writable pairs; with the
            // leading Unknown pair that makes sixteen entries. The public setter lets callers
            // replace this table afterwards.
            this.AvailableMeasurementModes = new[]
            {
                (Frequency.Unknown, Repeatability.Unknown),
                (Frequency.Half, Repeatability.High),
                (Frequency.Half, Repeatability.Medium),
                (Frequency.Half, Repeatability.Low),
                (Frequency.One, Repeatability.High),
                (Frequency.One, Repeatability.Medium),
                (Frequency.One, Repeatability.Low),
                (Frequency.Two, Repeatability.High),
                (Frequency.Two, Repeatability.Medium),
                (Frequency.Two, Repeatability.Low),
                (Frequency.Four, Repeatability.High),
                (Frequency.Four, Repeatability.Medium),
                (Frequency.Four, Repeatability.Low),
                (Frequency.Ten, Repeatability.High),
                (Frequency.Ten, Repeatability.Medium),
                (Frequency.Ten, Repeatability.Low),
            };
        }
    }
}
