/*
 * Byte codes for bus protocols and two special modes; members run from 174 up to 205, with 179
 * unused.
 */
using System;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Enum BusProtocol
/// </summary>
public enum BusProtocolType : byte {
	BootloaderMode = 174,
	OnlyReportDoNotSwitch = 175,
	/// <summary>
	/// INVALID is 176, not 0, so default(BusProtocolType) is 0 and matches no member.
	/// </summary>
	INVALID = 176,
	EE31Slave = 177,
	EE31Master = 178,
	E2Bus = 180,
	Modbus = 181,
	BACnet = 182,
	Meterbus = 183,
	UMB = 184,
	I2C = 185,
	EEASCII = 186,
	ModbusMaster = 187,
	CANopen = 188,
	IOLink = 189,
	// Protocols the device configurations name and no code above stands for
	PROFIBUS = 190,
	ModBus_TCP = 191,
	EE10 = 192,
	EE20 = 193,
	EE23 = 194,
	AsciiLight485 = 195,
	NoneOrCustomerSpecific11 = 196,
	NoneOrCustomerSpecific12 = 197,
	NoneOrCustomerSpecific16 = 198,
	EE_ASCII_CHECKSUM = 199,
	EE_ASCII_CHECKSUM_BIN = 200,
	RS485 = 201,
	EESensor = 202,
	EthernetStandard = 203,
	MCP2221 = 204,
	LPCommUSB = 205
}
