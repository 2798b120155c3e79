/*
 * Finds firmware update files for one or more hardware codes of a device.
 * GetDeviceFirmwareUpdatesAsync builds a FirmwareId for each hardware code and lets GetFilesAsync
 * ask the server for matching files, which are downloaded into the cache and checked against their
 * MD5. It then scans the cache and the extra search paths for firmware files and lets
 * FirmwareUpdateDefinition choose the suitable ones. GetDeviceFirmwareUpdateLocal runs the same
 * selection on one given file without contacting the server. Results are ordered newest first by
 * coded firmware version, then by build number.
 */
using QuaviTra.Downloader.DeviceFirmware;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading.Tasks;

namespace QuaviTra.Downloader;

public class FirmwareDownloader : DownloaderBase
{
    /// <summary>
    /// Extra folders searched besides the cache; whether any were given is also passed along when
    /// firmware files are parsed.
    /// </summary>
    private readonly IEnumerable<string> _additionalLocalSearchPaths;

    public FirmwareDownloader(string remoteUrl, string localPath, IEnumerable<string> additionalLocalSearchPaths, System.Threading.CancellationTokenSource? cancellationTokenSource = null)
       : base(remoteUrl, localPath, cancellationTokenSource)
    {
        _additionalLocalSearchPaths = additionalLocalSearchPaths;
    }

    /// <summary>
    /// Returns only files that were newly downloaded and verified in this call; files already in
    /// the cache are skipped and not listed. Any error, including one rethrown after a failed
    /// download, ends the loop over all remaining ids and returns the files collected so far.
    /// </summary>
    public async Task<IEnumerable<string>> GetFilesAsync(IEnumerable<FirmwareId> firmwareIds, string modelText)
    {
        var listDownloaded = new List<string>();
        try
        {
            // sample request values:
            //            AuthCode=051$CO2%WIN-CONFIGURATOR
            //            HWCode=051
            //            ModelCode=CO2
            //            DeviceFWVerion=01170004
            //            CfgSWID=WIN-CONFIGURATOR
            //            CfgSWVersion=04130002

            string appName = Assembly.GetEntryAssembly()?.GetName()?.Name ?? "QuaviTra.Downloader";
            // The entry assembly's name and version identify the calling application in every
            // request, with fixed fallbacks when either is unavailable.
            string appVersion = Assembly.GetEntryAssembly()?.GetName()?.Version?.ToString() ?? "1.0.0";
            foreach (FirmwareId firmwareId in firmwareIds)
            {
                // Both values are decimal and zero-padded, e.g. HWCode 81 becomes "00081" and
                // FWVersionCoded 1170004 becomes "01170004".
                string hwCode = firmwareId.HWCode.ToString().PadLeft(5, '0');
                string fwVersion = firmwareId.FWVersionCoded.ToString().PadLeft(8, '0');
                // AuthCode joins the padded hardware code, the model text and the application name
                // with '$' and '%'.
                var versionParameter = new FormUrlEncodedContent(
                    [
                        new KeyValuePair<string, string>("AuthCode", $"{hwCode}${modelText}%{appName}"),
                        new KeyValuePair<string, string>("HWCode", hwCode),
                        new KeyValuePair<string, string>("ModelCode", modelText),
                        new KeyValuePair<string, string>("DeviceFWVersion", fwVersion),
                        new KeyValuePair<string, string>("CfgSWID", appName),
                        new KeyValuePair<string, string>("CfgSWVersion", appVersion)
                    ]);

                string[] filenameList = (await GetResponseAsync(versionParameter)).Split('\n');
                foreach (string availableFilename in filenameList)
                {
                    var valuelList = availableFilename.Split(';');
                    // Each answer line is "path;x;md5"; shorter lines, such as a trailing empty
                    // one, are skipped. The path is always given the scheme prefix of the base
                    // URL.
                    if (valuelList.Length >= 3)
                    {
                        string remoteFileUrl = protocolPrefix + valuelList[0];
                        string fileMD5 = valuelList[2];
                        string localFilename = Path.Combine(localPath, Path.GetFileName(remoteFileUrl));
                        // An existing file is treated as already present, so it is neither
                        // downloaded again nor hashed.
                        if (!File.Exists(localFilename))
                        {
                            try
                            {
                                await DownloadFileAsync(new Uri(remoteFileUrl), localFilename, cancellationTokenSource);
                            }
                            catch
                            {
                                // Remove an incomplete file so it is not used later
                                if (File.Exists(localFilename))
                                {
                                    File.Delete(localFilename);
                                }
                                throw;
                            }

                            // Check if downloaded file has correct MD5
                            string downloadedFileMD5 = string.Empty;
                            using (var md5 = MD5.Create())
                            {
                                using (var stream = File.OpenRead(localFilename))
                                {
                                    // The hash becomes lowercase hex without dashes; the
                                    // comparison below also ignores case, so a server value in
                                    // either case matches.
                                    downloadedFileMD5 = BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty).ToLower();
                                }
                            }

                            // Delete downloaded file, if not the correct file
                            if (!fileMD5.Equals(downloadedFileMD5, StringComparison.OrdinalIgnoreCase))
                            {
                                // Deleting a mismatched file keeps later cache scans from picking
                                // it up.
                                File.Delete(localFilename);
                            }
                            else
                            {
                                // yes, collect the downloaded files to be able to return them
                                listDownloaded.Add(localFilename);
                            }
                        }
                    }
                }
            }
        }
        catch
        {
            // Deliver the list of downloaded firmware-files
        }

