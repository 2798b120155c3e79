/*
 * Pairs a hardware code with a coded firmware version for server queries.
 */
namespace QuaviTra.Downloader.DeviceFirmware;

public class FirmwareId
{
    public ushort HWCode { get; set; }

    public uint FWVersionCoded { get; set; }
}
