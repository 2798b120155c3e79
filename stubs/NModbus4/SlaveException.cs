// Stand-in for NModbus4 (Modbus.SlaveException): a Modbus exception response from the slave.
namespace Modbus
{
    public class SlaveException : Exception
    {
        public SlaveException(byte slaveAddress, byte functionCode, byte slaveExceptionCode)
            : base($"Function Code: {functionCode}, Exception Code: {slaveExceptionCode} (slave {slaveAddress})")
        {
            SlaveExceptionCode = slaveExceptionCode;
        }

        public byte SlaveExceptionCode { get; }
    }
}
