using System;

namespace QuaviTra.NetStd.Communication.TransmissionLayer.UDP;

/// <summary>
/// Enum UDPClient
/// </summary>
public enum UDPClient : Byte {
	/// <summary>
	/// Invalid is 0, so a zeroed byte maps to Invalid.
	/// </summary>
	Invalid = 0,
	EE3xAdapter = 1,
	PCSW = 0x64
}
