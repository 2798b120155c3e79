/*
 * ASIC device that advertises only the Basic feature and no measured values, inheriting all other
 * behaviour from I2CAsicDeviceBase.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol.I2C;
using QuaviTra.NetStd.Communication.Protocol.I2C.Commands;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.MCP2221;
using System;
using System.Collections.Generic;

namespace QuaviTra.NetStd.Devices.I2C
{
    internal class UnknownAsicDevice : I2CAsicDeviceBase
    {
        public UnknownAsicDevice(AsicID id, II2CProtocol i2c, string i2cUniqueID, DeviceIdentifier device)
            : base(id, i2c, i2cUniqueID, device)
        {
        }

        /// <summary>
        /// A new set is built on each access and, unlike TEE501 and TEEx, it does not include the
        /// base _availableFeatures.
        /// </summary>
        public override HashSet<DeviceFeature> AvailableFeatures => new ()
        {
            DeviceFeature.Basic,
        };

        /// <summary>
        /// The empty array means callers iterating the measurands get no entries for this device.
        /// </summary>
        public override IReadOnlyCollection<(MVCode, Limit<double>, MVCode?)> AvailableMVCodes => Array.Empty<(MVCode code, Limit<double> limit, MVCode? reference)>();
    }
}
