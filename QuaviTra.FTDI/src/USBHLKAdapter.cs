/*
 * Finds an FT232H-based adapter by its COM port name and drives an I2C bus through it. TryOpen
 * opens the matching device and builds the adapter, and EnableI2C then creates and configures the
 * MPSSE engine. Only after that do Send, Receive, SendReceive and Scan reach the bus, each as a
 * chain of I2C steps from start to stop. Results come back as USBHLKAdapterResult values that
 * carry an I2CStatus, the driver status and a message.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using FTD2XX_NET;

namespace QuaviTra.FTDI
{
    public class USBHLKAdapter
    {
        private readonly FTD2XX_NET.FTDI _ftdiDevice;
        private readonly FTD2XX_NET.FTDI.FT_DEVICE _type;
        /// <summary>
        /// TryOpen considers only devices of these types when it matches ports.
        /// </summary>
        private static readonly FTD2XX_NET.FTDI.FT_DEVICE[] _possibleTypes = [FTD2XX_NET.FTDI.FT_DEVICE.FT_DEVICE_232H];
        /// <summary>
        /// This stays null until EnableI2C runs, and while it is null the bus methods return Failed
        /// with FT_DEVICE_NOT_OPENED.
        /// </summary>
        private MPSSE? _mpsse;

        private USBHLKAdapter(FTD2XX_NET.FTDI device, FTD2XX_NET.FTDI.FT_DEVICE type)
        {
            _ftdiDevice = device;
            _type = type;
        }

        /// <summary>
        /// DisableI2C only resets the stored pin values and sends nothing; CyclePort then makes the
        /// device re-enumerate on USB before the handle is closed.
        /// </summary>
        public void Close()
        {
            DisableI2C();
            _ftdiDevice.CyclePort();
            _ftdiDevice.Close();
        }

        /// <summary>
        /// Closes the handle without cycling the port or touching the stored pin values.
        /// </summary>
        public void SoftClose()
        {
            _ftdiDevice.Close();
        }

        /// <summary>
        /// Throws for address 0 or a reversed range, then re-runs EnableI2C and probes each address
        /// with an empty write followed by a stop. Only addresses whose Send returns Ok are listed,
        /// so for range 0x48 to 0x4A with one device at 0x49, available is [0x49]. A driver failure
        /// during a probe only leaves that address out, and the method still returns Ok.
        /// </summary>
        public USBHLKAdapterResult Scan(byte addressStart, byte addressEnd, out byte[] available)
        {
            if (addressStart > addressEnd || addressStart == 0)
            {
                throw new ArgumentException("Invalid address range (start zero or larger than end).");
            }

            available = [];
            List<byte> result = [];
            USBHLKAdapterResult status = EnableI2C();
            if (!status.IsOk)
            {
                return status;
            }

            // The counter is an int so that an addressEnd of 255 still ends the loop.
            for (int i = addressStart; i <= addressEnd; ++i)
            {
                status = Send((byte)i, [], true);
                if (status.IsOk)
                {
                    result.Add((byte)i);
                }
            }

            available = [.. result];
            return USBHLKAdapterResult.Ok;
        }

        /// <summary>
        /// Runs a start, the address with the write bit, each byte of sendData, then a stop when
        /// stop is true. A Nak on the address or any byte ends the transfer with a stop and returns
        /// Nak with the stop's driver status. With stop false the bus is left held, so the next
        /// start, as in SendReceive, acts as a repeated start.
        /// </summary>
        public USBHLKAdapterResult Send(byte address, byte[] sendData, bool stop)
        {
            if (!_ftdiDevice.IsOpen || _mpsse == null)
            {
                return new(I2CStatus.Failed, FTD2XX_NET.FTDI.FT_STATUS.FT_DEVICE_NOT_OPENED, "Device is not open.");
            }

            FTD2XX_NET.FTDI.FT_STATUS status = I2C.SetStart(_mpsse);
            if (status != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
            {
                return new(I2CStatus.Failed, status, "Failed to set start.");
            }

            status = I2C.SendDeviceAddrAndCheckACK(_mpsse, address, false, out bool ack);
            if (status != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
            {
                return new(I2CStatus.Failed, status, "Failed to send device address.");
            }

            if (!ack)
            {
                status = I2C.SetStop(_mpsse);
                return new(I2CStatus.Nak, status, string.Empty);
            }

            foreach (byte val in sendData)
            {
                status = I2C.SendByteAndCheckACK(_mpsse, val, out ack);
                if (status != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
                {
                    return new(I2CStatus.Failed, status, "Failed to send byte.");
                }

                if (!ack)
                {
                    status = I2C.SetStop(_mpsse);
                    return new(I2CStatus.Nak, status, string.Empty);
                }
            }

            if (stop && I2C.SetStop(_mpsse) != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
            {
                return new(I2CStatus.Failed, status, "Failed to set stop.");
            }

            return USBHLKAdapterResult.Ok;
        }

        /// <summary>
        /// Sends the address with the read bit, then reads length bytes, acknowledging all but the
        /// last, and ends with a stop. A length of 0 reads nothing but still sends the stop, and a
        /// negative length makes the array allocation throw. A Nak on the address returns Nak with
        /// an empty receivedData.
        /// </summary>
        public USBHLKAdapterResult Receive(byte address, int length, out byte[] receivedData)
        {
            receivedData = [];

            if (!_ftdiDevice.IsOpen || _mpsse == null)
            {
                return new(I2CStatus.Failed, FTD2XX_NET.FTDI.FT_STATUS.FT_DEVICE_NOT_OPENED, "Device is not open.");
            }

            FTD2XX_NET.FTDI.FT_STATUS status = I2C.SetStart(_mpsse);
            if (status != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
            {
                return new(I2CStatus.Failed, status, "Failed to set start.");
            }

            status = I2C.SendDeviceAddrAndCheckACK(_mpsse, address, true, out bool ack);
            if (status != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
            {
                return new(I2CStatus.Failed, status, "Failed to send device address.");
            }

            if (!ack)
            {
                _ = I2C.SetStop(_mpsse);
                return new(I2CStatus.Nak, status, string.Empty);
            }

            receivedData = new byte[length];
            for (int i = 0; i < length; ++i)
            {
                status = I2C.ReadByte(_mpsse, i < (length - 1), out byte read);
                if (status != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
                {
                    return new(I2CStatus.Failed, status, "Failed to read byte.");
                }

                receivedData[i] = read;
            }

            return I2C.SetStop(_mpsse) != FTD2XX_NET.FTDI.FT_STATUS.FT_OK ? new(I2CStatus.Failed, status, "Failed to set stop.") : USBHLKAdapterResult.Ok;
        }

        /// <summary>
        /// Uses the same address for the write and the read. The read runs only after Send returns
        /// Ok, so a Nak or failure in the write is returned unchanged and receivedData stays empty.
        /// </summary>
        public USBHLKAdapterResult SendReceive(byte address, byte[] sendData, int length, out byte[] receivedData, bool stopAfterSend)
        {
            receivedData = [];

            if (!_ftdiDevice.IsOpen || _mpsse == null)
            {
                return new(I2CStatus.Failed, FTD2XX_NET.FTDI.FT_STATUS.FT_DEVICE_NOT_OPENED, "Device is not open.");
            }

            USBHLKAdapterResult sendStatus = Send(address, sendData, stopAfterSend);
            return !sendStatus.IsOk ? sendStatus : Receive(address, length, out receivedData);
        }

        /// <summary>
        /// Lists all driver nodes and keeps those whose type is in _possibleTypes. It opens each
        /// one in turn until one reports the COM port named by port, closing each non-matching
        /// device before the next. The index given to OpenByIndex is the node's position in the
        /// full list, taken before filtering, so it matches the driver's own numbering. Any
        /// exception becomes a NotInitialized result instead of escaping.
        /// </summary>
        public static bool TryOpen(string port, [NotNullWhen(true)] out USBHLKAdapter? adapter, out USBHLKAdapterResult resultInfo)
        {
            adapter = null;
            try
            {
                FTD2XX_NET.FTDI device = new();
                uint nodeCount = 0;
                FTD2XX_NET.FTDI.FT_STATUS status = device.GetNumberOfDevices(ref nodeCount);
                if (status != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
                {
                    resultInfo = new(I2CStatus.NotInitialized, status, "No FTDI device found.");
                    return false;
                }

                FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE[] nodes = new FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE[nodeCount];
                status = device.GetDeviceList(nodes);
                if (status != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
                {
                    resultInfo = new(I2CStatus.NotInitialized, status, "Failed to get FTDI device list.");
                    return false;
                }

                foreach ((uint Index, FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE Node) nodeInfo in nodes
                    .Select((x, i) => new { Index = (uint)i, Node = x })
                    .Where(x => _possibleTypes.Contains(x.Node.Type))
                    .Select(x => (x.Index, x.Node)).ToArray())
                {
                    _ = device.OpenByIndex(nodeInfo.Index);
                    status = device.GetCOMPort(out string comPort);
                    if (status == FTD2XX_NET.FTDI.FT_STATUS.FT_OK && comPort == port)
                    {
                        adapter = new USBHLKAdapter(device, nodeInfo.Item2.Type);
                        resultInfo = USBHLKAdapterResult.Ok;
                        return true;
                    }

                    _ = device.Close();
                }

                resultInfo = new(I2CStatus.NotInitialized, FTD2XX_NET.FTDI.FT_STATUS.FT_OTHER_ERROR, "No USB-HLK adapter found at " + port + ".");
            }
            catch (Exception ex)
            {
                resultInfo = new(I2CStatus.NotInitialized, FTD2XX_NET.FTDI.FT_STATUS.FT_OTHER_ERROR, ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Builds a fresh MPSSE on each call and does not check the result of Configure, so it
        /// returns Ok whenever the handle is open. The values 0x20 and 0x00 are stored only after
        /// Configure has sent its pin command, so they affect only the commands the I2C helpers
        /// build later, where 0x20 survives the 0xF8 mask as direction bit 5.
        /// </summary>
        public USBHLKAdapterResult EnableI2C(uint? customClockDivisor = null)
        {
            if (!_ftdiDevice.IsOpen)
            {
                return new(I2CStatus.NotInitialized, FTD2XX_NET.FTDI.FT_STATUS.FT_DEVICE_NOT_OPENED, "Device is not open.");
            }

            _mpsse = MPSSE.Create(_ftdiDevice, _type);
            _ = _mpsse.Configure(customClockDivisor);
            _mpsse.GpioLowDir = 0x20;
            _mpsse.GpioLowDat = 0x00;
            return USBHLKAdapterResult.Ok;
        }

        /// <summary>
        /// Resets only the stored values; no command is sent to the device here.
        /// </summary>
        private void DisableI2C()
        {
            if (_mpsse == null)
            {
                return;
            }

            _mpsse.GpioLowDir = 0x00;
            _mpsse.GpioLowDat = 0x00;
        }
    }
}
