/*
 * Flag bits of a 32-bit Ethernet state word; each member is one bit, so states combine with OR.
 */
using System;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Enum EthernetState_Bits
/// </summary>
[Flags]
public enum EthernetState : UInt32 {

	ModuleAvailable = 0x00000001,
	PoEActive = 0x00000002,
	DHCPClientActive = 0x00000004,
	GotDynamicIP = 0x00000008,
}
