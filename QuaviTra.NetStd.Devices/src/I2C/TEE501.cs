/*
 * Device class for one ASIC type that adds measurement-mode features to the base ASIC device. The
 * constructor starts a periodic-measurement write in the background. Each feature object is
 * created on first access and then reused, and each access throws if its DeviceFeature is missing
 * from AvailableFeatures. ReadMeasurandsAsync chooses between the base class's periodic read and a
 * single-shot sequence, depending on the mode cached in the complex feature.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol.I2C;
using QuaviTra.NetStd.Communication.Protocol.I2C.Commands;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.I2C.Features;
using QuaviTra.NetStd.Devices.I2C.Features.MeasurementMode;
using QuaviTra.NetStd.Devices.MCP2221;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices.I2C
{
    internal class TEE501 : I2CAsicDeviceBase, II2CAsicDevice, II2CDevice
    {
        private IMeasurementModeFeature _measurementMode;
        private IMeasurementModeComplexFeature _measurementModeComplex;

        public TEE501(AsicID id, II2CProtocol i2c, string i2cUniqueID, DeviceIdentifier device)
            : base(id, i2c, i2cUniqueID, device)
        {
            // The write runs on the thread pool and is not awaited, so the constructor returns
            // before it finishes.
            Task.Run(async () => await StartPeriodicMeasurement.WriteAsync(i2c));
        }

        public IMeasurementModeComplexFeature MeasurementModeComplex
        {
            get
            {
                if (!this.AvailableFeatures.Contains(DeviceFeature.I2CChangeMeasurementComplexMode))
                {
                    throw new Exception("Feature: I2CChangeMeasurementComplexMode is not Available for Device: TEE501!");
                }

                if (this._measurementModeComplex == null)
                {
                    this._measurementModeComplex = new MeasurementModeComplexFeature(this.I2c);
                    // Humidity resolution changes are switched off for this device, while the
                    // temperature flag keeps its default of true.
                    this._measurementModeComplex.IsChangeHumidityResolutionAvailable = false;
                }

                return this._measurementModeComplex;
            }
        }
        public IMeasurementModeFeature MeasurementMode
        {
            get
            {
                if (!this.AvailableFeatures.Contains(DeviceFeature.I2CChangeMeasurementMode))
                {
                    throw new Exception("Feature: I2CChangeMeasurementMode is not Available for Device: TEE501!");
                }

                if (this._measurementMode == null)
                {
                    // Repeatability bytes read by the feature are decoded with
                    // ConvertByteToRepeatability below.
                    this._measurementMode = new MeasurementModeFeature(this.I2c, this.ConvertByteToRepeatability);
                }

                return this._measurementMode;
            }
        }

        /// <summary>
        /// This is evaluated on every access, combining the base _availableFeatures with live
        /// values and the complex measurement mode.
        /// </summary>
        public override HashSet<DeviceFeature> AvailableFeatures => _availableFeatures.Append(
            DeviceFeature.LiveValues,
            DeviceFeature.I2CChangeMeasurementComplexMode
            );

        /// <summary>
        /// A new array is built on each access. Each tuple holds the code, its limit (temperature
        /// -40 to 135, humidity -40 to 275) and the reference code, which is temperature for
        /// humidity.
        /// </summary>
        public override IReadOnlyCollection<(MVCode, Limit<double>, MVCode?)> AvailableMVCodes =>
            new[]
            {
                ( MVCode.Temperatur, new Limit<double>(-40, 135), default( MVCode? ) ),
                ( MVCode.RelativeHumidity, new Limit<double>(-40, 275), MVCode.Temperatur ),
            };

        public async Task<IReadOnlyDictionary<MVCode, double>> ReadMeasurandsAsync()
        {
            // Periodic reads are used whenever the cached mode is the periodic mode; any
            // other mode triggers a fresh single shot. The cached mode starts at the enum default
            // until something sets it.
            if (!this.AvailableFeatures.Contains(DeviceFeature.I2CChangeMeasurementComplexMode) ||
                this.MeasurementModeComplex.CurrentMode == MeasurementModes.Periodic)
            {
                return await this.ReadPeriodicMeasurementDataAsync();
            }
            else
            {
                return await this.ReadSingleMeasurementDataAsync();
            }
        }

        private async Task<IReadOnlyDictionary<MVCode, double>> ReadPeriodicMeasurementDataAsync()
        {
            return await base.ReadMeasurandsAsync();
        }

        private async Task<IReadOnlyDictionary<MVCode, double>> ReadSingleMeasurementDataAsync()
        {
            // True is passed only when the cached mode is the clock-stretching variant, so the
            // previous variant is repeated. Either call caches a single-shot mode, which keeps
            // later reads on this path.
            await this.MeasurementModeComplex.StartSingelShotModeAsync(
                this.MeasurementModeComplex.CurrentMode == MeasurementModes.SingleShot_ClockStreching);

            // There is a fixed 300 ms wait between starting the measurement and reading its
            // result.
            await Task.Delay(300);

            return await MeasurementRHTSingle.ReadAsync(this.I2c);
        }

        /// <summary>
        /// Only the low three bits decide the repeatability; for example 0x0D masks to 0b101 and
        /// gives High. Any other pattern gives Unknown.
        /// </summary>
        private Repeatability ConvertByteToRepeatability(byte data)
        {
            var rep = Repeatability.Unknown;
            switch (data & 0b00000111)
            {
                case 0b00000010:
                    rep = Repeatability.Low;
                    break;
                case 0b00000011:
                    rep = Repeatability.Medium;
                    break;
                case 0b00000101:
                    rep = Repeatability.High;
                    break;
                default:
                    rep = Repeatability.Unknown;
                    break;
            }

            return rep;
        }
    }
}
