/*
 * Exposes a USB bridge that runs either as a COM port (UART) or as an HID device (I2C) and carries
 * Modbus traffic to the device behind it. AddIfNotExists puts the bridge into the port list under
 * its COM port name and replaces any plain port of that name. Scanning and mode changes follow the
 * same sequence. CloseAsync tears down the handle, serial port, protocol and device. InitModbus
 * rebuilds the master and protocol for the mode the bridge reports, and ScanDevice builds
 * McpComplexDevice from the first Modbus result. All instances share the static SlaveAddress and
 * the remembered port name.
 */
using QuaviTra.NetStd.Communication.Protocol.Modbus;
using QuaviTra.NetStd.Communication.Scan;
using QuaviTra.NetStd.Communication.Scan.Modbus;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.MCP2221;
using QuaviTra.NetStd.MCP2221;
using Modbus.Device;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices.Ports;

internal class MCP2221Port : IMCP2221Port
{
    /// <summary>
    /// Holds the COM port name from the last call that found the bridge; a non-null value tells the
    /// disconnected branch that CloseAll has not yet run.
    /// </summary>
    private static string _lastMcpPortName;
    SerialPort _serialPort;
    IModbusSerialMaster _modSerialMaster;
    nint _handle;
    IModbusProtocol _modbusProtocol;
    EEComplexDeviceMcp2221 _mcpComplexDevice;

    /// <summary>
    /// Each backing field has its own lock, so single reads and writes are atomic, but multi-step
    /// sequences such as CloseAsync are not held under one lock.
    /// </summary>
    private readonly object _comLock = new();
    private readonly object _modMasterLock = new();
    private readonly object _handleLock = new();
    private readonly object _transporModeLock = new();
    private readonly object _modbusLock = new();
    private readonly object _deviceLock = new();
    #region Properties

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the additional information.
    /// </summary>
    public string AdditionalInfo { get; set; }

    /// <summary>
    /// Gets or sets the MCP complex device.
    /// </summary>
    public EEComplexDeviceMcp2221 McpComplexDevice
    {
        get
        {
            lock (_deviceLock)
            {
                return _mcpComplexDevice;
            }
        }
        set
        {
            lock (_deviceLock)
            {
                _mcpComplexDevice = value;
            }
        }
    }

    public uint Vid { get; set; } = 1240u;

    public uint Pid { get; set; } = 221;

    public MCP2221_Transport_Protocol CurrentTransportMode
    {
        get
        {
            lock (_transporModeLock)
            {
                // Read from the device through the current handle on every access rather than
                // cached, so it reflects changes made by SetModeAsync.
                return MCP2221Helper.GetMode(this.Handle);
            }
        }
    }

    public string DevicePin { get; set; }

    #endregion Properties

    #region Protected Properties

    /// <summary>
    /// Gets the IModbusSerialMaster object for communication.
    /// </summary>
    public IModbusSerialMaster ModbusSerialMaster
    {
        get
        {
            lock (_modMasterLock)
            {
                return _modSerialMaster;
            }
        }
        private set
        {
            lock (_modMasterLock)
            {
                _modSerialMaster = value;
            }
        }
    }

    /// <summary>
    /// Gets the com port.
    /// </summary>
    protected SerialPort SerialPort
    {
        get
        {
            lock (_comLock)
            {
                return _serialPort;
            }
        }
        private set
        {
            lock (_comLock)
            {
                _serialPort = value;
            }
        }
    }

    /// <summary>
    /// Gets the MCP device handle.
    /// </summary>
    protected nint Handle
    {
        get
        {
            lock (_handleLock)
            {
                return _handle;
            }
        }
        private set
        {
            lock (_handleLock)
            {
                _handle = value;
            }
        }
    }

    /// <summary>
    /// Gets the modbus protocol.
    /// </summary>
    protected IModbusProtocol ModbusProtocol
    {
        get
        {
            lock (_modbusLock)
            {
                return _modbusProtocol;
            }
        }
        set
        {
            lock (_modbusLock)
            {
                _modbusProtocol = value;
            }
        }
    }

    #endregion Protected Properties

    #region Public Methods

    public static void AddIfNotExists(List<IDevicePort> portList, IEnumerable<IDevicePort> comPorts)
    {
        // An empty name means no bridge with this vendor and product id is connected.
        string mcpPortName = MCP2221_Port_Helper.GetConnectedComportName(1240, 221);
        if (!string.IsNullOrEmpty(mcpPortName))
        {
            _lastMcpPortName = mcpPortName;
            // mcp was connected  
            var mcpcom = comPorts.Where(p => p.Name.Equals(mcpPortName, StringComparison.OrdinalIgnoreCase) && p is IMCP2221Port).FirstOrDefault();

            // When comPorts already holds an MCP2221 port with this name (compared
            // case-insensitively), portList is left unchanged.
            if (mcpcom == null)
            {
                // add mcp as com in portlist
                var newMcp = new MCP2221Port() { Name = mcpPortName};

                // A plain COM port entry with the same name is dropped, so the bridge appears
                // once, as an MCP2221 port.
                var port = portList.Where(p => p.Name.Equals(mcpPortName, StringComparison.OrdinalIgnoreCase) && !(p is IMCP2221Port)).FirstOrDefault();
                if (port != null)
                {
                    portList.Remove(port);
                }
                portList.Add(newMcp);
            }
        }
        else
        {
            var mcps = portList.Where(c => c is IMCP2221Port).ToList();
            if (mcps != null && mcps.Count > 0)
            {
                portList.RemoveAll(mcps.Contains);
            }
            // CloseAll runs once per disconnect, on the first call after the bridge vanished;
            // clearing the name keeps later calls from repeating it.
            if (!string.IsNullOrEmpty(_lastMcpPortName))
            {
                _lastMcpPortName = null;
                MCP2221Helper.CloseAll();
            }
        }
    }

