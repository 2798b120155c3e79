/*
 * Setting values for I2C chips, with no explicit numbers except in Current and BitResoloution.
 * AsicType and Frequency put Unknown last, at 12 and 5, while Current, BitResoloution and
 * MeasurementModes put their unknown or undefined member at 0.
 */
using QuaviTra.NetStd.Communication.Protocol.I2C.Commands;
using System;

namespace QuaviTra.NetStd.Communication.Protocol.I2C.Commands;

public enum AsicType {
	HTE005,
	HTE501,
	HTE002,
	TEE501,
	TEE002,
	HTE301,
	TEE301,
	HTE701,
	HTE003,
	HTE004,
	TDE501,
	TDE502,
	Unknown,
}

/// <summary>
/// Each code step adds 5 mA, so code n stands for 5n mA; for example, C_20mA is 4.
/// </summary>
public enum Current : short {
	C_Undefined = 0,
	C_5mA = 1,
	C_10mA = 2,
	C_15mA = 3,
	C_20mA = 4,
	C_25mA = 5,
	C_30mA = 6,
	C_35mA = 7,
	C_40mA = 8,
	C_45mA = 9,
	C_50mA = 10,
	C_55mA = 11,
	C_60mA = 12,
	C_65mA = 13,
	C_70mA = 14,
	C_75mA = 15,
	C_80mA = 16,
}

/// <summary>
/// Codes 1-7 are the bit count minus 7; for example, Bits_12 is 12 - 7 = 5.
/// </summary>
public enum BitResoloution : short {
	Bits_Unknown = 0,
	Bits_8 = 1,
	Bits_9 = 2,
	Bits_10 = 3,
	Bits_11 = 4,
	Bits_12 = 5,
	Bits_13 = 6,
	Bits_14 = 7,
	// Encoded as 0 like Bits_8 (see MeasurementModeComplex)
	OneTwo = 8
}


public enum HeatingState {
	Undefined,
	Off,
	On
}

public enum MeasurementModes {
	Unknown,
	Periodic,
	SingleShot,
	SingleShot_ClockStreching
}


public enum Frequency {
	Half,
	One,
	Two,
	Four,
	Ten,
	Unknown
}
