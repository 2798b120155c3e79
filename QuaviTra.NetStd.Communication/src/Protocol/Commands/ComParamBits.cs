/*
 * Four enums, each filling its own bits of one serial-settings byte, combined with OR: baud rate
 * in bits 0-2 plus bit 7, parity in bits 3-4, stop bits in bit 5 and data bits in bit 6. For
 * example, 9600 baud, eight data bits, no parity and one stop bit give 0x01 | 0x00 | 0x08 | 0x00 =
 * 0x09.
 */
using System;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Enum ComParamBits_Stop
/// </summary>
[Flags]
public enum ComParamBits_Stop : byte {
	One = 0b_0_0_000_000,
	Two = 0b_0_0_100_000
}

/// <summary>
/// Enum ComParamBits_Parity
/// </summary>
[Flags]
public enum ComParamBits_Parity : byte {
	/// <summary>
	/// None is 01 in bits 3-4, not zero, so a byte with both parity bits clear matches no member.
	/// </summary>
	None = 0b_0_0_001_000,
	Odd = 0b_0_0_010_000,
	Even = 0b_0_0_011_000
}

/// <summary>
/// Enum ComParamBits_Data
/// </summary>
[Flags]
public enum ComParamBits_Data : byte {
	Eight = 0b_0_0_000_000,
	Seven = 0b_0_1_000_000
}

/// <summary>
/// Enum ComParamBits_Baudrate
/// </summary>
[Flags]
public enum ComParamBits_Baudrate : byte {
	/// <summary>
	/// Bit 7 marks the slow rates, which reuse the low codes of 4800-38400; for example, Baud_1200
	/// is 0x82.
	/// </summary>
	Baud_300 = 0b_1_0_000_000,
	Baud_600 = 0b_1_0_000_001,
	Baud_1200 = 0b_1_0_000_010,
	Baud_2400 = 0b_1_0_000_011,
	Baud_4800 = 0b_0_0_000_000,
	Baud_9600 = 0b_0_0_000_001,
	Baud_19200 = 0b_0_0_000_010,
	Baud_38400 = 0b_0_0_000_011,
	Baud_57600 = 0b_0_0_000_100,
	Baud_76800 = 0b_0_0_000_101,
	Baud_115200 = 0b_0_0_000_110
}
