/*
 * Describes the HTEx chip on top of the display-capable ASIC base class: it adds three features,
 * lists its measurands with their valid ranges, and reports two display lines.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol.I2C;
using QuaviTra.NetStd.Communication.Protocol.I2C.Commands;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.NetStd.Devices.I2C
{
    internal class HTEx : I2CAsicDeviceWithDisplay
    {
        public HTEx(AsicID id, II2CProtocol i2c, string i2cUniqueID, DeviceIdentifier device)
            : base(id, i2c, i2cUniqueID, device)
        {
        }

        public override HashSet<DeviceFeature> AvailableFeatures
        {
            get
            {
                return _availableFeatures.Append(DeviceFeature.LiveValues,
                    DeviceFeature.CustomerCalibration,
                    DeviceFeature.FactorySettings);
            }
        }

        public override IReadOnlyCollection<(MVCode, Limit<double>, MVCode?)>
            AvailableMVCodes
        {
            get
            {
                // TV is linked to T, and its range is T's range under x·9/5+32: -80 gives -112 and
                // 200 gives 392.
                return new[]
                {
                    (MVCode.RH, new Limit<double>(0, 100), (MVCode?)null),
                    (MVCode.T, new Limit<double>(-80, 200), (MVCode?)null),
                    (MVCode.TV, new Limit<double>(-112, 392), MVCode.T),
                };
            }
        }

        public override int AvailableDisplayLines
        {
            get { return 2; }
        }
    }
}