        return listDownloaded;
    }

    public async Task<IReadOnlyCollection<IFirmwareUpdateDefinition>> GetDeviceFirmwareUpdatesAsync(string modelText, ushort? bootloaderHwCode, string currentFwRev, uint? currentBuildNr, IReadOnlyList<ushort> hwCodes, IReadOnlyList<byte> majorVersions, IReadOnlyList<byte> minorVersions, IReadOnlyList<byte> revisions, bool allowDowngrade, bool skipHWCodeCheck, bool showBuildNrAndReleaseState, Action<string>? debugMessageCallback = null)
    {
        // The list returned by GetFilesAsync is not used; selection works from whatever firmware
        // files are on disk afterwards. A cancelled shared source ends the call with an empty
        // list.
        var fwIds = GetFirmwareIds(currentFwRev, bootloaderHwCode, hwCodes, majorVersions, minorVersions, revisions);

        // Download available fw files for the desired firmwareIds.
        await GetFilesAsync(fwIds, modelText);

        // No need to search local, because download was aborted
        if (cancellationTokenSource.IsCancellationRequested)
            return Array.Empty<IFirmwareUpdateDefinition>();

        // Collect available firmware files in the cache.
        var localCachePaths = new List<string>(_additionalLocalSearchPaths);
        // The cache path goes first. Paths that don't exist are dropped, trailing separators
        // trimmed and duplicates removed ignoring case, so a folder given as both "x\" and "X" is
        // scanned only once.
        localCachePaths.Insert(0, localPath);
        localCachePaths = localCachePaths.
            Where(x => Directory.Exists(x)).
            Select(x => x.TrimEnd(Path.DirectorySeparatorChar)).
            Distinct(StringComparer.InvariantCultureIgnoreCase).
            ToList();
        debugMessageCallback?.Invoke("searching paths for fw: " + string.Join(',', localCachePaths));

        var availableFirmwareFiles = new List<string>();
        foreach (var localCachePath in localCachePaths)
        {
            // The search is recursive, so firmware files in any subfolder of a search path are
            // included.
            var files = Directory.GetFiles(localCachePath, "*.ef?", SearchOption.AllDirectories);
            availableFirmwareFiles.AddRange(files);
        }

        // Create list of available fw in order to enable update to HWCode==0x0051
        // from HWCode==0x0002
        // that means from bootloader to application
        var list = new List<IFirmwareUpdateDefinition>();
        list.AddRange(GetDeviceFirmwareUpdates(availableFirmwareFiles.ToArray(), fwIds.ToArray(),
            modelText, currentFwRev, currentBuildNr, allowDowngrade, skipHWCodeCheck, showBuildNrAndReleaseState, debugMessageCallback));

        return list;
    }

    /// <summary>
    /// Runs the same selection as GetDeviceFirmwareUpdatesAsync, but on one given file only, with
    /// no server request and no cache scan.
    /// </summary>
    public IReadOnlyCollection<IFirmwareUpdateDefinition> GetDeviceFirmwareUpdateLocal(string filename, string modelText, ushort? bootloaderHwCode, string currentFwRev, uint? currentBuildNr, IReadOnlyList<ushort> hwCodes, IReadOnlyList<byte> majorVersions, IReadOnlyList<byte> minorVersions, IReadOnlyList<byte> revisions, bool allowDowngrade, bool skipHWCodeCheck, bool showBuildNrAndReleaseState, Action<string>? debugMessageCallback = null)
    {
        var fwIds = GetFirmwareIds(currentFwRev, bootloaderHwCode, hwCodes, majorVersions, minorVersions, revisions);

        // Create list of available fw in order to enable update to HWCode==0x0051
        // from HWCode==0x0002
        // that means from bootloader to application
        var list = new List<IFirmwareUpdateDefinition>();
        list.AddRange(GetDeviceFirmwareUpdates(new string[] { filename }, fwIds.ToArray(),
            modelText, currentFwRev, currentBuildNr, allowDowngrade, skipHWCodeCheck, showBuildNrAndReleaseState, debugMessageCallback));

        return list;
    }


    /// <summary>
    /// With a bootloader code, exactly one id is built from that code and the current firmware
    /// revision, and hwCodes is ignored. Otherwise each hardware code gets its own id: the i-th
    /// code uses the i-th major, minor and revision when majorVersions has that index, and the
    /// current revision when it does not. In that case minorVersions and revisions must be at least
    /// as long as majorVersions.
    /// </summary>
    private static FirmwareId[] GetFirmwareIds(string currentFwRev, ushort? bootloaderHwCode, IReadOnlyList<ushort> hwCodes, IReadOnlyList<byte> majorVersions, IReadOnlyList<byte> minorVersions, IReadOnlyList<byte> revisions)
    {
        var fwIds = new List<FirmwareId>();
        if (bootloaderHwCode is not null)
        {
            fwIds.Add(new FirmwareId()
            {
                HWCode = bootloaderHwCode.Value,
                FWVersionCoded = VersionFormat.BuildFirmwareVersionCoded(currentFwRev),
            });
        }
        else
        {
            for (int i = 0; i < hwCodes.Count; i++)
            {
                uint fwVersionCoded = VersionFormat.BuildFirmwareVersionCoded(currentFwRev);
                if (i < majorVersions.Count)
                {
                    fwVersionCoded = VersionFormat.BuildFirmwareVersionCoded(majorVersions[i], minorVersions[i], revisions[i]);
                }

                fwIds.Add(new FirmwareId()
                {
                    HWCode = hwCodes[i],
                    FWVersionCoded = fwVersionCoded
                });
            }
        }

        return fwIds.ToArray();
    }

    private IEnumerable<IFirmwareUpdateDefinition> GetDeviceFirmwareUpdates(string[] filenames, FirmwareId[] fwIds, string modelText, string currentFwRev, uint? currentBuildNr, bool allowDowngrade, bool skipHWCodeCheck, bool showBuildNrAndReleaseState, Action<string>? debugMessageCallback = null)
    {
        debugMessageCallback?.Invoke($"using {filenames.Length} potential fw files for {modelText} v{currentFwRev} ({string.Join(',', fwIds.Select(x => $"0x{x.HWCode:X4}"))})");

        // create fw definitions for all fw files in cache
        var firmwareUpdateFiles = new List<FirmwareUpdateDefinition>();
        foreach (var filename in filenames)
        {
            // Files that yield no definition, or one equal to a definition already collected, are
            // left out, so a file found in two search paths counts once.
            var fwUpdateFile = FirmwareUpdateDefinition.CreateFromFile(filename, _additionalLocalSearchPaths.Any());
            if ((fwUpdateFile is not null) && (!firmwareUpdateFiles.Contains(fwUpdateFile)))
            {
                debugMessageCallback?.Invoke($"create fw update definition for {Path.GetFileName(filename)} succeeded");
                firmwareUpdateFiles.Add(fwUpdateFile);
            }
        }

        // select most suitable fw for all fw update definitions
        var firmwareUpdateDefinitions = new List<FirmwareUpdateDefinition>();
        // Every id is matched against the same pool of parsed files, and the matches for all ids
        // are combined into one list.
        foreach (var fwId in fwIds)
        {
            var def = FirmwareUpdateDefinition.GetSuitableFirmwareUpdateDefinitions(fwId.HWCode, currentBuildNr, firmwareUpdateFiles, allowDowngrade ? 0 : fwId.FWVersionCoded, skipHWCodeCheck, showBuildNrAndReleaseState);
            debugMessageCallback?.Invoke($"{def.Count} suitable fw update definitions for 0x{fwId.HWCode:X4} with {fwId.FWVersionCoded} {currentBuildNr?.ToString() ?? "n/a"}");
            firmwareUpdateDefinitions.AddRange(def);
        }

        // prefer latest version, if more than one is available
        return firmwareUpdateDefinitions.
            OrderByDescending(x => x.FirmwareVersionCoded).
            ThenByDescending(x => x.BuildNumber).
            Cast<IFirmwareUpdateDefinition>();
    }
}
