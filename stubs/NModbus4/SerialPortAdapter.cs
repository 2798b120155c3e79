// Stand-in for NModbus4 (Modbus.IO.SerialPortAdapter): a SerialPort as IStreamResource.
using System.IO.Ports;

namespace Modbus.IO
{
    internal class SerialPortAdapter : IStreamResource
    {
        private SerialPort _serialPort;

        public SerialPortAdapter(SerialPort serialPort)
        {
            _serialPort = serialPort;
            _serialPort.NewLine = "\r\n";
        }

        public int InfiniteTimeout => SerialPort.InfiniteTimeout;

        public int ReadTimeout
        {
            get => _serialPort.ReadTimeout;
            set => _serialPort.ReadTimeout = value;
        }

        public int WriteTimeout
        {
            get => _serialPort.WriteTimeout;
            set => _serialPort.WriteTimeout = value;
        }

        public void DiscardInBuffer() => _serialPort.DiscardInBuffer();

        public int Read(byte[] buffer, int offset, int count) => _serialPort.Read(buffer, offset, count);

        public void Write(byte[] buffer, int offset, int count) => _serialPort.Write(buffer, offset, count);

        public void Dispose()
        {
            _serialPort?.Dispose();
            _serialPort = null;
        }
    }
}
