/*
 * Holds a build number together with release state and release info text.
 */
namespace QuaviTra.Downloader.DeviceFirmware;

internal class BuildInfo
{
    public uint BuildNo { get; set; }

    public string ReleaseState { get; set; } = string.Empty;

    public string ReleaseInfo { get; set; } = string.Empty;
}
