/*
 * Identifies one emulated parameter by Class, Category, Id and Nr, and converts it to and from
 * command byte buffers.
 */
namespace QuaviTra.NetStd.Communication.Protocol.Commands.Emulation;

/// <summary>
/// Interface IEBParamEmulation
/// </summary>
internal interface IEBParamEmulation {
	ushort Class { get; }
	ushort Category { get; }
	uint Id { get; }
	byte Nr { get; }

	byte[] GetCmdBuffer (ushort busAddr, byte cmd);
	bool SetCmdBuffer (byte[] buffer);
}
