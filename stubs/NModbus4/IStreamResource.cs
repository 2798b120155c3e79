// Stand-in for NModbus4 (Modbus.IO.IStreamResource): the stream a Modbus transport reads and writes.
namespace Modbus.IO
{
    public interface IStreamResource : IDisposable
    {
        int InfiniteTimeout { get; }

        int ReadTimeout { get; set; }

        int WriteTimeout { get; set; }

        void DiscardInBuffer();

        int Read(byte[] buffer, int offset, int count);

        void Write(byte[] buffer, int offset, int count);
    }
}
