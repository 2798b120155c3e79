/*
 * Mutable store of emulated parameters as byte arrays keyed by int, with the index of the last
 * bulk read kept alongside.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol.Commands.Emulation;
using System;
using System.Collections.Generic;

namespace QuaviTra.NetStd.Communication.TransmissionLayer;

/// <summary>
/// Interface IEmulationParameterStorage
/// </summary>
public interface IEmulationParameterStorage {
	int LastBulkReadIndex { get; set; }
	IDictionary<int, Byte[]> ParameterStorage { get; set; }
}
