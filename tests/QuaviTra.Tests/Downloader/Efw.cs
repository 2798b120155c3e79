/*
 * Writes firmware images byte by byte for the downloader and updater tests. Build lays out a
 * header, the blocks made by Progress, Exec and Memory, an end byte and a checksum. TempDir
 * supplies fresh folders to write them to.
 */
using System.Text;
using QuaviTra.NetStd.Crc;

namespace QuaviTra.Tests.Downloader
{
    /// <summary>
    /// Builds firmware files (.efw, format 2) to the layout FirmwareUpdateDefinition reads.
    /// </summary>
    internal static class Efw
    {
        /// <summary>
        /// Header order: ASCII magic, format byte, the count of HW codes, each code as two
        /// BitConverter bytes, three version bytes, four build bytes, then the state text after its
        /// one-byte length, and a zero byte. Code count and state length are cast to one byte, so
        /// both must stay at or below 255.
        /// </summary>
        public static byte[] Build(ushort[] hwCodes, byte major, byte minor, byte rev, uint build = 1, string state = "Release", string notes = "", params byte[][] blocks)
        {
            var b = new List<byte>(Encoding.ASCII.GetBytes("EEFW")) { 0x02, (byte)hwCodes.Length };
            foreach (var hw in hwCodes)
                b.AddRange(BitConverter.GetBytes(hw));
            b.AddRange([major, minor, rev]);
            b.AddRange(BitConverter.GetBytes(build));
            b.Add((byte)state.Length);
            b.AddRange(Encoding.ASCII.GetBytes(state));
            b.Add(0);
            // The notes size counts the inner two-byte length as well. For "notes" that gives 7,
            // then 5, then the five characters.
            b.AddRange(BitConverter.GetBytes((ushort)(2 + notes.Length)));
            b.AddRange(BitConverter.GetBytes((ushort)notes.Length));
            b.AddRange(Encoding.ASCII.GetBytes(notes));
            foreach (var block in blocks)
                b.AddRange(block);
            b.Add(0x00);
            // The CRC-16/Modbus covers every byte so far, including the end byte, so changing any
            // earlier byte breaks the check.
            b.AddRange(BitConverter.GetBytes(Crc16Modbus.Get(b)));
            return b.ToArray();
        }

        /// <summary>
        /// A progress block has no length field and carries exactly two data bytes after its tag.
        /// </summary>
        public static byte[] Progress(byte a, byte b) => [0x64, a, b];

        public static byte[] Exec(params byte[] data) => [0x28, .. BitConverter.GetBytes((ushort)data.Length), .. data];

        /// <summary>
        /// After the tag come the memory id, the four-byte start address, the four-byte length and
        /// the data.
        /// </summary>
        public static byte[] Memory(byte memId, uint addr, byte[] data) => [0x32, memId, .. BitConverter.GetBytes(addr), .. BitConverter.GetBytes((uint)data.Length), .. data];

        /// <summary>
        /// Each call creates a new, empty folder named by a fresh GUID, so every caller gets its
        /// own folder; nothing here deletes it.
        /// </summary>
        public static string TempDir()
        {
            var dir = Path.Combine(Path.GetTempPath(), "qt001_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
