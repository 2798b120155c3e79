/*
 * Drives an HTE501 I2C sensor chip: the constructor starts periodic measurement, and
 * ReadMeasurandsAsync takes either the periodic values from the base class or a single-shot
 * reading, depending on the complex measurement mode, then merges in the values from
 * MeasurementsTD. The feature objects are created on first access and cached in fields, and each
 * accessor first checks AvailableFeatures and throws if the feature is not listed. Changing the
 * interval stops, rewrites, resets and restarts periodic measurement in that order.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol.I2C;
using QuaviTra.NetStd.Communication.Protocol.I2C.Commands;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.I2C.Features.Heating;
using QuaviTra.NetStd.Devices.I2C.Features.MeasurementMode;

namespace QuaviTra.NetStd.Devices.I2C
{
    internal class HTE501 : I2CAsicDeviceBase, II2CAsicDevice, II2CDevice
    {
        private IConstantCurrentHeatingFeature _heatingFeature;
        private IMeasurementModeFeature _measurementMode;
        private IMeasurementModeComplexFeature _measurementModeComplex;

        public HTE501(AsicID id, II2CProtocol i2c, string i2cUniqueID, DeviceIdentifier device)
            : base(id, i2c, i2cUniqueID, device)
        {
            // The start command runs on a task that is not awaited, so construction finishes
            // without waiting for the bus write.
            Task.Run(async () => { await StartPeriodicMeasurement.WriteAsync(i2c); });
        }

        public IConstantCurrentHeatingFeature ConstantCurrentHeating
        {
            get
            {
                // The check comes before the lazy creation, so an unlisted feature throws on every
                // access and the field stays null.
                if (!AvailableFeatures.Contains(DeviceFeature.I2CConstantCurrentHeater))
                {
                    throw new Exception("Feature: I2CConstantCurrentHeater is not Available for Device: HTE501!");
                }

                if (_heatingFeature == null)
                {
                    InitHeatingFeatures();
                }

                return _heatingFeature;
            }
        }

        public IMeasurementModeComplexFeature MeasurementModeComplex
        {
            get
            {
                if (!AvailableFeatures.Contains(DeviceFeature.I2CChangeMeasurementComplexMode))
                {
                    throw new Exception("Feature: I2CChangeMeasurementComplexMode is not Available for Device: HTE501!");
                }

                if (_measurementModeComplex == null)
                {
                    _measurementModeComplex = new MeasurementModeComplexFeature(I2c);
                }

                return _measurementModeComplex;
            }
        }

        public IMeasurementModeFeature MeasurementMode
        {
            get
            {
                if (!AvailableFeatures.Contains(DeviceFeature.I2CChangeMeasurementMode))
                {
                    throw new Exception("Feature: I2CChangeMeasurementMode is not Available for Device: HTE501!");
                }

                if (_measurementMode == null)
                {
                    _measurementMode = new MeasurementModeFeature(I2c);
                }

                return _measurementMode;
            }
        }

        public override HashSet<DeviceFeature> AvailableFeatures
        {
            get
            {
                // Only these three are added to the base set, so the MeasurementMode accessor
                // works only if the base set already holds I2CChangeMeasurementMode.
                return _availableFeatures.Append(DeviceFeature.LiveValues,
                    DeviceFeature.I2CChangeMeasurementComplexMode,
                    DeviceFeature.I2CConstantCurrentHeater);
            }
        }

        public override IReadOnlyCollection<(MVCode, Limit<double>, MVCode?)>
            AvailableMVCodes
        {
            get
            {
                // The third element links TV to T and TDF to TD and is null otherwise; the linked
                // limits follow x·9/5+32, e.g. 135 gives 275, while -40 maps to itself.
                return new[]
                {
                    (MVCode.RH, new Limit<double>(0, 100), (MVCode?)null),
                    (MVCode.T, new Limit<double>(-40, 135), (MVCode?)null),
                    (MVCode.TV, new Limit<double>(-40, 275), MVCode.T),
                    (MVCode.TD, new Limit<double>(-40, 135), (MVCode?)null),
                    (MVCode.TDF, new Limit<double>(-40, 275), MVCode.TD),
                };
            }
        }

        public async Task<IReadOnlyDictionary<MVCode, double>> ReadMeasurandsAsync()
        {
            IReadOnlyDictionary<MVCode, double> data;

            // The short-circuit keeps the MeasurementModeComplex getter, which throws for an
            // unlisted feature, from running when the feature is absent; only the two single-shot
            // modes take the single reading.
            if (!AvailableFeatures.Contains(DeviceFeature.I2CChangeMeasurementComplexMode) ||
                (MeasurementModeComplex.CurrentMode != MeasurementModes.SingleShot_ClockStreching &&
                 MeasurementModeComplex.CurrentMode != MeasurementModes.SingleShot))
            {
                data = await ReadPeriodicMeasurementDataAsync();
            }
            else
            {
                data = await ReadSingleMeasurementDataAsync();
            }

            var tdAndTfd = await MeasurementsTD.ReadAsync(I2c);

            // Union drops only identical pairs, so if both reads return the same code with
            // different values, ToDictionary throws.
            return data
                .Union(tdAndTfd)
                .ToDictionary(x => x.Key, x => x.Value);
        }

        public async Task WriteMeasurementIntervalAsync(IMeasurementInterval measurementInterval)
        {
            // The interval is written between a break and a soft reset, and periodic measurement
            // is started again last, as after construction.
            await Break.WriteAsync(I2c);
            await QuaviTra.NetStd.Communication.Protocol.I2C.Commands.MeasurementInterval.WriteAsync(I2c,
                measurementInterval.Value);
            await SoftReset.WriteAsync(I2c);
            await StartPeriodicMeasurement.WriteAsync(I2c);
        }

        private async Task<IReadOnlyDictionary<MVCode, double>> ReadPeriodicMeasurementDataAsync()
        {
            return await base.ReadMeasurandsAsync();
        }

        private async Task<IReadOnlyDictionary<MVCode, double>> ReadSingleMeasurementDataAsync()
        {
            // True is passed only in the clock-stretching single-shot mode.
            await MeasurementModeComplex.StartSingelShotModeAsync(
                MeasurementModeComplex.CurrentMode == MeasurementModes.SingleShot_ClockStreching);
            // A fixed 300 ms wait sits between the trigger and the read of the single-shot result.
            await Task.Delay(300);

            return await MeasurementRHTSingle.ReadAsync(I2c);
        }

        private void InitHeatingFeatures()
        {
            // Of the eight currents, only 30, 35 and 40 mA are set as unavailable; the others keep
            // the default of Available.
            _heatingFeature = new ConstantCurrentHeatingFeature(I2c)
            {
                AvailableHeatingCurrents =
                [
                    new HeatingCurrent { Current = Current.C_5mA, },
                    new HeatingCurrent { Current = Current.C_10mA, },
                    new HeatingCurrent { Current = Current.C_15mA, },
                    new HeatingCurrent { Current = Current.C_20mA, },
                    new HeatingCurrent { Current = Current.C_25mA, },
                    new HeatingCurrent { Available = false, Current = Current.C_30mA, },
                    new HeatingCurrent { Available = false, Current = Current.C_35mA, },
                    new HeatingCurrent { Available = false, Current = Current.C_40mA, },
                ]
            };
        }
    }
}
