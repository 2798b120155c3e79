/*
 * Holds one memory block: start address, block type, bytes and memory id.
 */
namespace QuaviTra.Downloader.DeviceFirmware;

public class BlockData
{
    public uint StartAddress { get; set; }

    public BlockType BlockType { get; set; }

    public byte[] Data { get; set; } = [];

    public byte MemoryId { get; set; }
}
