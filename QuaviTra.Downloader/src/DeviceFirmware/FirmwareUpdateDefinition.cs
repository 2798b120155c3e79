using System.ComponentModel;
using QuaviTra.DataTypeConverter;
using QuaviTra.NetStd.Crc;
using ICSharpCode.SharpZipLib.Zip;
using System.Linq;

namespace QuaviTra.Downloader.DeviceFirmware;

/// <summary>
/// Represents a firmware definition with information about the version, the target system(s) and the new data for the memory areas.
/// </summary>
internal class FirmwareUpdateDefinition : IFirmwareUpdateDefinition
{
    /// <summary>
    /// Gets or sets the build information,
    /// which is part of the newer efw2 file format only.
    /// </summary>
    /// <value>
    /// The build information.
    /// </value>
    public BuildInfo? BuildInfo { get; set; }

    /// <summary>
    /// Gets the build number.
    /// </summary>
    /// <value>
    /// The build number or null if not set.
    /// </value>
    public uint? BuildNumber => !ShowBuildNumberAndReleaseState && !IsDeveloperPreview ? null : BuildInfo?.BuildNo;

    /// <summary>
    /// Gets the release state, like "Alpha", "Beta", "RC", "PITest", ... - or null if not set.
    /// </summary>
    /// <value>
    /// The release state or null if not set.
    /// </value>
    public string? ReleaseState => !ShowBuildNumberAndReleaseState && !IsDeveloperPreview ? null : BuildInfo?.ReleaseState;

    /// <summary>
    /// May be used to check if this is a developer preview file - which would have the state "DEV"
    /// </summary>
    /// <value>
    ///   True if this is a developer preview file; otherwise, false.
    /// </value>
    public bool IsDeveloperPreview => BuildInfo?.ReleaseState?.ToUpper() == "DEV";

    /// <summary>
    /// Enables the ShowBuildNumberAndReleaseState flag - so the build number and release state can be accessed.
    /// Else, we normally want to hide this information...
    /// </summary>
    public bool ShowBuildNumberAndReleaseState { get; set; }

    #region -> IFirmwareUpdateDefinition <-

    /// <summary>
    /// Gets or sets the suitable for HW codes - a list containing all HW codes the update file is suitable for.
    /// </summary>
    /// <value>
    /// The suitable for HW codes.
    /// </value>
    public IList<ushort> SuitableForHWCodes { get; set; } = [];

