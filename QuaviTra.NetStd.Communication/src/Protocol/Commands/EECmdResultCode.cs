/*
 * Outcome codes for commands; with no explicit values, Failed is 0, so default(EECmdResultCode)
 * reads as failure.
 */
using System;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Enum EECmdResultCode
/// </summary>
public enum EECmdResultCode {
	Failed,
	Success,
	NeedUnlock,
	UnknownCmd,
	InvalidResult,
	InvalidParameter,
	Busy,
	Timeout,
	NoSubModule,
	NotAllowed,
	InvalidSlaveState,
	I2cDataNack
}
