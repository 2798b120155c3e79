/*
 * Picks transient or persistent configuration storage; Current and Runtime are aliases of
 * Transient (0).
 */
using System;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Enum ConfigStorageType
/// </summary>
public enum ConfigStorageType {
	Transient = 0,
	Persistent = 1,
	Current = Transient,
	Runtime = Transient
}
