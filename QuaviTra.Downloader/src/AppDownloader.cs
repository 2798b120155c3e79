/*
 * Checks a remote source for a newer application installer and downloads it into the local cache.
 * CheckForAppUpdateAsync either lists blobs in a named storage container or, when no container is
 * given, posts a form request to the base URL. Both paths feed lines of the form "url;x;y" into
 * FindBestVersion, which keeps the entry whose packed version is highest and above the current
 * one. The resulting AppUpdateCheckResult then goes to DownloadVersionAsync, whose FromBlob flag
 * chooses between the blob client and the HTTP download from DownloaderBase. Failures become empty
 * results or an empty path rather than exceptions.
 */
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using QuaviTra.Downloader.DeviceFirmware;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace QuaviTra.Downloader;

public class AppDownloader : DownloaderBase
{
    #region Constructors

    /// <summary>
    /// Create an downloader instance, containing all necessary data.
    /// </summary>
    /// <param name="remoteUrl">Definition of the host base url.</param>
    /// <param name="localPath">Path to the local cache, where all downloaded fw or info files will be stored.</param>
    public AppDownloader(string remoteUrl, string localPath, CancellationTokenSource? cancellationTokenSource = null) : base(remoteUrl, localPath, cancellationTokenSource)
    {
    }

    #endregion

    #region Public methods
    /// <summary>
    /// Never throws for lookup problems: a missing container or any listing error gives
    /// EmptyFromBlob, and a null or empty container name falls back to the legacy form request.
    /// </summary>
    public async Task<IAppUpdateCheckResult> CheckForAppUpdateAsync(AppId appId, Version currentVersion, string? blobContainer = null)
    {
        if (string.IsNullOrEmpty(blobContainer))
            return await CheckForAppUpdateLegacyAsync(appId, currentVersion);

        try
        {
            // Retries are disabled and each network call times out after five seconds, so an
            // unreachable storage account drops quickly into the catch below instead of stalling
            // the update check.
            var options = new BlobClientOptions(BlobClientOptions.ServiceVersion.V2026_02_06)
            {
                Retry =
                {
                    MaxRetries = 0,
                    NetworkTimeout = TimeSpan.FromSeconds(5)
                }
            };

            var blobServiceClient = new BlobServiceClient(remoteUri, options);
            var containerClient = blobServiceClient.GetBlobContainerClient(blobContainer);
            if (!await containerClient.ExistsAsync())
            {
                return AppUpdateCheckResult.EmptyFromBlob;
            }

            var availableVersions = new List<string>();
            string? continuationToken = null;
            do
            {
                // Reads pages of up to 100 blobs and keeps the continuation token of the last page
                // read, so the outer loop can resume the listing from there.
                await foreach (var page in containerClient.GetBlobsAsync().AsPages(continuationToken, 100))
                {
                    // Keeps only blobs whose names start with the application id, ignoring case.
                    // The appended ";SIZE;MD5" gives each entry the three semicolon-separated
                    // fields FindBestVersion requires; only the first field, the full blob URL, is
                    // read there.
                    availableVersions.AddRange(page.Values
                        .Where(x => x.Name.StartsWith(appId.ToString(), StringComparison.OrdinalIgnoreCase))
                        .Select(b => $"{containerClient.Uri.AbsoluteUri}/{b.Name};SIZE;MD5"));
                    continuationToken = page.ContinuationToken;
                }
            } while (continuationToken != string.Empty);

            return FindBestVersion(availableVersions, currentVersion, true);
        }
        catch (Exception)
        {
            return AppUpdateCheckResult.EmptyFromBlob;
        }
    }

    /// <summary>
    /// Returns the local installer path, or an empty string when no newer version was found or the
    /// download failed. Only the concrete AppUpdateCheckResult carries UpdateUri, so any other
    /// implementation of the interface raises ArgumentException.
    /// </summary>
    public async Task<string> DownloadVersionAsync(IAppUpdateCheckResult downloadVersion)
    {
        ArgumentNullException.ThrowIfNull(downloadVersion, nameof(downloadVersion));

        if (!downloadVersion.FoundNewVersion)
            return string.Empty;

        var uri = (downloadVersion as AppUpdateCheckResult)?.UpdateUri ?? throw new ArgumentException($"{nameof(AppUpdateCheckResult.UpdateUri)} must not be null", nameof(downloadVersion));

        // clear cache
        try
        {
            // Removes earlier installers first so the cache keeps at most the one about to be
            // downloaded; a deletion error is ignored and does not stop the download.
            foreach (var filePath in Directory.GetFiles(localPath, "*.exe", SearchOption.TopDirectoryOnly))
            {
                File.Delete(filePath);
            }
        }
        catch
        {
        }

        // The local name is the last segment of the update URI, e.g. ".../SSETUP_01131000.EXE" is
        // saved as "SSETUP_01131000.EXE" inside the cache directory.
        var localFilename = Path.Combine(localPath, Path.GetFileName(uri.OriginalString));

        if (downloadVersion.FromBlob)
        {
            try
            {
                await new BlobClient(uri).DownloadToAsync(localFilename);

                return localFilename;
            }
            catch
            {
                return string.Empty;
            }
        }

        try
        {
            await DownloadFileAsync(uri, localFilename, cancellationTokenSource);
            return localFilename;
        }
        catch
        {
            return string.Empty;
        }
    }

