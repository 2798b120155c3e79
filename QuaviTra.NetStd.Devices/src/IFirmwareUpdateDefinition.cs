/*
 * Describes a firmware update by its display version, release notes and local file path.
 */
using QuaviTra.NetStd.Devices.Resources;

namespace QuaviTra.NetStd.Devices
{
    public interface IFirmwareUpdateDefinition
    {
        string FirmwareVersionToDisplay { get; }
        string ReleaseNotes { get; }
        string LocalFilePath { get; }
    }
}
