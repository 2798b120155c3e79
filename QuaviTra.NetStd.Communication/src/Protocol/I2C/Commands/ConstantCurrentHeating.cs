/*
 * Reads and changes one heater settings byte at memory address 0x08, reached with the same
 * two-byte command for reads and writes. The low three bits hold the state (0b111 off, 0b110 on,
 * anything else undefined), and the upper bits hold the Current enum value minus one. The
 * single-field setters read the byte first and put the other field back, while
 * SetHeaterSettingsAsync writes both fields at once without reading.
 */
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Communication.Protocol.I2C.Commands
{
    public class ConstantCurrentHeating
    {
        private static readonly byte[] _readCmd = { 0x72, 0xA7 };
        private static readonly byte _memAddress = 0x08;

        public static async Task<Current> GetCurrentHeatingCurrentAsync(II2CProtocol i2c)
        {
            var bytes = await GetHeaterSettings(i2c);
            return GetCurrentFromSettings(bytes[0]);

        }

        public static async Task<HeatingState> GetHeatingStateAsync(II2CProtocol i2c)
        {
            var bytes = await GetHeaterSettings(i2c);
            return GetStateFromSettings(bytes[0]);
        }

        public static async Task SetHeatingCurrentAsync(II2CProtocol i2c, Current current)
        {
            var state = await GetHeatingStateAsync(i2c);

            // For example, a Current whose value is 3 becomes 2 << 3 = 0x10, and adding 0x06 for
            // On gives 0x16. A state read back as Undefined is written as off, because only On
            // maps to 0x06.
            var val = (short)current - 1;
            val = (val << 3) + GetHeatingStateByte(state);
            await i2c.WriteAsync(_readCmd, _memAddress, new byte[] { (byte)val });
        }

        public static async Task SetHeatingStateAsync(II2CProtocol i2c, HeatingState state)
        {
            var bytes = await GetHeaterSettings(i2c);
            byte val = 0x07;
            if (state == HeatingState.On)
            {
                val = 0x6;
            }

            // Masking with 0xF8 keeps the stored current bits and replaces only the three state
            // bits.
            val = (byte)((bytes[0] & 0xF8) | val);
            await i2c.WriteAsync(_readCmd, _memAddress, new byte[] { val });
        }

        public static async Task SetHeaterSettingsAsync(II2CProtocol i2C, HeatingState state, Current current)
        {
            var val = (byte)((short)current - 1);
            val <<= 3;
            val |= GetHeatingStateByte(state);
            await i2C.WriteAsync(_readCmd, _memAddress, new byte[] { val });
        }

        private static byte GetHeatingStateByte(HeatingState state)
        {
            byte val = 0x07;
            if (state == HeatingState.On)
            {
                val = 0x6;
            }
            return val;
        }

        private static Task<byte[]> GetHeaterSettings(II2CProtocol i2c)
        {
            return i2c.ReadAsync(_readCmd, _memAddress, 1);
        }

        private static HeatingState GetStateFromSettings(byte settings)
        {
            HeatingState state = HeatingState.Undefined;
            var heatingOff = settings & 0x07;
            if (heatingOff == 0x07)
            {
                state = HeatingState.Off;
            }
            else if (heatingOff == 0x06)
            {
                state = HeatingState.On;
            }
            return state;
        }

        private static Current GetCurrentFromSettings(byte settings)
        {
            // Reverses the packing: 0x16 >> 3 = 2, and adding one gives 3.
            return (Current)((short)(settings >> 3) + 1);
        }
    }
}
