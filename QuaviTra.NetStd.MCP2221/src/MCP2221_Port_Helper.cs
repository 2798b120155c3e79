using System;using System.IO.Ports;using System.Linq;using System.Management;using Modbus.Device;using Modbus.IO;

#nullable enable

namespace QuaviTra.NetStd.MCP2221
{
    public static class MCP2221_Port_Helper
    {
        /// <summary>
        /// Returns an empty string when the HID device is absent, no matching COM entry exists, or
        /// the caption cannot be parsed.
        /// </summary>
        public static string GetConnectedComportName(int vid, int pid)
        {
            var comPortName = string.Empty;

            // 1. Prüfen ob der HID Chip überhaupt da ist.
            // 2. Wenn ja, das drucheln nach dem zugehörigen COM port.
            var mcp2221Hid = HidSharp.DeviceList.Local.GetHidDeviceOrNull(vendorID: vid, productID: pid);
            if (mcp2221Hid is null)
            {
                return comPortName;
            }

#pragma warning disable CA1416 // Validate platform compatibility
            // first - gets all the PnPEntity devices
            // this will return both normal devices (like USB) and virtual devices (like the redirected COM port with VID & PID)
            using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity WHERE ConfigManagerErrorCode = 0"))
            using (var collection = searcher.Get())
            {
                string? deviceInfoString = null;
                // The loop does not stop at the first match, so with several matching ports the
                // last one found wins.
                foreach (ManagementObject item in collection)
                {
                    if (item is null) continue;

                    // the Caption property is what you see in Device Manager
                    var caption = item[ "Caption" ];
                    if (caption is null) continue;

                    deviceInfoString = caption.ToString();
                    // ------------
                    // so far, I only need the COM port and the VID / PID combo.
                    // but there is lots more you can get out from this approach -
                    // eg the Description, Service, Status, and more
                    // ------------

                    if (deviceInfoString.Contains("(COM") &&
                        item.Path.Path.Contains(vid.ToString("X2"), StringComparison.OrdinalIgnoreCase) &&
                        item.Path.Path.Contains(pid.ToString("X2"), StringComparison.OrdinalIgnoreCase))
                    {
                        // ok, we found one!
                        try
                        {
                            // A caption like "USB Serial (COM4)" yields "COM4": the text from the
                            // first '(' with the parentheses trimmed.
                            comPortName = deviceInfoString.Substring(deviceInfoString.IndexOf("(")).Trim(new[] { '(', ')' });
                        }
                        catch (Exception)
                        {
                            comPortName = string.Empty;
                        }
                    }
                }
            }
#pragma warning restore CA1416 // Validate platform compatibility

            return comPortName;
        }


        /// <summary>
        /// For UART the given port is opened here; for I2C the port is unused and an invalid handle
        /// is replaced by a newly opened device.
        /// </summary>
        public static IModbusSerialMaster InitMaster(SerialPort port, MCP2221_Transport_Protocol mode, IntPtr handle, byte slaveAddress)
        {
            IModbusSerialMaster? master = null;
            if (mode == MCP2221_Transport_Protocol.Undefined)
            {
                throw new ArgumentException("Mode is not defined!", nameof(mode));
            }
            if (mode == MCP2221_Transport_Protocol.UART)
            {
                master                             = ModbusSerialMaster.CreateRtu(port);
                // UART timeouts are 500 ms with a single retry.
                master.Transport.WriteTimeout      = 500;
                master.Transport.ReadTimeout       = 500;
                master.Transport.Retries           = 1;
                port.Open();
            }
            else
            {
                if (MCP2221Helper.InvalidHandle(handle))
                {
                    handle = MCP2221Helper.OpenDevice();
                }
                // The stream takes the handle and closes it when the master's transport is
                // disposed.
                var stream = new Modbus_I2C_StreamResource(handle, slaveAddress);
                master = ModbusSerialMaster.CreateRtu(stream);
                // The I2C bus is set to 100 kHz, with a timeout of 10 and 5 retries, after the
                // master is built.
                MCP2221Helper.SetSpeed(handle, 100000);
                MCP2221Helper.SetAdvancedCommParams(handle, 10, 5);
            }
            return master;
        }


        /// <summary>
        /// The handle may also be closed by the transport's Dispose; CloseDevice only checks handle
        /// validity, not whether it is still open.
        /// </summary>
        public static void Close(IntPtr handle, SerialPort? port, IModbusSerialMaster? master)
        {
            if (!MCP2221Helper.InvalidHandle(handle))
            {
                MCP2221Helper.CloseDevice(handle);
            }
            port?.Close();
            port?.Dispose();
            master?.Transport?.Dispose();
            master?.Dispose();
            // The 200 ms pause gives the device and port time to be released before a reopen.
            System.Threading.Thread.Sleep(200);
        }


        /// <summary>
        /// Init an UART port.
        /// </summary>
        /// <param name="name">Port name like e.g.: "COM4"</param>
        /// <returns></returns>
        public static SerialPort InitPort(string name) => new SerialPort(name, 9600, Parity.None, 8, StopBits.One);
    }
}
