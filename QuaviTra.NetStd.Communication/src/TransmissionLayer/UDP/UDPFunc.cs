/*
 * UDP function codes in which each response is its request plus one (Discovery 0x01 to 0x02,
 * TxData 0x32 to 0x33); NeedUUIDResponse has no request member.
 */
using System;

namespace QuaviTra.NetStd.Communication.TransmissionLayer.UDP;

/// <summary>
/// Enum UDPFunc
/// </summary>
public enum UDPFunc : Byte {
	Invalid = 0,
	Discovery = 0x01,
	DiscoveryResponse = 0x02,
	NeedUUIDResponse = 0x04,
	ReqCfg = 0x05,
	ReqCfgResponse = 0x06,
	SetCfg = 0x07,
	SetCfgResponse = 0x08,
	RxData = 0x1E,
	RxDataResponse = 0x1F,
	TxData = 0x32,
	TxDataResponse = 0x33
}
