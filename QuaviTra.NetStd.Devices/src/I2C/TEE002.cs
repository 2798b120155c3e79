using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol.I2C;
using QuaviTra.NetStd.Communication.Protocol.I2C.Commands;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.NetStd.Devices.I2C;

/// <summary>
/// Represents a TEE002 ASIC device.
/// </summary>
/// <param name="id">The ASIC identifier.</param>
/// <param name="i2c">The I2C communication protocol.</param>
/// <param name="i2cUniqueID">The I2C unique ID.</param>
/// <param name="device">The connected device via I2C.</param>
internal class TEE002 : I2CAsicDeviceWithDisplay
{
    /// <inheritdoc />
    public TEE002(AsicID id, II2CProtocol i2c, string i2cUniqueID, DeviceIdentifier device)
        : base(id, i2c, i2cUniqueID, device)
    {
    }

    /// <inheritdoc />
    public override HashSet<DeviceFeature> AvailableFeatures => _availableFeatures.Append(
        DeviceFeature.LiveValues,
        DeviceFeature.CustomerCalibration,
        DeviceFeature.FactorySettings);

    /// <inheritdoc />
    public override IReadOnlyCollection<(MVCode, Limit<double>, MVCode?)> AvailableMVCodes => new (MVCode MVCode, Limit<double> Limit, MVCode? Predecessor)[]
    {
        ((MVCode)1, new Limit<double>(-40, 130), null),
        ((MVCode)2, new Limit<double>(-40, 266), (MVCode)1),
    };

    /// <inheritdoc />
    public override int AvailableDisplayLines => 1;
}
