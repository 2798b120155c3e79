/*
 * Read-only data about one found device: bus address, hardware code, model text, native protocol
 * byte and bootloader state.
 */
namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Interface IFoundDevice
/// </summary>
public interface IFoundDevice {
	ushort BusAddr { get; }
	ushort HwCode { get; }
	string ModelText { get; }
	byte NativeProtocol { get; }
	bool IsBootloader { get; }
}
