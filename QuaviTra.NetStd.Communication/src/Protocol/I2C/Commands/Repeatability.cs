/*
 * Repeatability levels from Low (0) to High (2); Unknown is 3, not the default.
 */
namespace QuaviTra.NetStd.Communication.Protocol.I2C.Commands;
public enum Repeatability {
	Low,
	Medium,
	High,
	Unknown,
}
