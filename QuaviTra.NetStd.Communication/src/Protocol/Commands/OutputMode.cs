/*
 * Byte codes for an output's mode: 0 current, 1 voltage, 16-18 relay modes, 32 pulse, 255
 * inactive; Window is an alias of Relay_Window (17).
 */
using System;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Enum OutputMode
/// </summary>
public enum OutputMode : byte {
	Current = 0,
	Voltage = 1,
	Relay_Hysteresis = 16,
	Relay_Window = 17,
	Relay_ErrorIndication = 18,
	Pulse = 32,
	Inactive = 255,
	Window = Relay_Window
}