    /// <summary>
    /// Starts the scan.
    /// </summary>
    /// <returns>MCP device.</returns>
    public async Task<IReadOnlyCollection<IEEDevice>> StartScanAsync()
    {
        try
        {
            // Any earlier connection is released first, so each scan starts from a fresh handle,
            // serial port and Modbus master.
            await this.CloseAsync();

            if (await this.InitModbus(this.CurrentTransportMode))
            {
                if (await this.ScanDevice())
                {
                    return new List<IEEDevice> { this.McpComplexDevice }.AsReadOnly();
                }
            }
            // Empty when the mode is neither UART nor I2C, when the bridge reports a different
            // mode after setup, or when no device answered.
            return new List<IEEDevice>().AsReadOnly();

        }
        catch (Exception)
        {
            // try reset and disconnect
            MCP2221Helper.ResetDevice(this.Handle);
            // After the reset and a 500 ms wait, every failure in the scan reaches the caller as
            // an IOException naming this port.
            await Task.Delay(500);
            throw new System.IO.IOException("Please Reconnect the Port: \"" + this.Name + "\"");
        }
    }

    public async Task<bool> SetTransportMode(MCP2221_Transport_Protocol mode)
    {
        // Without a scanned device, protocol and master, the bridge is rebuilt and scanned first;
        // if no device answers, the mode is left unchanged and false is returned.
        if (McpComplexDevice == null || ModbusProtocol == null || ModbusSerialMaster == null)
        {
            await this.CloseAsync();
            await this.InitModbus(this.CurrentTransportMode);
            if (!await this.ScanDevice())
            {
                return false;
            }
        }

        // Already in the requested mode, so nothing is sent to the bridge.
        if (this.CurrentTransportMode == mode)
        {
            return true;
        }

        // SetModeAsync needs an open handle, and a new one is opened when the current one is
        // reported invalid.
        if (this.Handle.InvalidHandle())
        {
            this.Handle = MCP2221Helper.OpenDevice();
        }
        await MCP2221Helper.SetModeAsync(mode, this.Handle);
        // reinit the port
        await this.CloseAsync();
        // The master and protocol are rebuilt for the mode the bridge now reports, and the device
        // is rescanned; the result only tells whether the switch took effect, not whether a device
        // answered.
        await this.InitModbus(this.CurrentTransportMode);
        await this.ScanDevice();
        return this.CurrentTransportMode == mode;
    }

    public async Task CloseAsync()
    {
        await Task.Run(() =>
        {
            // Releases the transport objects, then disposes the protocol and device;
            // McpComplexDevice and Handle are reset so later checks see a closed port.
            MCP2221_Port_Helper.Close(this.Handle, this.SerialPort, this.ModbusSerialMaster);
            this.ModbusProtocol?.Dispose();
            this.McpComplexDevice?.Dispose();
            this.McpComplexDevice = null;
            this.Handle = IntPtr.Zero;
        });
    }

    #endregion Public Methods

    #region Protected methods

    /// <summary>
    /// Initializes Modbus COM or HID port.
    /// </summary>
    /// <param name="mode">The transport mode to initialize.</param>
    /// <returns>True if the port runs in the given mode.</returns>
    protected virtual Task<bool> InitModbus(MCP2221_Transport_Protocol mode)
    {
        return Task.Run(() =>
        {
            // UART mode talks over the COM port found by this port's Name; I2C mode opens a device
            // handle and builds the master on that.
            if (mode == MCP2221_Transport_Protocol.UART)
            {
                this.SerialPort = MCP2221_Port_Helper.InitPort(this.Name);
                this.ModbusSerialMaster = MCP2221_Port_Helper.InitMaster(this.SerialPort, mode, Handle, SlaveAddress);
            }
            else if (mode == MCP2221_Transport_Protocol.I2C)
            {
                this.Handle = MCP2221Helper.OpenDevice();
                this.ModbusSerialMaster = MCP2221_Port_Helper.InitMaster(this.SerialPort, mode, Handle, SlaveAddress);
            }
            else
            {
                // Any other mode leaves the master and protocol as they were and reports failure.
                return false;
            }

            // for scanning use hardcoded slave address
            this.ModbusProtocol = new ModbusProtocol(this.ModbusSerialMaster, SlaveAddress);

            // True only when the bridge reports the requested mode after setup.
            return this.CurrentTransportMode == mode;
        });
    }


    protected async virtual Task<bool> ScanDevice()
    {
        // Each scan rebuilds the connection for the currently reported mode, so callers need not
        // prepare it.
        await CloseAsync();
        await InitModbus(this.CurrentTransportMode);
        var mcp = await DeviceScan.StartMcp2221Async(this.ModbusProtocol);
        if (mcp != null && mcp.Modbus?.Length > 0)
        {
            // Only the first Modbus result becomes the complex device; any further results are
            // ignored.
            var device = await EEDeviceFactory.CreateDeviceAsync(mcp.Modbus.FirstOrDefault().ModbusProtocol);
            if (device != null)
            {
                this.McpComplexDevice = new EEComplexDeviceMcp2221(device);
            }
        }
        // McpComplexDevice is cleared by CloseAsync, so this returns true only when this scan
        // found a device.
        return this.McpComplexDevice != null;
    }

    #endregion Protected methods


    /// <summary>
    /// InitModbus uses this value for every instance; it is separate from
    /// IMCP2221Port.SlaveAddress.
    /// </summary>
    public static byte SlaveAddress { get; set; } = 95;

    public MCP2221Port()
    {
    }


}
