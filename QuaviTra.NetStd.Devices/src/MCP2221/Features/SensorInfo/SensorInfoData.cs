/*
 * Holds the serial number, name and firmware version strings read from a sensor.
 */
namespace QuaviTra.NetStd.Devices.MCP2221.Features.SensorInfo;
public class SensorInfoData
{
    public String SerialNumber { get; set; } = null!;
    public String Name { get; set; } = null!;
    public String Version { get; set; } = null!;
}
