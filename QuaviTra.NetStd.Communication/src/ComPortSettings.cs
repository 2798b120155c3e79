/*
 * Holds the frame settings of a serial port. FromString parses them from comma-separated or
 * compact text, and ToString writes them back in the compact form, which FromString accepts again.
 * Handshake is neither parsed nor printed, so a text round trip resets it to None. Equals, the
 * hash and the == and != operators all compare the same five properties. CopyFrom and Clone copy
 * all five.
 */
using System.Globalization;
using System.IO.Ports;

namespace QuaviTra.NetStd.Communication;

/// <summary>
/// Settings of a serial port (default 9600 8N1, no handshake)
/// </summary>
public class ComPortSettings : ICloneable
{
    public int Baudrate { get; set; } = 9600;

    public int Databits { get; set; } = 8;

    public Parity Parity { get; set; } = Parity.None;

    public StopBits Stopbits { get; set; } = StopBits.One;

    public Handshake Handshake { get; set; } = Handshake.None;

    /// <summary>
    /// Parses "9600,8,N,1", "9600 8N1" or "9600_8N1" (parity N, O, E, M or S; stop bits 1, 1.5 or 2)
    /// </summary>
    /// <param name="settings"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentException"></exception>
    public static ComPortSettings FromString(string settings)
    {
        // Null becomes empty text. That fails the checks below and throws ArgumentException
        // instead of a NullReferenceException. An empty string splits into one empty part, and the
        // compact check rejects it.
        string[] parts = (settings ?? string.Empty).Trim().Split(',');
        // One part means the compact form. The comma form, such as "9600,8,N,1", gives four parts
        // and skips this block.
        if (parts.Length == 1)
        {
            // "9600 8N1" / "9600_8N1": the frame part is data bits, parity letter, stop bits
            string[] baudFrame = parts[0].Split(' ', '_');
            // The frame needs at least three characters. The data bits are taken as the single
            // first character, so a two-digit count cannot be written here.
            if (baudFrame.Length != 2 || baudFrame[1].Length < 3)
                throw new ArgumentException($"Invalid port settings '{settings}'!");
            // Example: "9600 8N1.5" becomes "9600", "8", "N" and "1.5", the same four parts the
            // comma form yields.
            parts = [baudFrame[0], baudFrame[1].Substring(0, 1), baudFrame[1].Substring(1, 1), baudFrame[1].Substring(2)];
        }

        // NumberStyles.None rejects signs, spaces and decimal points inside the number. No range
        // is checked, so a baud rate of 0 is accepted.
        if (parts.Length != 4
            || !int.TryParse(parts[0].Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out int baudrate)
            || !int.TryParse(parts[1].Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out int databits))
            throw new ArgumentException($"Invalid port settings '{settings}'!");

        // Parity letters are matched case-insensitively, so "e" gives Even. Stop bits below must
        // match exactly.
        Parity parity = parts[2].Trim().ToUpperInvariant() switch
        {
            "N" => Parity.None,
            "O" => Parity.Odd,
            "E" => Parity.Even,
            "M" => Parity.Mark,
            "S" => Parity.Space,
            _ => throw new ArgumentException($"Invalid parity in port settings '{settings}'!"),
        };

        StopBits stopbits = parts[3].Trim() switch
        {
            "1" => StopBits.One,
            "1.5" => StopBits.OnePointFive,
            "2" => StopBits.Two,
            _ => throw new ArgumentException($"Invalid stop bits in port settings '{settings}'!"),
        };

        // Handshake is not set here, so it keeps its default of None.
        return new ComPortSettings
        {
            Baudrate = baudrate,
            Databits = databits,
            Parity = parity,
            Stopbits = stopbits,
        };
    }

    /// <summary>
    /// Copies all five properties. A null argument throws NullReferenceException.
    /// </summary>
    public void CopyFrom(ComPortSettings other)
    {
        Baudrate = other.Baudrate;
        Databits = other.Databits;
        Parity = other.Parity;
        Stopbits = other.Stopbits;
        Handshake = other.Handshake;
    }

    public object Clone()
    {
        // A shallow copy is complete, because every property is a value type.
        return MemberwiseClone();
    }

    public override bool Equals(object obj)
    {
        return obj is ComPortSettings other
            && Baudrate == other.Baudrate
            && Databits == other.Databits
            && Parity == other.Parity
            && Stopbits == other.Stopbits
            && Handshake == other.Handshake;
    }

    /// <summary>
    /// The hash uses the same five properties as Equals, so equal settings hash alike.
    /// </summary>
    public override int GetHashCode()
    {
        return HashCode.Combine(Baudrate, Databits, Parity, Stopbits, Handshake);
    }

    /// <summary>
    /// This calls the static object.Equals. Two nulls compare equal, and null against an instance
    /// gives false without calling the override on null.
    /// </summary>
    public static bool operator ==(ComPortSettings left, ComPortSettings right) => Equals(left, right);

    public static bool operator !=(ComPortSettings left, ComPortSettings right) => !Equals(left, right);

    public override string ToString()
    {
        string parity = Parity switch
        {
            Parity.Odd => "O",
            Parity.Even => "E",
            Parity.Mark => "M",
            Parity.Space => "S",
            _ => "N",
        };
        string stopbits = Stopbits switch
        {
            StopBits.Two => "2",
            StopBits.OnePointFive => "1.5",
            _ => "1",
        };
        // Example: Baudrate 19200, 7 data bits, Even parity and Two stop bits give "19200 7E2".
        // Handshake is left out.
        return $"{Baudrate} {Databits}{parity}{stopbits}";
    }
}
