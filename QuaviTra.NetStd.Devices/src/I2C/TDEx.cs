/*
 * Models the display-capable device that the ASIC factory creates for TDE501 and TDE502 chips,
 * which adds two extra temperature channels, Tx1 and Tx2, to the base measurands. Bulk reads merge
 * the base dictionary with the result of a MeasurementsTD read. Single reads for Tx1 or Tx2 go
 * straight to MeasurementsTD, and all other measurands go to the base class.
 */
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Communication.Protocol.I2C.Commands;

namespace QuaviTra.NetStd.Devices.I2C
{
    internal class TDEx : I2CAsicDeviceWithDisplay
    {
        public TDEx(AsicID id, QuaviTra.NetStd.Communication.Protocol.I2C.II2CProtocol i2c, string i2cUniqueID, DeviceIdentifier device) : base(id, i2c, i2cUniqueID, device) { }

        /// <summary>
        /// Extends the base feature set with live values, customer calibration and factory
        /// settings.
        /// </summary>
        public override HashSet<DeviceFeature> AvailableFeatures =>
            _availableFeatures.Append(DeviceFeature.LiveValues,
                                      DeviceFeature.CustomerCalibration,
                                      DeviceFeature.FactorySettings);

        /// <summary>
        /// Each entry pairs a measurand with its allowed range; Td and Tx2 name T and Tx1 in the
        /// third slot, while the others leave it null.
        /// </summary>
        public override IReadOnlyCollection<(MVCode, Limit<double>, MVCode?)> AvailableMVCodes
            => new (MVCode, Limit<double>, MVCode?)[]
            {
                (MVCode.RH, new Limit<double>(0, 100), null),
                (MVCode.T, new Limit<double>(-80, 200), null),
                (MVCode.Td, new Limit<double>(-112, 392), MVCode.T),

                (MVCode.Tx1, new Limit<double>(-40, 135), null),
                (MVCode.Tx2, new Limit<double>(-40, 275), MVCode.Tx1),
            };

        public override int AvailableDisplayLines => 2;

        public override async Task<IReadOnlyDictionary<MVCode, double>> ReadMeasurandsAsync()
        {
            var data = await base.ReadMeasurandsAsync();
            var measurements = await MeasurementsTD.ReadAsync(I2c);

            return data.Union(measurements)
                       .ToDictionary(x => x.Key, x => x.Value);
        }

        public override async Task<double> ReadMeasurandAsync(MVCode measurand)
        {
            // This class reads Tx1 and Tx2 from MeasurementsTD, so each such lookup performs a
            // full MeasurementsTD read and picks out one entry.
            if (measurand == MVCode.Tx1 ||
                measurand == MVCode.Tx2)
            {
                var measurements = await MeasurementsTD.ReadAsync(I2c);
                return measurements[measurand];
            }
            return await base.ReadMeasurandAsync(measurand);
        }
    }
}
