namespace QuaviTra.Downloader.DeviceFirmware;

/// <summary>
/// A firmware package with its display version, release notes and data blocks.
/// </summary>
public interface IFirmwareUpdateDefinition
{
    IList<ushort> SuitableForHWCodes { get; }

    IList<BlockData> DataBlocks { get; }

    string FirmwareVersionToDisplay { get; }

    uint? BuildNumber { get; }

    bool IsDeveloperPreview { get; }

    string ReleaseNotes { get; }

    string LocalFilePath { get; }
}