    #endregion
    #region privat methods

    private async Task<IAppUpdateCheckResult> CheckForAppUpdateLegacyAsync(AppId appId, Version currentVersion)
    {
        try
        {
            // sample request values:
            //            AuthCode=%WIN-CONFIGURATOR
            //            SWID=WIN-CONFIGURATOR
            //            SWVersion=100000000

            // currentVesion from example above
            var packedCurrentVersion = $"{currentVersion.Major:00}{currentVersion.Minor:000}{currentVersion.Build:000}";

            // The current version is packed as two digits for major and three each for minor and
            // build, so 4.13.2 is sent as "04013002"; AuthCode is the id prefixed with "%".
            var versionString = new FormUrlEncodedContent(
                [
                    new KeyValuePair<string, string>("AuthCode", "%" + appId),
                    new KeyValuePair<string, string>("SWID", appId.ToString()),
                    new KeyValuePair<string, string>("SWVersion", packedCurrentVersion)
                ]);

            string versionList = await GetResponseAsync(versionString);
            var availableVersionNumbers = versionList.Split('\n');

            return FindBestVersion(availableVersionNumbers, currentVersion, false);
        }
        catch
        {
            // this exception occures in case no internet connection is available, or some error while reading
            // the server response or internal error.
            return AppUpdateCheckResult.Empty;
        }
    }

    /// <summary>
    /// Analysis version list for the version with the biggest build number.
    /// </summary>
    /// <param name="versionList">Each line of the list must contain: 'update-url;version;md5'</param>
    /// <returns>The entry of the versionList with the biggest build number.</returns>
    private AppUpdateCheckResult FindBestVersion(IEnumerable<string> versionList, Version currentVersion, bool fromBlob)
    {
        // currentVesion from caller context
        var packedCurrentVersion = $"{currentVersion.Major:00}{currentVersion.Minor:000}{currentVersion.Build:000}";

        // sample list members = "CONFI/SSETUP_01131000.EXE;SIZE;MD5"
        string resultUri = string.Empty;
        // Versions are compared as strings in ordinal order, which equals numeric order when both
        // have the same digit count, e.g. "01131000" sorts below "04013002".
        string highestVersion = string.Empty;
        foreach (string versionLine in versionList)
        {
            var versionLineValues = versionLine.Split(';');
            if (versionLineValues.Length >= 3)
            {
                // The 1st. edition contains the protocol in the url,
                // the 2nd. edition removes http://.
                // Therefore protocol handling implemented.
                string availableVersionUrl = versionLineValues[0].StartsWith("http", StringComparison.OrdinalIgnoreCase) ? versionLineValues[0] : $"{protocolPrefix}{versionLineValues[0]}";

                // The version is the text between the last '_' and the last '.', so
                // ".../SSETUP_01131000.EXE" yields "01131000"; an entry lacking either character,
                // or with its last '_' after its last '.', is skipped.
                int idx1 = availableVersionUrl.LastIndexOf('.');
                int idx2 = availableVersionUrl.LastIndexOf('_');
                if ((idx1 >= 0) && (idx2 >= 0) && (idx2 <= idx1))
                {
                    string availableVersion = availableVersionUrl.Substring(idx2 + 1, idx1 - idx2 - 1);
                    // The first candidate must beat the current version; each later one only has
                    // to beat the best found so far, which is already above the current version.
                    if (string.IsNullOrWhiteSpace(highestVersion))
                    {
                        if (string.CompareOrdinal(availableVersion, packedCurrentVersion) <= 0)
                            continue;
                    }
                    else
                    {
                        if (string.CompareOrdinal(availableVersion, highestVersion) <= 0)
                            continue;
                    }

                    highestVersion = availableVersion;
                    resultUri = availableVersionUrl;
                }
            }
        }

        // int.Parse turns "01131000" into 1131000, which AppUpdateCheckResult shows as 1.131; a
        // non-numeric segment throws here and the callers' catch blocks turn that into an empty
        // result.
        if (!string.IsNullOrWhiteSpace(resultUri))
            return new AppUpdateCheckResult(resultUri, int.Parse(highestVersion), fromBlob);

        return fromBlob ? AppUpdateCheckResult.EmptyFromBlob : AppUpdateCheckResult.Empty;
    }

    #endregion
}
