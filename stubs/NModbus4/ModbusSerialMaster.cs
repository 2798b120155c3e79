// Stand-in for NModbus4 (Modbus.Device.IModbusMaster, IModbusSerialMaster, ModbusSerialMaster): Modbus RTU master, functions 0x03, 0x06, 0x10.
using System.IO.Ports;
using Modbus.IO;

namespace Modbus.Device
{
    public interface IModbusMaster : IDisposable
    {
        ModbusTransport Transport { get; }

        ushort[] ReadHoldingRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints);

        void WriteSingleRegister(byte slaveAddress, ushort registerAddress, ushort value);

        void WriteMultipleRegisters(byte slaveAddress, ushort startAddress, ushort[] data);
    }

    public interface IModbusSerialMaster : IModbusMaster
    {
    }

    public class ModbusSerialMaster : IModbusSerialMaster
    {
        private ModbusSerialMaster(ModbusTransport transport)
        {
            Transport = transport;
        }

        public ModbusTransport Transport { get; }

        public static ModbusSerialMaster CreateRtu(SerialPort serialPort)
        {
            return CreateRtu(new SerialPortAdapter(serialPort));
        }

        public static ModbusSerialMaster CreateRtu(IStreamResource streamResource)
        {
            return new ModbusSerialMaster(new ModbusTransport(streamResource));
        }

        /// <summary>
        /// Unlike NModbus4, which throws ArgumentException before sending unless numberOfPoints is
        /// from 1 to 125, this stub sends any count.
        /// </summary>
        public ushort[] ReadHoldingRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            byte[] response = Transport.UnicastMessage(slaveAddress, 0x03, [.. BigEndian(startAddress), .. BigEndian(numberOfPoints)], r =>
            {
                if (r[2] != numberOfPoints * 2)
                {
                    throw new IOException($"Unexpected byte count. Expected {numberOfPoints * 2}, received {r[2]}.");
                }
            });

            ushort[] registers = new ushort[numberOfPoints];
            for (int i = 0; i < numberOfPoints; i++)
            {
                registers[i] = (ushort)((response[3 + 2 * i] << 8) | response[4 + 2 * i]);
            }
            return registers;
        }

        public void WriteSingleRegister(byte slaveAddress, ushort registerAddress, ushort value)
        {
            byte[] pdu = [.. BigEndian(registerAddress), .. BigEndian(value)];
            Transport.UnicastMessage(slaveAddress, 0x06, pdu, r =>
            {
                if (!r.AsSpan(2, 4).SequenceEqual(pdu))
                {
                    throw new IOException("Response did not echo the written register and value.");
                }
            });
        }

        /// <summary>
        /// NModbus4 first rejects null data with ArgumentNullException, and empty data or more than
        /// 123 registers with ArgumentException; this stub frames whatever it gets.
        /// </summary>
        public void WriteMultipleRegisters(byte slaveAddress, ushort startAddress, ushort[] data)
        {
            byte[] pdu = [.. BigEndian(startAddress), .. BigEndian((ushort)data.Length), (byte)(data.Length * 2), .. data.SelectMany(BigEndian)];
            Transport.UnicastMessage(slaveAddress, 0x10, pdu, r =>
            {
                if (!r.AsSpan(2, 4).SequenceEqual(pdu.AsSpan(0, 4)))
                {
                    throw new IOException("Response did not match the start address and number of registers.");
                }
            });
        }

        private static byte[] BigEndian(ushort value) => [(byte)(value >> 8), (byte)value];

        public void Dispose()
        {
            Transport?.Dispose();
        }
    }
}
