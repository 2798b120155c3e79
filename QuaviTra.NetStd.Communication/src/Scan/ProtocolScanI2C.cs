/*
 * Scans an IOWarrior's I2C bus, or a USB-HLK adapter, for responding addresses and wraps each one
 * in an I2C protocol with a session unique ID.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuaviTra.FTDI;
using QuaviTra.NetStd.Communication.Protocol.I2C;
using QuaviTra.NetStd.Communication.TransmissionLayer;
using QuaviTra.NetStd.FastIOW;

namespace QuaviTra.NetStd.Communication.Scan
{
    internal class ProtocolScanI2C : ProtocolScanBase
    {
        public IOWarrior IOWarrior { get; set; }

        protected override async Task<ProtocolScanResult> DoScanAsync()
        {
            var task = Task.Run(() =>
            {
                var i2c = IOWarrior.GetPeripheral<II2c>();
                // An IOWarrior without an I2C peripheral gives an empty result rather than an
                // error.
                if (i2c == null)
                {
                    return ProtocolScanResult.Empty;
                }

                i2c.Enable(0);
                var byAddress = new List<ProtocolScanResultI2C>();

                // The loop counter is an int, so a range ending at 255 terminates; a byte counter
                // would wrap from 255 to 0 and never exceed the end. The range is inclusive at
                // both ends.
                for (int address = AddressRangeToScan.scanFromAddress; address <= AddressRangeToScan.scanToAddress; address++)
                {
                    if (i2c.IsAvailable((byte)address))
                    {
                        var item = ProtocolScanResultI2C.Get(i2c, (byte)address);
                        byAddress.Add(item);
                    }
                }

                return new ProtocolScanResult(byAddress.ToArray());
            });
            return await task;
        }

        /// <summary>
        /// Default range 1 to 127 covers the 7-bit addresses above zero.
        /// </summary>
        public (byte scanFromAddress, byte scanToAddress) AddressRangeToScan { get; set; } = new(1, 127);
    }

    public class ProtocolScanResultI2C
    {
        private ProtocolScanResultI2C(string uniqueID, II2CProtocol protocol)
        {
            UniqueID = uniqueID;
            I2CProtocol = protocol;
        }

        /// <summary>
        /// Contains a unique device ID for this session.
        /// </summary>
        public string UniqueID { get; }


        public II2CProtocol I2CProtocol { get; }

        /// <summary>
        /// The ID joins the IOWarrior serial number and the decimal address, so address 0x48 ends
        /// in "_72". The cast throws InvalidCastException if the peripheral does not implement
        /// IPeripheral.
        /// </summary>
        internal static ProtocolScanResultI2C Get(II2c i2cIOWarrior, byte deviceAddress)
        {
            var serialNumber = ((IPeripheral)i2cIOWarrior).IOWarrior.SerialNumber;

            return new(
                $"{serialNumber}_{deviceAddress}",
                new I2CProtocol(
                    deviceAddress, 
                    new TransmissionLayerIOWarrior(i2cIOWarrior)));
        }

        /// <summary>
        /// Scans addresses 1 to 127 on the adapter; here the address is written as two hex digits,
        /// so 0x48 ends in "_48". Every returned protocol shares the same adapter instance.
        /// </summary>
        internal static ProtocolScanResultI2C[] Get(string port, USBHLKAdapter adapter)
        {
            adapter.Scan(1, 127, out var responseAddresses);
            return responseAddresses.Select(x => new ProtocolScanResultI2C(
                $"{port}_{x:X2}",
                new I2CProtocol(
                    x, 
                    new TransmissionLayerUSBHLK(adapter)))).ToArray();
        }
    }
}
