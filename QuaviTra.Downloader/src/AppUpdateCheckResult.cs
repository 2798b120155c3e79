/*
 * Holds the outcome of an update check; the URI and a readable version string are set only when
 * the URL is non-empty and the packed number exceeds 1000000, otherwise FoundNewVersion stays
 * false.
 */
using System;

namespace QuaviTra.Downloader;

internal class AppUpdateCheckResult : IAppUpdateCheckResult
{
    public AppUpdateCheckResult(string updateUrl, int versionNumber, bool fromBlob)
    {
        FoundNewVersion = !string.IsNullOrEmpty(updateUrl) && versionNumber > 1000000;
        FromBlob = fromBlob;
        if (FoundNewVersion)
        {
            UpdateUri = new Uri(updateUrl);
            Version = CreateVersionString(versionNumber);
        }
    }

    public bool FoundNewVersion { get; }

    public bool FromBlob { get; }

    public static AppUpdateCheckResult Empty => new AppUpdateCheckResult(string.Empty, 0, false);
    /// <summary>
    /// Each access builds a new instance.
    /// </summary>
    public static AppUpdateCheckResult EmptyFromBlob => new AppUpdateCheckResult(string.Empty, 0, true);

    public Uri? UpdateUri { get; }

    public string Version { get; } = string.Empty;

    private static string CreateVersionString(int versionNumber)
    {
        if (versionNumber <= 1000000)
            return string.Empty;

        // Splits the packed number by thousands: 4013002 gives 4.13.2, and 1131000 gives 1.131
        // because a zero build is left out.
        int major = versionNumber / 1000000;
        versionNumber %= 1000000;
        int minor = versionNumber / 1000;
        versionNumber %= 1000;
        int build = versionNumber;

        var ret = $"{major}.{minor}";
        if (build > 0)
            ret += $".{build}";
        return ret;
    }
}
