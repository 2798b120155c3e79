/*
 * Checks a remote server for newer device firmware and then launches a locally installed update
 * tool or opens a product page. InitFeature has to run first, because it stores the init data
 * (both URLs) and looks up the tool's install folder in the registry. ReadFromDeviceAsync
 * downloads a newline-separated list of zip archives and opens each one. It checks the version in
 * the device-specific .hex entry name against a minimum-firmware rule in the archive's text file.
 * The outcome goes into IsFirmwareUpdateAvailable and LatestVersionFound, and
 * StartOrDownloadUpdateApp uses the folder found during init.
 */
using System.Diagnostics;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using QuaviTra.NetStd.Communication.Logging;
using QuaviTra.NetStd.Communication.Protocol.Omniport;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.NetStd.Devices.Omniport.Features;

/// <summary>
/// Resembles the omniport firmware update feature.
/// </summary>
public class OmniportFeatureFirmwareUpdate : OmniportFeature
{
    /// <summary>
    /// Gets the DeviceFeature associated with this instance.
    /// </summary>
    /// <value>A DeviceFeature value representing the omniport firmware update feature.</value>
    public override DeviceFeature DeviceFeature => DeviceFeature.OmniportFirmwareUpdate;

    /// <summary>
    /// Contains the value from ResponseFileSeparator that separates entries in the response
    /// as one string.
    /// </summary>
    private static readonly string ResponseFileSeparator = Environment.NewLine;

    /// <summary>
    /// Contains the expected file extension of the response files.
    /// </summary>
    private static readonly string ResponseFileExt = ".zip";

    /// <summary>
    /// Contains the name of the firmware update app.
    /// </summary>
    private static readonly string InstalledAppName = "ProXupdate";

    /// <summary>
    /// Contains the registry search path to search for any installed application.
    /// </summary>
    private static readonly string InstalledAppRegSearchPath = "SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall";

    /// <summary>
    /// Contains the feature init data.
    /// </summary>
    private OmniportFirmwareUpdateInitData _firmwareInitData = null!;

    /// <summary>
    /// Gets a value that indicates whether a newer firmware version is available.
    /// </summary>
    public bool IsFirmwareUpdateAvailable { get; private set; }

    /// <summary>
    /// Gets a value that denotes the latest found firmware version.
    /// </summary>
    public string LatestVersionFound { get; private set; } = null!;

    /// <summary>
    /// Gets a value with the installed firmware app location.
    /// </summary>
    public string? InstalledFirmwareUpdateToolLocation { get; private set; } = null!;

    #region Application Logic
    /// <summary>
    /// Starts the properly installed firmware update tool / downloads the app from the website.
    /// </summary>
    /// <remarks>
    /// On success, this object shouldn't be used anymore, because the device will be
    /// disconnected from the application.
    /// </remarks>
    /// <returns>true if the app could start.</returns>
    public bool StartOrDownloadUpdateApp()
    {
        if (!string.IsNullOrEmpty(InstalledFirmwareUpdateToolLocation))
        {
            // Returns whether Process.Start returned a process for the tool's executable inside
            // the found install folder.
            return Process.Start(Path.Combine(InstalledFirmwareUpdateToolLocation, $"{InstalledAppName}.exe")) != null;
        }

        // With no install folder known, the product URL is handed to the shell so the default
        // handler opens it.
        Process.Start(new ProcessStartInfo(_firmwareInitData.ProductUrl) { UseShellExecute = true, Verb = "open" });

        // Reports false even when the product page opened, because no update tool was started.
        return false;
    }
    #endregion

