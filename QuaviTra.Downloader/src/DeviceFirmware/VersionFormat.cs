namespace QuaviTra.Downloader.DeviceFirmware;

/// <summary>
/// Provides helper functions to convert from/to the firmware version representations.
/// </summary>
public static class VersionFormat
{
    /// <summary>
    /// Formats the firmware version coded for display.
    /// </summary>
    /// <param name="coded">The firmware version coded.</param>
    /// <returns>String with the display format. </returns>
    public static string FormatFirmwareVersionForDisplay(uint coded)
    {
        SplitFirmwareVersionCoded(coded, out uint major, out uint minor, out uint revision);
        return FormatFirmwareVersionForDisplay(major, minor, revision);
    }

    /// <summary>
    /// Formats the firmware version for display.
    /// </summary>
    /// <param name="major">Major version number.</param>
    /// <param name="minor">Minor version number.</param>
    /// <param name="revision">Revision.</param>
    /// <returns></returns>
    public static string FormatFirmwareVersionForDisplay(uint major, uint minor, uint revision)
    {
        return $"{major}.{minor}.{revision}";
    }

    /// <summary>
    /// Splits the firmware version coded to major minor and revision.
    /// </summary>
    /// <param name="coded">The firmware version coded.</param>
    /// <param name="major">The major number.</param>
    /// <param name="minor">The minor number.</param>
    /// <param name="revision">The revision number.</param>
    public static void SplitFirmwareVersionCoded(uint coded, out uint major, out uint minor, out uint revision)
    {
        major = coded / 1000000;
        coded -= (major * 1000000);
        minor = coded / 1000;
        coded -= (minor * 1000);
        revision = coded;
    }

    /// <summary>
    /// Builds the firmware version coded.
    /// </summary>
    /// <param name="major">The major number.</param>
    /// <param name="minor">The minor number.</param>
    /// <param name="revision">The revision number.</param>
    /// <returns>Coded version (not suitable for display).</returns>
    public static uint BuildFirmwareVersionCoded(uint major, uint minor, uint revision = 0)
    {
        return (major * 1000000) + (minor * 1000) + revision;
    }

    /// <summary>
    /// Parses a string with following format to produce the coded firmware version.
    /// 'Major.Minor' or 'Major.Minor.Rev' or 'Major Rev. Minor'
    /// </summary>
    /// <param name="value">Value to parse.</param>
    /// <returns>Coded version (not suitable for display).</returns>
    public static uint BuildFirmwareVersionCoded(string value)
    {
        uint major = 0, minor = 0, revision = 0;

        value = value.Replace(" Rev. ", ".");

        int cnt = 0;
        foreach (string s in value.Split('.'))
        {
            ++cnt;
            switch (cnt)
            {
                case 1: // major
                    _ = uint.TryParse(s, out major);
                    break;
                case 2: // minor
                    _ = uint.TryParse(s, out minor);
                    break;
                case 3: // revision
                    _ = uint.TryParse(s, out revision);
                    break;
            }
        }

        return BuildFirmwareVersionCoded(major, minor, revision);
    }
}
