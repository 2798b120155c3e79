namespace QuaviTra.Downloader.DeviceFirmware;

/// <summary>
/// The block types of a firmware file; the values are the EE31 0xF1 actions that apply them.
/// </summary>
public enum BlockType
{
    Invalid = 0,

    BootloaderCommand = 0x28,

    MemoryContent = 0x32,

    ProgressInformation = 0x64
}