    internal override void InitFeature(IDeviceFeatureInitData featureInitData)
    {
        // The as-cast yields null for a missing argument and also for init data of another type,
        // so both cases throw ArgumentNullException.
        _firmwareInitData = featureInitData as OmniportFirmwareUpdateInitData
                            ?? throw new ArgumentNullException(nameof(featureInitData));

        // The current user's uninstall entries are searched first; the local machine search below
        // runs only when nothing was found there.
        InstalledFirmwareUpdateToolLocation =
            GetInstalledApplication(Registry.CurrentUser, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall");

        if (string.IsNullOrEmpty(InstalledFirmwareUpdateToolLocation))
        {
            InstalledFirmwareUpdateToolLocation = GetInstalledApplication(Registry.LocalMachine, InstalledAppRegSearchPath);
        }
    }

    internal override async Task ReadFromDeviceAsync(IOmniportProtocol protocol, OmniportFeatureBasic basicInformation)
    {
        // Both results are reset before the check, so a failed check or one that finds nothing
        // reports no update.
        IsFirmwareUpdateAvailable = false;

        LatestVersionFound = string.Empty;

        try
        {
            var remoteUri = new Uri(_firmwareInitData.RemoteUrl);

            var deviceFirmware = basicInformation.FirmwareRev.Rev.Value;

            // Surrounding quotes are trimmed so the type can be compared with .hex entry-name
            // prefixes and with the first field of version-file lines.
            var deviceType = basicInformation.Type.Trim('"');

            using (var client = new HttpClient())
            using (var response = await client.GetAsync(remoteUri))
            {
                var responseAsString = await response.Content.ReadAsStringAsync();

                // The listing body is split on Environment.NewLine, and only names with a .zip
                // extension are downloaded.
                foreach (var zipFileName in responseAsString.Split(
                             [ResponseFileSeparator],
                             StringSplitOptions.RemoveEmptyEntries)
                             .Where(x => Path.GetExtension(x) == ResponseFileExt))
                {
                    // Each archive URL is the remote URI's text with the file name appended
                    // directly. ResponseHeadersRead lets the zip be read from the response stream.
                    using (var httpResponse = await client.GetAsync(
                               new Uri($"{remoteUri}{zipFileName}"), HttpCompletionOption.ResponseHeadersRead))
                    using (var httpResponseAsStream = await httpResponse.Content.ReadAsStreamAsync())
                    using (var archive = new ZipArchive(httpResponseAsStream, ZipArchiveMode.Read, false))
                    {
                        // SingleOrDefault throws when an archive holds more than one .txt entry,
                        // and that ends the whole check through the catch below.
                        var versionFile = archive.Entries
                            .Where(x => Path.GetExtension(x.Name) == ".txt")
                            .SingleOrDefault();

                        if (versionFile == null)
                        {
                            Logger.LogWarning("No text file found in zip archive {ZipFileName}. Skipping firmware update check.", zipFileName);
                            continue;
                        }

                        // The entry must start with the device type (case-insensitive) and end in
                        // .hex; a second such entry throws like the version-file lookup.
                        var updateFile = archive.Entries
                            .Where(x => x.Name.StartsWith(deviceType, StringComparison.OrdinalIgnoreCase) &&
                                        Path.GetExtension(x.Name) == ".hex")
                            .SingleOrDefault();

                        if (updateFile == null)
                        {
                            Logger.LogWarning("No update file found for device type {DeviceType} in zip archive {ZipFileName}. Skipping firmware update check.", deviceType, zipFileName);
                            continue;
                        }

                        // The +1 skips the parenthesis so the version keeps its leading V, which
                        // CompareVersion strips. For "ABC(V1.2).hex", verStart is 4 and verEnd is
                        // 8, giving "V1.2".
                        var verStart = updateFile.Name.IndexOf("(V") + 1;

                        var verEnd = updateFile.Name.IndexOf(").hex", verStart);

                        string updateFileVersion = updateFile.Name[verStart..verEnd];

                        using (var versionFileStream = new StreamReader(versionFile.Open()))
                        {
                            string? line;

                            while ((line = versionFileStream.ReadLine()) != null)
                            {
                                // Each line holds fields separated by semicolons: the device type
                                // first and the firmware version it is checked against second.
                                // Lines with fewer than two fields are skipped.
                                var entries = line.Split(';', StringSplitOptions.RemoveEmptyEntries);

                                if (entries.Length < 2)
                                {
                                    continue;
                                }

                                if (!string.Equals(entries[0], deviceType, StringComparison.OrdinalIgnoreCase))
                                {
                                    continue;
                                }

                                // Check compatibility:
                                if (CompareVersion(entries[1], deviceFirmware) < 0)
                                {
                                    // The device's firmware is lower than the line's second field,
                                    // so this update does not apply. Example: field "V2.0" against
                                    // device "1.5" compares 1 with 2 and returns -1.
                                    continue;
                                }

                                // Check for available update:
                                if (CompareVersion(deviceFirmware, updateFileVersion) <= 0)
                                {
                                    // The file's version is not newer than the device's firmware,
                                    // so there is nothing to offer.
                                    continue;
                                }

                                IsFirmwareUpdateAvailable = true;

                                LatestVersionFound = updateFileVersion;

                                // This break only leaves the current archive's version file. Later
                                // archives are still checked and can overwrite LatestVersionFound.
                                break;
                            }
                        }
                    }
                }

                if (IsFirmwareUpdateAvailable)
                {
                    Logger.LogInformation("Firmware update available for device {DeviceType}. Remote version: {RemoteVersion}, device version: {DeviceVersion}",
                        deviceType, LatestVersionFound, deviceFirmware);
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure, including a bad URL, an HTTP or zip error, or a version part that
            // int.Parse rejects, is logged and not rethrown. The properties keep whatever was set
            // before the failure.
            Logger.LogError(ex, "Error during checking for firmware updates.");
        }
    }

    #region Helper methods
    private static readonly ILogger Logger = LogManager.GetLogger(nameof(OmniportFeatureFirmwareUpdate));

    /// <summary>
    /// Returns 1 when version2 is newer, -1 when it is older and 0 when equal, after removing every
    /// "V" and splitting on dots. Only parts up to the shorter length are compared. For "V1.10" and
    /// "1.9", part two compares 9 with 10 and returns -1, while "1.2" and "1.2.5" compare equal.
    /// </summary>
    private static int CompareVersion(string version1, string version2)
    {
        var version1Pts = version1.Replace("V", string.Empty).Trim().Split('.').Select(x => int.Parse(x)).ToArray();
        var version2Pts = version2.Replace("V", string.Empty).Trim().Split('.').Select(x => int.Parse(x)).ToArray();
        for (var i = 0; i < Math.Min(version1Pts.Length, version2Pts.Length); i++)
        {
            if (version2Pts[i] > version1Pts[i])
                return 1;
            if (version2Pts[i] < version1Pts[i])
                return -1;
        }
        return 0;
    }

    private static string? GetInstalledApplication(RegistryKey regKey, string registryKey)
    {
        using var key = regKey.OpenSubKey(registryKey);

        // A missing uninstall key gives an empty loop, so the method returns null.
        foreach (var subKeyName in key?.GetSubKeyNames() ?? Array.Empty<string>())
        {
            using var subkey = key!.OpenSubKey(subKeyName);

            var appName = (string)subkey?.GetValue("DisplayName")!;

            var loc = (string)subkey?.GetValue("InstallLocation")!;

            // A subkey matches when either its DisplayName or its InstallLocation contains the app
            // name, ignoring case.
            if ((appName?.Contains(InstalledAppName, StringComparison.OrdinalIgnoreCase)) == true ||
                loc?.Contains(InstalledAppName, StringComparison.OrdinalIgnoreCase) == true)
            {
                // The first match wins. When the match came from DisplayName alone, the
                // InstallLocation returned can be null.
                return loc;
            }
        }

        return null;
    }
    #endregion
}
