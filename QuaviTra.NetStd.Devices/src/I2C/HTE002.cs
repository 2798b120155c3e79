using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol.I2C;
using QuaviTra.NetStd.Communication.Protocol.I2C.Commands;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.NetStd.Devices.I2C;

/// <summary>
/// Represents an HTE002 ASIC device.
/// </summary>
/// <param name="id">The ASIC identifier.</param>
/// <param name="i2c">The I2C communication protocol.</param>
/// <param name="i2cUniqueID">The I2C unique ID.</param>
/// <param name="device">The connected device via I2C.</param>
internal class HTE002 : I2CAsicDeviceWithDisplay
{
    /// <inheritdoc />
    public HTE002(AsicID id, II2CProtocol i2c, string i2cUniqueID, DeviceIdentifier device)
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
        ((MVCode)10, new Limit<double>(0, 100), null),
        ((MVCode)1, new Limit<double>(-80, 200), null),
        ((MVCode)2, new Limit<double>(-112, 392), (MVCode)1),
    };

    /// <inheritdoc />
    public override int AvailableDisplayLines => 2;
}
