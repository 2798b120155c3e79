/*
 * Byte-level link: asynchronous reads and writes by buffer, offset and count, counts of pending
 * bytes, connection control, and a shared SemaphoreSlim exposed as CommunicationLock.
 * ReadBytesAsync returns the number of bytes it read.
 */
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Communication.TransmissionLayer;
public interface ITransmissionLayer {

	int BytesToRead { get; }
	int BytesToWrite { get; }
	SemaphoreSlim CommunicationLock { get; }
	bool Connected { get; }
	string InterfaceId { get; }
	bool IsOmniportTunnel { get; }
	void Disconnect ();
	void EnsureConnection ();
	Task<int> ReadBytesAsync (byte[] buffer, int offset, int count);

	Task SleepAsync (int milliSeconds);
	Task WriteBytesAsync (byte[] buffer, int offset, int count);
}