    /// <summary>
    /// Gets or sets the firmware version to display, which contains major number, separator, minor number and (optionally) revision  
    /// E.g.: "1.0.0" or "1.02" or "11.22.33.44.55.66.77.88.99" or "123.123.0"
    /// </summary>
    /// <value>
    /// The firmware version.
    /// </value>
    public string FirmwareVersionToDisplay { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the firmware version coded.
    /// </summary>
    /// <value>
    /// The firmware version coded.
    /// </value>
    public uint FirmwareVersionCoded { get; set; } = 0;

    /// <summary>
    /// Returns a string that represents this update definition.
    /// </summary>
    /// <returns>
    /// A <see cref="string" /> that represents this instance.
    /// </returns>
    public override string ToString() => "Version " + FirmwareVersionToDisplay;

    /// <summary>
    /// Gets or sets the release notes, which described (multi-lingual code?) what new features or changes to expect and what known errors to expect after applying this update.
    /// </summary>
    /// <value>
    /// The release notes.
    /// </value>
    public string ReleaseNotes { get; set; } = string.Empty;

    /// <summary>
    /// Determines whether the specified <see cref="object" />, is equal to this instance.
    /// </summary>
    /// <param name="obj">The <see cref="object" /> to compare with this instance.</param>
    /// <returns>
    ///   <c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.
    /// </returns>
    public override bool Equals(object? obj)
    {
        if (obj is FirmwareUpdateDefinition item)
        {
            if (item.SuitableForHWCodes.Count == SuitableForHWCodes.Count &&
                !item.SuitableForHWCodes.Except(SuitableForHWCodes).Any() &&
                Equals(item.FirmwareVersionCoded, FirmwareVersionCoded) &&
                item.BuildInfo?.BuildNo == BuildInfo?.BuildNo &&
                item.BuildInfo?.ReleaseInfo == BuildInfo?.ReleaseInfo &&
                item.BuildInfo?.ReleaseState == BuildInfo?.ReleaseState)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns a hash code for this instance.
    /// </summary>
    /// <returns>
    /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
    /// </returns>
    public override int GetHashCode() => HashCode.Combine(SuitableForHWCodes.Count, FirmwareVersionCoded, BuildInfo?.BuildNo, BuildInfo?.ReleaseInfo, BuildInfo?.ReleaseState);

    /// <summary>
    /// Gets the update definitions suitable for the passed hardware code.
    /// </summary>
    /// <param name="hwCode">The hardware code.</param>
    /// <param name="buildNo">The build no of the current firmware version (if applicable; else: null)</param>
    /// <param name="availableDefs">All available update definitions.</param>
    /// <param name="onlyFwVersionsAbove">If set, only firmware version above the passed version will be added.</param>
    /// <param name="skipHWCodeCheck">if set all definitions will be added, ignoring the HW code checks</param>
    /// <param name="showBuildNumberAndReleaseState">if set the build number and release state will be visible</param>
    /// <returns>
    /// Definitions suitable for passed HW code.
    /// </returns>
    public static IList<FirmwareUpdateDefinition> GetSuitableFirmwareUpdateDefinitions(ushort hwCode, uint? buildNo,
        IList<FirmwareUpdateDefinition>? availableDefs, uint onlyFwVersionsAbove = 0, bool skipHWCodeCheck = false, bool showBuildNumberAndReleaseState = false)
    {
        IList<FirmwareUpdateDefinition> ret = [];

        if (availableDefs != null)
        {
            foreach (FirmwareUpdateDefinition def in availableDefs)
            {
                var codeMatch = def.SuitableForHWCodes.Contains(hwCode) || skipHWCodeCheck;
                var isSameFwButNewerBuild = def.FirmwareVersionCoded == onlyFwVersionsAbove;
                var isHigherThanCurrent = def.FirmwareVersionCoded > onlyFwVersionsAbove;
                if (codeMatch)
                {
                    if (!isHigherThanCurrent)
                    {
                        if (!isSameFwButNewerBuild)
                        {
                            continue;
                        }

                        if (!(buildNo < def.BuildInfo?.BuildNo))
                        {
                            // FW not higher and build number not higher: current is fine
                            continue;
                        }
                    }

                    def.ShowBuildNumberAndReleaseState = showBuildNumberAndReleaseState;
                    ret.Add(def);
                }
            }
        }

        return ret.OrderByDescending(a => a.FirmwareVersionCoded).ToList();
    }

    /// <summary>
    /// Creates a firmware update definition from file, checking if it is an empty device protocol file, or EFX.
    /// Note: if you add a FirmwareUpdateDefinition with absolute path, you must later remove (or clear) this path, before delivering this object or serializing it!
    /// </summary>
    /// <param name="filename">The filename of the file to create the firmware update definition from.</param>
    /// <param name="addPath">if true, the full path is added to the filename</param>
    /// <returns></returns>
    public static FirmwareUpdateDefinition? CreateFromFile(string filename, bool addPath)
    {
        if (!File.Exists(filename))
        {
            return null;
        }

        try
        {
            byte[] fileContents = [];
            if (filename.ToLower().EndsWith(".efx"))
            {
                try
                {
                    // Convert encrypted zip to byte array
                    using (FileStream fileStream = File.OpenRead(filename))
                    {
                        UnzipEncrypted(fileStream, ref fileContents);
                    }
                }
                catch
                {
                    // Not an encrypted zip - continue as if file is not encrypted zip
                }
            }
            else
            {
                // Convert file to byte array
                fileContents = File.ReadAllBytes(filename);
            }

            FirmwareUpdateDefinition? ret = CreateFromBuffer(fileContents);

            if (ret == null)
            {
                return null;
            }

            ret.LocalFilePath = addPath ? filename : string.Empty;

            return ret;
        }
        catch
        {
        }

        return null;
    }

    /// <summary>
    /// Creates the firmware update definition from stream, checking if it is an empty device protocol file, or encrypted ZIP.
    /// </summary>
    /// <param name="fileStream">The file stream.</param>
    /// <returns></returns>
    public static FirmwareUpdateDefinition? CreateFromEfxStream(Stream fileStream)
    {
        try
        {
            byte[] fileContents = [];

            UnzipEncrypted(fileStream, ref fileContents);

            return CreateFromBuffer(fileContents);
        }
        catch
        {
        }

        return null;
    }

    /// <summary>
    /// Unzips the encrypted stream into the file contents buffer.
    /// </summary>
    /// <param name="stream">The stream.</param>
    /// <param name="fileContents">Buffer for unpacked file contents.</param>
    private static void UnzipEncrypted(Stream stream, ref byte[] fileContents)
    {
        // if stream is reused, this is used - otherwise, reading is not possible:
        stream.Seek(0, SeekOrigin.Begin);

        using (ZipInputStream zipStream = new(stream))
        {
            zipStream.Password = "<zip-password>";

            ZipEntry? entry = zipStream.GetNextEntry();
            if (entry != null)
            {
                using MemoryStream outputStream = new();
                byte[] buffer = new byte[8192]; // Adjust buffer size as needed
                int count;
                while ((count = zipStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    outputStream.Write(buffer, 0, count);
                }

                outputStream.Position = 0;
                fileContents = outputStream.ToArray();
            }
        }
    }

    private static FirmwareUpdateDefinition? CreateFromBuffer(byte[] fileContents)
    {
        int fileLength = fileContents.Length;

        // Parse and create firmware update definition from file contents

        if (fileLength < 16)
        {
            return null;
        }

        uint idx = 0;

        // File header check
        if (fileContents[idx++] != 'E' ||
            fileContents[idx++] != 'E' ||
            fileContents[idx++] != 'F' ||
            fileContents[idx++] != 'W')
        {
            return null;
        }

        // File format version
        byte fileFormatVersion = fileContents[idx++];
        switch (fileFormatVersion)
        {
            case 0x01:
            case 0x02:
                break;
            default:
                return null;
        }

        // Number of suitable hardware codes
        byte numHWCode = fileContents[idx++];
        if (numHWCode == 0 || numHWCode > 64)
        {
            return null;
        }

        FirmwareUpdateDefinition ret = new();
        for (int i = 0; i < numHWCode; ++i)
        {
            ushort hwCode = (ushort)(fileContents[idx++] + (fileContents[idx++] * 256));
            ret.SuitableForHWCodes.Add(hwCode);
        }

        byte fwHi = fileContents[idx++];
        byte fwMid = fileContents[idx++];
        byte fwLow = fileContents[idx++];

        ret.FirmwareVersionToDisplay = VersionFormat.FormatFirmwareVersionForDisplay(fwHi, fwMid, fwLow);
        ret.FirmwareVersionCoded = VersionFormat.BuildFirmwareVersionCoded(fwHi, fwMid, fwLow);

        if (fileFormatVersion > 0x01)
        {
            ret.BuildInfo = new BuildInfo
            {
                BuildNo = QuaviTra.DataTypeConverter.ByteConverter.ToUInt32(fileContents, (int)idx, false),
            };
            idx += 4;

            // read release state:
            byte strLen = fileContents[idx++];
            if (strLen > 0)
            {
                if (idx + strLen >= fileLength)
                {
                    return null;
                }

                ret.BuildInfo!.ReleaseState = StringHelper.ExtractStringContent(fileContents, (int)idx, strLen);
                idx += strLen;
            }

            // read release info:
            strLen = fileContents[idx++];
            if (strLen > 0)
            {
                if (idx + strLen >= fileLength)
                {
                    return null;
                }

                ret.BuildInfo!.ReleaseInfo = StringHelper.ExtractStringContent(fileContents, (int)idx, strLen);
                idx += strLen;
            }
        }

        // Skip Version Info
        UInt16 verInfoLength = (ushort)(fileContents[idx++] + (fileContents[idx++] * 256));
        UInt16 verInfoLengthAdj = verInfoLength;
        if (verInfoLength >= 2)
        {
            if (idx + verInfoLength >= fileLength)
            {
                return null;
            }

            // Release notes
            UInt16 releaseNotesLength = (ushort)(fileContents[idx++] + (fileContents[idx++] * 256));
            verInfoLengthAdj -= 2;
            if (releaseNotesLength > 0)
            {
                if (idx + releaseNotesLength >= fileLength)
                {
                    return null;
                }

                ret.ReleaseNotes = StringHelper.ExtractStringContent(fileContents, (int)idx, releaseNotesLength);
                idx += releaseNotesLength;
                verInfoLengthAdj -= releaseNotesLength;
            }
        }

        if (verInfoLengthAdj > 0)
        {
            idx += verInfoLengthAdj;
        }

        // Read all data blocks
        bool blockTermEncountered = false;
        uint blockLength;
        while (!blockTermEncountered && idx < fileLength)
        {
            byte[] blockData = [];

            byte blockType = fileContents[idx++];
            switch (blockType)
            {
                case 0x00:
                case 0x5A:
                    // Block terminator
                    blockTermEncountered = true;
                    break;
                case 0x64:
                    // Progress block
                    if (idx + 2 >= fileLength)
                    {
                        return null;
                    }

                    blockLength = 2;

                    // No need to special case length 0
                    blockData = new byte[blockLength];
                    Array.Copy(fileContents, idx, blockData, 0, blockLength);
                    idx += blockLength;
                    ret.DataBlocks.Add(new BlockData { BlockType = BlockType.ProgressInformation, Data = blockData });
                    break;
                case 0x28:
                    // Bootloader exec block
                    if (idx + 2 >= fileLength)
                    {
                        return null;
                    }

                    blockLength = (ushort)(fileContents[idx++] + (fileContents[idx++] * 256));
                    if (idx + blockLength >= fileLength)
                    {
                        return null;
                    }

                    if (blockLength > 0)
                    {
                        blockData = new byte[blockLength];
                        Array.Copy(fileContents, idx, blockData, 0, blockLength);
                    }

                    idx += blockLength;
                    ret.DataBlocks.Add(new BlockData { BlockType = BlockType.BootloaderCommand, Data = blockData });
                    break;
                case 0x32:
                    // Flash memory block
                    if (idx + 9 >= fileLength)
                    {
                        return null;
                    }

                    byte memId = fileContents[idx++];
                    uint startAddr = fileContents[idx++] +
                        ((uint)(fileContents[idx++] * 256)) +
                        ((uint)(fileContents[idx++] * 65536)) +
                        ((uint)(fileContents[idx++] * 16777216));
                    blockLength = (uint)(fileContents[idx++] + (fileContents[idx++] * 256) + (fileContents[idx++] * 65536)) + (fileContents[idx++] * 16777216u);
                    if (idx + blockLength >= fileLength)
                    {
                        return null;
                    }

                    if (blockLength > 0)
                    {
                        blockData = new byte[blockLength];
                        Array.Copy(fileContents, idx, blockData, 0, blockLength);
                    }

                    idx += blockLength;
                    ret.DataBlocks.Add(new BlockData { BlockType = BlockType.MemoryContent, MemoryId = memId, StartAddress = startAddr, Data = blockData });
                    break;
                default:
                    return null;
            }
        }

        // Check CRC16 at end
        if (idx + 2 != fileLength)
        {
            return null;
        }

        ushort crcCalc = Crc16Modbus.Get(fileContents.Take((int)idx));
        ushort crcRead = (ushort)(fileContents[idx++] + (fileContents[idx++] * 256));
        if (crcCalc != crcRead)
        {
            return null;
        }

        return ret;
    }

    /// <summary>
    /// Gets or sets the data blocks.
    /// </summary>
    /// <value>
    /// The data blocks.
    /// </value>
    public IList<BlockData> DataBlocks { get; set; } = [];

    /// <summary>
    /// Gets or sets the local file path - if not set (null or empty) this instance may be serialized.
    /// </summary>
    /// <value>
    /// The local file path, may be null.
    /// </value>
    [DefaultValue("")]
    public string LocalFilePath { get; set; } = string.Empty;

    #endregion // -> IFirmwareUpdateDefinition <-
}
