/*
 * Even values lock and odd values unlock; 0-1 act on a measurand and 2-3 on a variant.
 */
using System;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Enum UnlockMeasurandMode
/// </summary>
public enum UnlockMeasurandMode {
	Lock_Measurand = 0,
	Unlock_Measurand = 1,
	Lock_Variant = 2,
	Unlock_Variant = 3
}
