/*
 * Byte codes selecting what to reset: the volume counters are 30-31, the min/max pairs are 50-61
 * with Min even and Max odd, and All is 255.
 */
using System;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Enum CounterResetType
/// </summary>
public enum CounterResetType : byte {
	Volume_Customer = 30,
	Volume_Total = 31,
	Temperature_Min = 50,
	Temperature_Max = 51,
	VolumetricFlow_Min = 52,
	VolumetricFlow_Max = 53,
	MassFlow_Min = 54,
	MassFlow_Max = 55,
	Velocity_Min = 56,
	Velocity_Max = 57,
	Volume_Min = 58,
	Volume_Max = 59,
	Pressure_Min = 60,
	Pressure_Max = 61,
	All = 255
}
