/*
 * Reports the outcome of an app update check: whether a new version was found, and its version
 * text.
 */
namespace QuaviTra.Downloader;

public interface IAppUpdateCheckResult
{
    bool FoundNewVersion { get; }

    bool FromBlob { get; }

    string Version { get; }
}
