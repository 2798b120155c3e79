/*
 * Translates between the single com-parameter byte exchanged with a device and a ComPortSettings
 * object, in both directions. GetComPortSettings decodes a received byte by masking separate bit
 * groups: bit 7 with bits 0–2 for baud rate, bit 6 for data bits, bits 3–4 for parity and bit 5
 * for stop bits. The GetXxxBits extension methods go the other way, mapping each setting of a
 * ComPortSettings to the matching bit enum for a new configuration. Settings with no matching code
 * are rejected with an ArgumentException. For example, 0x49 (0b01001001) decodes to 9600 baud, 7
 * data bits, no parity and one stop bit.
 */
using QuaviTra.NetStd.Communication.Protocol.Commands;
using System.IO.Ports;

namespace QuaviTra.NetStd.Communication;

/// <summary>
/// Factory to provide com port settings form received com param bits or receiveing com param bits for new settings
/// </summary>
public static class ComParamBitsFactory
{
    /// <summary>
    /// Get com port settings from com param bits received
    /// </summary>
    /// <param name="paramBits"></param>
    /// <returns></returns>
    public static ComPortSettings GetComPortSettings(byte paramBits)
    {
        // Each bit group below is checked with a chain of independent ifs; the masked values are
        // distinct, so at most one branch per group matches. A field whose pattern has no branch
        // keeps the value this new object starts with.
        ComPortSettings cps = new();
        // Bit 7 selects the range: when set, bits 0–3 pick 300 to 2400 baud; when clear, bits 0–6
        // pick 4800 to 115200. Patterns such as 0b10000100 or 0b00000111 leave Baudrate unset.
        byte bitsBaudRate = (byte)(paramBits & 0b10000111);
        if ((byte)(paramBits & 0b10000111) == 0b10000000)
            cps.Baudrate = 300;
        if (bitsBaudRate == 0b10000001)
            cps.Baudrate = 600;
        if (bitsBaudRate == 0b10000010)
            cps.Baudrate = 1200;
        if (bitsBaudRate == 0b10000011)
            cps.Baudrate = 2400;
        if (bitsBaudRate == 0b00000000)
            cps.Baudrate = 4800;
        if (bitsBaudRate == 0b00000001)
            cps.Baudrate = 9600;
        if (bitsBaudRate == 0b00000010)
            cps.Baudrate = 19200;
        if (bitsBaudRate == 0b00000011)
            cps.Baudrate = 38400;
        if (bitsBaudRate == 0b00000100)
            cps.Baudrate = 57600;
        if (bitsBaudRate == 0b00000101)
            cps.Baudrate = 76800;
        if (bitsBaudRate == 0b00000110)
            cps.Baudrate = 115200;

        // Bit 6 alone selects 7 (set) or 8 (clear) data bits, so Databits is always assigned.
        byte bitsBitCount = (byte)(paramBits & 0b01000000);
        if ((byte)(paramBits & 0b01000000) == 0b01000000)
            cps.Databits = 7;
        if (bitsBitCount == 0b00000000)
            cps.Databits = 8;

        // Bits 3–4 give 01 for none, 10 for odd and 11 for even; 00 leaves Parity unassigned.
        byte bitsParity = (byte)(paramBits & 0b00011000);
        if ((byte)(paramBits & 0b00011000) == 0b00001000)
            cps.Parity = Parity.None;
        if (bitsParity == 0b00010000)
            cps.Parity = Parity.Odd;
        if (bitsParity == 0b00011000)
            cps.Parity = Parity.Even;

        // Bit 5 alone selects two (set) or one (clear) stop bit, so Stopbits is always assigned.
        byte bitsStopBit = (byte)(paramBits & 0b00100000);
        if ((byte)(paramBits & 0b00100000) == 0b00100000)
            cps.Stopbits = StopBits.Two;
        if (bitsStopBit == 0b00000000)
            cps.Stopbits = StopBits.One;
        return cps;
    }

    /// <summary>
    /// Get baudrate bits for new settings
    /// </summary>
    /// <param name="portSettings"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentException"></exception>
    public static ComParamBits_Baudrate GetBaudrateBits(
        this ComPortSettings portSettings)
    {
        // Only the eleven rates that GetComPortSettings can decode are accepted; any other rate,
        // e.g. 14400, throws.
        return portSettings.Baudrate switch
        {
            300 => ComParamBits_Baudrate.Baud_300,
            600 => ComParamBits_Baudrate.Baud_600,
            1200 => ComParamBits_Baudrate.Baud_1200,
            2400 => ComParamBits_Baudrate.Baud_2400,
            4800 => ComParamBits_Baudrate.Baud_4800,
            9600 => ComParamBits_Baudrate.Baud_9600,
            19200 => ComParamBits_Baudrate.Baud_19200,
            38400 => ComParamBits_Baudrate.Baud_38400,
            57600 => ComParamBits_Baudrate.Baud_57600,
            76800 => ComParamBits_Baudrate.Baud_76800,
            115200 => ComParamBits_Baudrate.Baud_115200,
            _ => throw new ArgumentException("Invalid baud rate setting!"),
        };
    }

    /// <summary>
    /// Get bit count bit for new settings
    /// </summary>
    /// <param name="portSettings"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentException"></exception>
    public static ComParamBits_Data GetDataBits(
        this ComPortSettings portSettings)
    {
        // Only 7 or 8 data bits can be encoded, since the byte holds one bit for this setting.
        return portSettings.Databits switch
        {
            7 => ComParamBits_Data.Seven,
            8 => ComParamBits_Data.Eight,
            _ => throw new ArgumentException("Invalid data bits setting!"),
        };
    }

    /// <summary>
    /// Get parity bit for new settings
    /// </summary>
    /// <param name="portSettings"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentException"></exception>
    public static ComParamBits_Parity GetParityBits(
        this ComPortSettings portSettings)
    {
        // Mark and Space parity have no code in the byte and throw.
        return portSettings.Parity switch
        {
            Parity.None => ComParamBits_Parity.None,
            Parity.Odd => ComParamBits_Parity.Odd,
            Parity.Even => ComParamBits_Parity.Even,
            _ => throw new ArgumentException("Invalid parity setting!"),
        };
    }

    /// <summary>
    /// Get stop bit for new settings
    /// </summary>
    /// <param name="portSettings"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentException"></exception>
    public static ComParamBits_Stop GetStopBits(
        this ComPortSettings portSettings)
    {
        // StopBits.None and OnePointFive have no code in the byte and throw.
        return portSettings.Stopbits switch
        {
            StopBits.One => ComParamBits_Stop.One,
            StopBits.Two => ComParamBits_Stop.Two,
            _ => throw new ArgumentException("Invalid stop bits setting!"),
        };
    }

    private static bool BitsSet(byte bitField, byte bitsToCheck)
    {
        // True only when every bit of the mask is set, e.g. field 0b0110 with mask 0b0100 gives
        // true, while mask 0b0011 gives false.
        return (bitField & bitsToCheck) == bitsToCheck;
    }
}
