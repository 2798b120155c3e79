/*
 * Requests a device id with an E² 0xEB read (class 11, category 182, id 0, parameter 0) and
 * decodes the reply as one 32-bit unsigned value.
 */
using QuaviTra.DataTypeConverter;
using QuaviTra.NetStd.Communication.Protocol.Commands.Emulation;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// Gets the BACnet device id.
    /// </summary>
    public class GetBACnetDeviceIDCmdParams : EECmd0xEBParamBase
    {
        public GetBACnetDeviceIDCmdParams() : base(11, 182, 0, 0)
        {
        }
    }

    /// <summary>
    /// Gets the BACnet device id.
    /// </summary>
    public class GetBACnetDeviceIDCmdResult : EECmdResultBase
    {
        public uint DeviceID { get; private set; }

        internal override int? CheckMinDataLength => 5;

        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            // Decodes bytes 1 to 4 in the order chosen by reverseByteOrder; the 5-byte minimum
            // covers them, and byte 0 is not used.
            DeviceID = ByteConverter.ToUInt32(Data, 1, reverseByteOrder);
        }
    }
}
