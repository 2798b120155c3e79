/*
 * Synchronous I2C transfers that take the slave address on each call; WriteReadBytes writes data,
 * then reads length bytes, with an option to stop after the write.
 */
namespace QuaviTra.NetStd.Communication.TransmissionLayer;
internal interface ITransmissionLayerI2C {

	// Methods

	void Close ();
	void SoftClose ();
	bool SetClockDivisor (int clockDivisor);
	byte[] ReadBytes (byte address, int length);
	byte[] WriteReadBytes (byte address, byte[] data, int length, bool stopAfterSend);
	void WriteBytes (byte address, byte[] data);
}
