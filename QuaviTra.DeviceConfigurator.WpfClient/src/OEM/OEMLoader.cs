using QuaviTra.Downloader;

using WPFLocalizeExtension.Engine;

namespace QuaviTra.DeviceConfigurator.WpfClient.OEM;

/// <summary>
/// Holds what an OEM build changes: name, theme, update id and texts. This build is no OEM build.
/// </summary>
public class OEMLoader
{
    private OEMLoader()
    {
    }

    public static OEMLoader Instance { get; } = new OEMLoader();

    public bool IsOEM => false;

    public string OEMName => null;

    public AppId AppIdForUpdate => AppId.DeviceConfigurator;

    /// <summary>
    /// Gets the text of <paramref name="key"/> in the current language; an unknown key gives the key itself.
    /// </summary>
    public string ResolveResource(string key)
    {
        return Resources.Strings.Strings.ResourceManager.GetString(key, LocalizeDictionary.Instance.Culture) ?? key;
    }
}
