using System;
using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// Result class for command "Start Update" 0xf1 with function code 0xa.<br />
    /// Data: [status, flags, time to wait (ushort, ms)]; flag bit 0: the bootloader keeps the bus
    /// address, bit 1: the bootloader talks 9600 8N1.
    /// </summary>
    public class SwitchBootloaderCmdResult : EECmdResultBase
    {
        /// <summary>
        /// True when the bootloader listens to the bus address of the device, false for address 0.
        /// </summary>
        public bool KeepUsingBusAddr { get; private set; }

        /// <summary>
        /// True when the bootloader communicates with 9600 8N1.
        /// </summary>
        public bool SetTo96008N1 { get; private set; }

        /// <summary>
        /// The time in milliseconds to wait before the bootloader accepts commands.
        /// </summary>
        public UInt16 WaitForMs { get; private set; }

        internal override int? CheckMinDataLength => 4;

        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            this.KeepUsingBusAddr = (this.Data[1] & 0x01) != 0;
            this.SetTo96008N1 = (this.Data[1] & 0x02) != 0;
            this.WaitForMs = ByteConverter.ToUInt16(this.Data, 2, reverseByteOrder);
        }
    }
}
