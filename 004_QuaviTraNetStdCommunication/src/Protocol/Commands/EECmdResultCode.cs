using System;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Enum EECmdResultCode
/// </summary>
public enum EECmdResultCode {
	/// <summary>
	/// There are no explicit values, so Failed is 0 and default(EECmdResultCode) means failure.
	/// Reordering the members changes the numbers.
	/// </summary>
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
	I2cDataNack,

	// Other names of the codes above, as the callers use them
	OK = Success,
	Ok = Success,
	Okay = Success,
	ACK = Success,
	NoError = Success,
	EE_SUCCESS = Success,
	CMD_CODE_OK = Success,
	Executed = Success,
	DidExecute = Success,
	Successful = Success,
	Nak = Failed,
	InvalidResponse = InvalidResult
}
