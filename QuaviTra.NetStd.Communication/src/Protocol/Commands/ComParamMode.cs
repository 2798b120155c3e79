using System;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Enum ComParamMode
/// </summary>
public enum ComParamMode {
	/// <summary>
	/// SaveAndAct is 0, so default(ComParamMode) is SaveAndAct.
	/// </summary>
	SaveAndAct = 0,
	ApplyUntilRestart = 1,
	SaveAndActAtRestart = 2
}
