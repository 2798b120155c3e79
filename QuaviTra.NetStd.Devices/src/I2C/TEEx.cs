/*
 * Display-equipped ASIC device that only overrides its feature set, measurand limits and display
 * line count; all other behaviour comes from I2CAsicDeviceWithDisplay.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol.I2C;
using QuaviTra.NetStd.Communication.Protocol.I2C.Commands;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.I2C.Features;
using QuaviTra.NetStd.Devices.MCP2221;
using System.Linq;
using QuaviTra.NetStd.Devices.Common;
using System.Collections.Generic;

namespace QuaviTra.NetStd.Devices.I2C
{
    internal class TEEx : I2CAsicDeviceWithDisplay
    {
        public TEEx(AsicID id, II2CProtocol i2c, string i2cUniqueID, DeviceIdentifier device)
            : base(id, i2c, i2cUniqueID, device)
        {
        }

        public override HashSet<DeviceFeature> AvailableFeatures => _availableFeatures.Append(
            DeviceFeature.LiveValues,
            DeviceFeature.CustomerCalibration,
            DeviceFeature.FactorySettings
            );

        /// <summary>
        /// A new list is built on each access: temperature from -40 to 130, and humidity from -40
        /// to 266 with temperature as its reference code.
        /// </summary>
        public override IReadOnlyCollection<(MVCode, Limit<double>, MVCode?)> AvailableMVCodes =>
            new List<(MVCode code, Limit<double> limit, MVCode? reference)>
            {
                ( MVCode.Temperatur, new Limit<double>(-40, 130), default( MVCode? ) ),
                ( MVCode.RelativeHumidity, new Limit<double>(-40, 266), MVCode.Temperatur ),
            };

        /// <summary>
        /// The display is reported as having a single line.
        /// </summary>
        public override int AvailableDisplayLines => 1;
    }
}
