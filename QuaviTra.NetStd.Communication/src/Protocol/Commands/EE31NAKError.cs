/*
 * Byte error codes that come with a NAK: bootloader errors use low values from 0x02 to 0x13, and
 * device and command errors fill 0xE0 to 0xFF.
 */
using System;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Enum EE31NAKError
/// </summary>
public enum EE31NAKError : byte {
	/// <summary>
	/// None is 0, so default(EE31NAKError) reads as no error.
	/// </summary>
	None = 0x00,
	Bootloader_Timeout = 0x02,
	Bootloader_PktLen_Mismatch = 0x05,
	Bootloader_Parity_Mismatch = 0x11,
	Bootloader_RxBuf_TooSlow = 0x12,
	Bootloader_Frame = 0x13,
	NoFurtherData = 0xE0,
	ListOrTbl_Order_Incorrect = 0xE7,
	External_Memory_Defect = 0xE8,
	RAM_Defect = 0xE9,
	FW_Incompatible = 0xEA,
	No_SubModule = 0xEB,
	No_CalibrationData = 0xEC,
	EEPROM_Defect = 0xED,
	Faulty_Humidity_C100 = 0xEE,
	Faulty_Humidity_C600 = 0xEF,
	Faulty_Flow_Min = 0xF0,
	Faulty_Flow_Max = 0xF1,
	Faulty_CO2_Min = 0xF2,
	Faulty_CO2_Max = 0xF3,
	Communication_Busy = 0xF9,
	Faulty_Temperature_R500 = 0xFA,
	Faulty_Temperature_R1800 = 0xFB,
	Invalid_Parameter = 0xFC,
	Command_Locked = 0xFD,
	Command_Unsupported = 0xFE,
	Checksum_Error_0x72 = 0xFF
}
