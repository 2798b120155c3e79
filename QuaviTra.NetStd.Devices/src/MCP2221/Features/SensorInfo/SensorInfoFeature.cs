/*
 * Reads a sensor's serial number, device name and firmware version over Modbus into one
 * SensorInfoData.
 */
using QuaviTra.NetStd.Communication.Protocol.Modbus.Commands;
using QuaviTra.NetStd.Devices.MCP2221.Features.BaseFeature;

namespace QuaviTra.NetStd.Devices.MCP2221.Features.SensorInfo;
public class SensorInfoFeature : FeatureBase, ISensorInfoFeature
{
    public SensorInfoFeature(Communication.Protocol.Modbus.IModbusProtocol transmission) : base(transmission)
    {
    }

    public Task<SensorInfoData> GetSensorInfoAsync()
    {
        // The three reads run one after another on a thread-pool task, and an exception in any of
        // them faults the returned task.
        return Task.Run(async () =>
        {
            SensorInfoData info = new();
            info.SerialNumber = await DeviceInfo.GetSerialNumberAsync(_transmission);
            info.Name = await DeviceInfo.GetDeviceNameAsync(_transmission);
            info.Version = await DeviceInfo.GetFwVersionAsync(_transmission);
            return info;
        });

    }
}
