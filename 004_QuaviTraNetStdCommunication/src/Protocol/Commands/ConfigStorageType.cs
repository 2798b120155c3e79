using System;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Enum ConfigStorageType
/// </summary>
public enum ConfigStorageType {
	/// <summary>
	/// Transient is 0, so default(ConfigStorageType) is Transient.
	/// </summary>
	Transient = 0,
	Persistent = 1,
	Current = Transient,
	Runtime = Transient,
	// Used by 008's probe scan for the same read that its older copy makes with Runtime
	EE313 = Transient
}
