using System;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;


/// <summary>
/// Enum EE31Result
/// </summary>
enum EE31Result : byte {
	/// <summary>
	/// ACK and NAK use the ASCII control codes 0x06 and 0x15. This enum is internal.
	/// </summary>
	Invalid = 0x00,
	ACK = 0x06,
	NAK = 0x15
}

/// <summary>
/// Enum ResetCmdMode
/// </summary>
public enum ResetCmdMode {
	Warm = 0,
	Cold = 1,
	Watchdog = 2,
	ProductSpecificParameters = 3
}
