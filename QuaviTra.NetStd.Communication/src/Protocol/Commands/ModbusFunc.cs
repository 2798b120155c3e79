/*
 * Byte values of Modbus function codes; 0x0 is not a Modbus function and marks Invalid.
 */
namespace QuaviTra.NetStd.Communication.Protocol.Commands;

public enum ModbusFunc : byte {
	// https://techoverflow.net/2021/03/13/modbus-tutorial-working-with-function-codes/
	Invalid = 0x0,
	ReadCoils = 0x01,
	ReadDiscreteInputs = 0x02,
	/// <summary>
	/// 0x03 is the standard code for reading holding registers.
	/// </summary>
	HoldingRegisters = 0x03,
	ReadInputRegister = 0x04,
	WriteSingleRegisters = 0x06,
	WriteMultipleRegisters = 0x10
}
