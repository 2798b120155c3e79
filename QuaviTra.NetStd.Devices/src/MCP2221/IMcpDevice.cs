/*
 * Describes a Modbus-connected MCP2221 device: its protocol, measurands with limits, features,
 * identity, feature objects and reading methods.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol.Modbus;

namespace QuaviTra.NetStd.Devices.MCP2221;
public interface IMcpDevice
{
    IModbusProtocol ModbusProtocol { get; }
    IReadOnlyCollection<(MVCode mVCode, Common.Limit<double> limit, MVCode? alsoApliesTo)> AvailableMVCodes { get; }
    HashSet<Devices.Features.DeviceFeature> AvailableFeatures { get; }
    String ModelText { get; }
    String Serial { get; }
    

    Features.MeasurementModes.IMeasurementModesFeature MeasurementModes { get; }
    Features.SensorSettings.ISensorSettingsFeature SensorSettings { get; }

    Task<IReadOnlyDictionary<MVCode, double>> ReadMeasurandsAsync();
    Task ReadDeviceInfo();

    /// <summary>
    /// Always builds an EE895EvalBoard and reads its identity; any exception in either step makes
    /// Create return null instead of throwing.
    /// </summary>
    public static async Task<IMcpDevice?> Create(IModbusProtocol modbus)
    {
        try
        {
            IMcpDevice device = new EE895EvalBoard(modbus);
            await device.ReadDeviceInfo();
            return device;
        }
        catch (Exception)
        {

            return null;
        }
    }
}
