using System;
using QuaviTra.NetStd.Communication.Protocol.Commands;

namespace QuaviTra.NetStd.Communication.Protocol.Omniport.Commands;

/// <summary>
/// Codes for Omniport commands results.
/// </summary>
public enum OmniportCommandResultCode {

	/// <summary>
	/// Success is 0, so default(OmniportCommandResultCode) reads as success.
	/// </summary>
	Success,

	Error,

	Timeout,

	Exception,

	NeedPin,

	WrongPin,

	NoSensor,

	OilParamAlreadyInUse,

	UnknownCommand
}
