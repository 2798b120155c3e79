namespace QuaviTra.NetStd.Communication.TransmissionLayer;

using System.Runtime.CompilerServices;
using QuaviTra.NetStd.Communication.Protocol.Commands;

// Houses datasets commonly used to support EE31 emulation, and shared helper logic for the same, within a single object.
internal class EmulationEEPROM
{
    public KeyValuePair<ushort, byte[]> OffsetData { get; set; }

    public KeyValuePair<ushort, byte[]> GainData { get; set; }

    public KeyValuePair<ushort, byte[]> DateData { get; set; }

    public byte CmdGet { get; init; } = 0x6B;

    public byte CmdSet { get; init; } = 0x6F;

    /// <summary>
    /// Returns the stored bytes for a matching dataset address; an unknown address yields an empty
    /// array plus Invalid_Parameter.
    /// </summary>
    public EE31NAKError GetCmdData(ushort address, out byte[] data)
    {
        // Checked in order offset, gain, date, so when two keys are equal the earlier dataset
        // wins.
        if (OffsetData.Key == address) data = OffsetData.Value;
        else if (GainData.Key == address) data = GainData.Value;
        else if (DateData.Key == address) data = DateData.Value;
        else
        {
            data = Array.Empty<byte>();
            return EE31NAKError.Invalid_Parameter;
        }

        return EE31NAKError.None;
    }

    public EE31NAKError SetCmdData(byte[] data)
    {
        // Input shorter than seven bytes is rejected without changing any dataset.
        if (data.Length < 7) return EE31NAKError.Invalid_Parameter;
        OffsetData = new(OffsetData.Key, data[..4]);                                                // First four bytes: offset
        // Gain always resets to 1.0 and the date to today, whatever the remaining input bytes
        // hold.
        GainData = new(GainData.Key, BitConverter.GetBytes(1f));
        // Stored as day, month and year as an offset from 2000 in one byte, so 2025 is stored as 25.
        DateData = new(DateData.Key, [(byte)DateTime.Now.Day, (byte)DateTime.Now.Month, (byte)(DateTime.Now.Year - 2000)]);
        return EE31NAKError.None;
    }
}
