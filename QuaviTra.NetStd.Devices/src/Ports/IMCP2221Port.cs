using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.MCP2221;
using Modbus.Device;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices.Ports;

/// <summary>
/// Represents a device port provided by an MCP2221 USB bridge.
/// </summary>
public interface IMCP2221Port : IDevicePort
{
    /// <summary>
    /// Gets or sets the USB vendor id.
    /// </summary>
    uint Vid { get; set; }

    /// <summary>
    /// Gets or sets the USB product id.
    /// </summary>
    uint Pid { get; set; }

    /// <summary>
    /// Gets the current transport mode of the bridge.
    /// </summary>
    MCP2221_Transport_Protocol CurrentTransportMode { get; }

    /// <summary>
    /// Gets the IModbusSerialMaster object for communication.
    /// </summary>
    IModbusSerialMaster ModbusSerialMaster { get; }

    /// <summary>
    /// Switches the bridge to the given transport mode.
    /// </summary>
    /// <param name="mode">The requested transport mode.</param>
    /// <returns>True if the bridge runs in the requested mode afterwards.</returns>
    Task<bool> SetTransportMode(MCP2221_Transport_Protocol mode);

    /// <summary>
    /// Closes the port.
    /// </summary>
    Task CloseAsync();

    /// <summary>
    /// Gets or sets the Modbus slave address.
    /// </summary>
    public static byte SlaveAddress { get; set; }
}
