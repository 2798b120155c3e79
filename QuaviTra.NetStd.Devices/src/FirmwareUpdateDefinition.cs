/*
 * Parses a firmware update file into a FirmwareUpdateDefinition. CreateFromFile reads the raw
 * bytes, or for .efx files the first entry of a password-protected zip archive;
 * CreateFromEfxStream takes the zip route for a stream. Both hand the bytes to CreateFromBuffer,
 * which checks a header, reads the hardware codes, version and release notes, then a sequence of
 * typed blocks, and finally a trailing CRC16 Modbus. A failed check anywhere yields null rather
 * than an exception. GetSuitableFirmwareUpdateDefinitions filters parsed definitions by hardware
 * code and minimum version and sorts them newest first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using QuaviTra.BasicHelper;
using QuaviTra.CRC;
using QuaviTra.NetStd.Devices.Common;
using ICSharpCode.SharpZipLib.Zip;

namespace QuaviTra.NetStd.Devices
{
    /// <summary>
    /// Contains the interpreted content of the firmware update file.
    /// </summary>
    internal class FirmwareUpdateDefinition : IFirmwareUpdateDefinition
    {
        /// <inheritdoc />
        public IList<ushort> SuitableForHWCodes { get; set; }

        /// <inheritdoc />
        public string FirmwareVersionToDisplay { get; set; }

        /// <inheritdoc />
        public uint FirmwareVersionCoded { get; set; }

        /// <inheritdoc />
        public string ReleaseNotes { get; set; }

        /// <inheritdoc />
        public IList<BlockData> DataBlocks { get; set; }

        /// <inheritdoc />
        public string LocalFilePath { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public FirmwareUpdateDefinition()
        {
            // Both lists start empty so the parser can add hardware codes and blocks without null
            // checks.
            SuitableForHWCodes = new List<ushort>();
            DataBlocks = new List<BlockData>();
        }

        /// <summary>
        /// The possible block types in a file
        /// </summary>
        public enum BlockType
        {
            /// <summary>
            /// Unknow block type.
            /// </summary>
            Invalid = 0,

            /// <summary>
            /// The bootloader command block.
            /// </summary>
            BootloaderCommand = 0x28,

            /// <summary>
            /// The memory contents block.
            /// </summary>
            MemoryContent = 0x32,

            /// <summary>
            /// Progress information block.
            /// </summary>
            ProgressInformation = 0x64
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return "Version " + FirmwareVersionToDisplay;
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            // Two definitions are equal when they have the same number of hardware codes, every
            // code of the other appears in this one, and the coded firmware version matches;
            // release notes, blocks and path play no part.
            if (obj is FirmwareUpdateDefinition other &&
                (other.SuitableForHWCodes.Count == SuitableForHWCodes.Count &&
                 !other.SuitableForHWCodes.Except(SuitableForHWCodes).Any()) &&
                Equals(other.FirmwareVersionCoded, FirmwareVersionCoded))
            {
                return true;
            }

            return false;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // The hash uses only the code count and the coded version, both of which Equals
            // requires to match, so equal definitions hash alike.
            return (13 * 7 + SuitableForHWCodes.Count.GetHashCode()) * 7 + FirmwareVersionCoded.GetHashCode();
        }

        /// <inheritdoc />
        public static IList<FirmwareUpdateDefinition> GetSuitableFirmwareUpdateDefinitions(ushort hwCode,
            IList<FirmwareUpdateDefinition> availableDefs,
            uint onlyFwVersionsAbove = 0, bool skipHWCodeCheck = false)
        {
            IList<FirmwareUpdateDefinition> returnCollection = new List<FirmwareUpdateDefinition>();

            if (availableDefs != null)
            {
                foreach (FirmwareUpdateDefinition definition in availableDefs)
                {
                    // The non-short-circuit | still evaluates Contains, and skipHWCodeCheck true
                    // accepts every definition whatever its codes. The version test is strict:
                    // with the default 0, a definition coded 0 is dropped.
                    if ((definition.SuitableForHWCodes.Contains(hwCode) | skipHWCodeCheck) &&
                        definition.FirmwareVersionCoded > onlyFwVersionsAbove
                    )
                    {
                        returnCollection.Add(definition);
                    }
                }
            }

            // Sorting by coded version descending puts the newest match first; a null
            // availableDefs gives an empty list.
            return returnCollection.OrderByDescending(a => a.FirmwareVersionCoded).ToList();
        }


        /// <inheritdoc />
        public static FirmwareUpdateDefinition CreateFromFile(string filename, bool addPath)
        {
            // A missing file returns null without throwing.
            if (!File.Exists(filename))
            {
                return null;
            }

            try
            {
                byte[]
                    fileContents = null; // until return has to be explicitly defined to avoid compiler errors

                // ToLower makes the extension check case-insensitive, so ".EFX" also takes the zip
                // path.
                if (filename.ToLower().EndsWith(".efx"))
                {
                    // If unzipping throws, fileContents stays null; the parse that follows then
                    // fails inside the outer try, so the method still returns null.
                    try
                    {
                        using (FileStream stream = File.OpenRead(filename))
                        {
                            UnzipEncrypted(stream, ref fileContents);
                        }
                    }
                    catch
                    {
                    }
                }
                else
                {
                    fileContents = File.ReadAllBytes(filename);
                }

                // CreateFromBuffer returns null for a malformed buffer; setting LocalFilePath on
                // it then throws, and the outer catch turns that into a null result.
                FirmwareUpdateDefinition returnFirmwareUpdateDefinition = CreateFromBuffer(fileContents);
                // addPath decides whether LocalFilePath records the source path or holds an empty
                // string.
                if (addPath)
                {
                    returnFirmwareUpdateDefinition.LocalFilePath = filename;
                }
                else
                {
                    returnFirmwareUpdateDefinition.LocalFilePath = string.Empty;
                }

                return returnFirmwareUpdateDefinition;
            }
            catch
            {
            }

            return null;
        }

        /// <inheritdoc />
        public static FirmwareUpdateDefinition CreateFromEfxStream(Stream fileStream)
        {
            try
            {
                byte[]
                    fileContents = null; // until return has to be explicitly defined to avoid compiler errors

                // UnzipEncrypted rewinds the stream to its start, so the caller's position does
                // not matter; any exception, from unzipping or parsing, ends in a null result.
                UnzipEncrypted(fileStream, ref fileContents);

                return CreateFromBuffer(fileContents);
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Only the first zip entry is extracted; if the archive has no entry, fileContents keeps
        /// the value it came in with.
        /// </summary>
        private static void UnzipEncrypted(Stream stream, ref byte[] fileContents)
        {
            // begin from Zipped data
            stream.Seek(0, SeekOrigin.Begin);

            using (ZipInputStream zipStream = new ZipInputStream(stream))
            {
                zipStream.Password = "<ZIP_PASSWORD_PLACEHOLDER>";

                ZipEntry entry = zipStream.GetNextEntry();
                if (entry != null)
                {
                    using (MemoryStream targetStream = new MemoryStream())
                    {
                        // extract stream from zipped SequenceUpdateFile
                        byte[] streamWriter = new byte[8192];
                        int size;
                        // Copies the entry in chunks of 8192 bytes until Read returns 0, so an
                        // entry of any size is collected in memory.
                        while ((size = zipStream.Read(streamWriter, 0, streamWriter.Length)) > 0)
                        {
                            targetStream.Write(streamWriter, 0, size);
                        }

                        // ready for read
                        targetStream.Position = 0;

                        // return normal file content
                        fileContents = targetStream.ToArray();
                    }
                }
            }
        }

        private static FirmwareUpdateDefinition CreateFromBuffer(byte[] fileContents)
        {
            int length = fileContents.Length;
            if (fileContents == null || length < 16)
            {
                return null;
            }

            // position is a cursor advanced by every post-increment read. Multi-byte fields are
            // little-endian, e.g. bytes 0x34 0x12 give 0x1234.
            uint position = 0;

            // check magic EEFW
            if (0x45 != fileContents[position++] ||
                0x45 != fileContents[position++] ||
                0x46 != fileContents[position++] ||
                0x57 != fileContents[position++])
            {
                return null;
            }

            // check signature version
            if (1 != fileContents[position++])
            {
                return null;
            }

            // check numberOfHWVersions
            byte numberOfHWVersions = fileContents[position++];
            // From 1 to 64 hardware codes are accepted; a count of 0 or above 64 rejects the file.
            if (numberOfHWVersions == 0 || numberOfHWVersions > 64)
            {
                return null;
            }

            FirmwareUpdateDefinition returnFirmwareUpdateDefinition = new FirmwareUpdateDefinition();

            for (int hwIdx = 0; hwIdx < numberOfHWVersions; hwIdx++)
            {
                // Each hardware code takes two bytes, low byte first.
                ushort existingHwCode = (ushort)(fileContents[position++] + fileContents[position++] * 0x100);
                returnFirmwareUpdateDefinition.SuitableForHWCodes.Add(existingHwCode);
            }

            // Three version bytes follow in major, minor, bugfix order. VersionFormat builds both
            // the display text and the coded number used for sorting, filtering and equality.
            byte firmwareVersionMajor = fileContents[position++];
            byte firmwareVersionMinor = fileContents[position++];
            byte firmwareVersionBugFix = fileContents[position++];
            returnFirmwareUpdateDefinition.FirmwareVersionToDisplay =
                VersionFormat.FormatFirmwareVersionForDisplay(firmwareVersionMajor, firmwareVersionMinor,
                    firmwareVersionBugFix);
            returnFirmwareUpdateDefinition.FirmwareVersionCoded = VersionFormat.BuildFirmwareVersionCoded(
                firmwareVersionMajor, firmwareVersionMinor, firmwareVersionBugFix);

            // informationSizeBytes covers the whole information section, and informationProceeded
            // tracks how much of it is still unread so the rest can be skipped. Example: size 10
            // with a 5-byte release-note string leaves 10 - 2 - 5 = 3 bytes to skip.
            ushort informationSizeBytes = (ushort)(fileContents[position++] + fileContents[position++] * 0x100);
            ushort informationProceeded = informationSizeBytes;
            // A section under 2 bytes has no string length field and is skipped whole.
            if (informationSizeBytes >= 2)
            {
                // The >= test demands at least one byte after the section, since blocks and the
                // CRC must follow it.
                if (position + informationSizeBytes >= length)
                {
                    return null;
                }

                ushort stringSize = (ushort)(fileContents[position++] + fileContents[position++] * 0x100);
                informationProceeded -= 2;

                if (stringSize > 0)
                {
                    if (position + stringSize >= length)
                    {
                        return null;
                    }

                    returnFirmwareUpdateDefinition.ReleaseNotes =
                        StringHelper.ExtractStringContent(fileContents, (int)position, stringSize);

                    position += stringSize;
                    informationProceeded -= stringSize;
                }
            }

            // Bytes left in the information section after the release notes are skipped unread.
            if (informationProceeded > 0)
            {
                // Further information - not interpretable by the octopus
                position += informationProceeded;
            }

            bool bEndTypeReceived = false;
            // Blocks are read until an end marker, type 0 or 0x5A, or until the buffer runs out;
            // an unknown type byte rejects the file.
            while (!bEndTypeReceived && position < length)
            {
                byte[] data = null;

                switch (fileContents[position++])
                {
                    case (byte)BlockType.Invalid:
                    case 0x5A:
                        bEndTypeReceived = true;
                        break;

                    case (byte)BlockType.ProgressInformation:
                        if (position + 2 >= length)
                        {
                            return null;
                        }

                        // A progress block carries a fixed 2-byte payload and has no length field.
                        ushort progressByteSize = 2;
                        data = new byte[progressByteSize];
                        Array.Copy(fileContents, position, data, 0, progressByteSize);
                        position += progressByteSize;

                        BlockData progressBlockData = new BlockData
                        {
                            BlockType = BlockType.ProgressInformation,
                            Data = data
                        };

                        returnFirmwareUpdateDefinition.DataBlocks.Add(progressBlockData);
                        break;

                    case (byte)BlockType.BootloaderCommand:
                        if (position + 2 >= length)
                        {
                            return null;
                        }

                        // A bootloader block holds a 2-byte little-endian length and then that
                        // many payload bytes; a length of 0 leaves Data null.
                        uint bootloaderCommandByteSize =
                            (ushort)(fileContents[position++] + fileContents[position++] * 0x100);
                        if (position + bootloaderCommandByteSize >= length)
                        {
                            return null;
                        }

                        if (bootloaderCommandByteSize > 0)
                        {
                            data = new byte[bootloaderCommandByteSize];
                            Array.Copy(fileContents, position, data, 0, bootloaderCommandByteSize);
                        }

                        position += bootloaderCommandByteSize;

                        BlockData bootLoaderBlockData = new BlockData
                        {
                            BlockType = BlockType.BootloaderCommand,
                            Data = data
                        };

                        returnFirmwareUpdateDefinition.DataBlocks.Add(bootLoaderBlockData);
                        break;

                    case (byte)BlockType.MemoryContent:
                        if (position + 9 >= length)
                        {
                            return null;
                        }

                        byte memoryId = fileContents[position++];
                        // A memory block holds one memory id byte, a 4-byte little-endian start
                        // address and a 4-byte little-endian size, then the payload. Example:
                        // address bytes 00 10 00 08 give 0x08001000.
                        uint startAddress = (uint)(fileContents[position++] +
                                                   fileContents[position++] *
                                                   0x100 +
                                                   fileContents[position++] *
                                                   0x10000) +
                                            fileContents[position++] * 0x1000000u;
                        uint memoryContentSizeBytes =
                            (uint)(fileContents[position++] + fileContents[position++] *
                                   0x100 + fileContents[position++] *
                                   0x10000) + fileContents[position++] * 0x1000000u;
                        if (position + memoryContentSizeBytes >= length)
                        {
                            return null;
                        }

                        // A size of 0 leaves Data null, but the block is still added with its id
                        // and address.
                        if (memoryContentSizeBytes > 0)
                        {
                            data = new byte[memoryContentSizeBytes];
                            Array.Copy(fileContents, position, data, 0, memoryContentSizeBytes);
                        }

                        position += memoryContentSizeBytes;

                        BlockData memoryBlockData = new BlockData
                        {
                            BlockType = BlockType.MemoryContent,
                            MemoryId = memoryId,
                            StartAddress = startAddress,
                            Data = data
                        };

                        returnFirmwareUpdateDefinition.DataBlocks.Add(memoryBlockData);
                        break;

                    default:
                        return null;
                }
            }

            // After the last block exactly two bytes must remain for the CRC; any other count
            // rejects the file.
            if ((position + 2) != length)
            {
                return null;
            }

            // The CRC16 Modbus is computed over every byte before the stored CRC, that is the
            // first position bytes, and compared with the little-endian value in the final two
            // bytes.
            ushort computedCrc16 = CRC16_Modbus.GetCRC16(fileContents, (int)position);
            ushort storedCrc16 = (ushort)(fileContents[position++] + fileContents[position++] * 0x100);
            if (computedCrc16 != storedCrc16)
            {
                return null;
            }

            return returnFirmwareUpdateDefinition;
        }

        /// <summary>
        /// Holds all the relevant data that is needed for the firmware update process.
        /// It represents a raw instruction that cannot be interpreted any further by the
        /// Octopus.
        /// </summary>
        public class BlockData
        {
            /// <summary>
            /// The type of the block. 
            /// </summary>
            public BlockType BlockType { get; set; }
            
            /// <summary>
            /// The numeric Id of the targeting memory. Only applicable if the block
            /// is of block type <see cref="BlockType.MemoryContent"/>.
            /// </summary>
            public byte MemoryId { get; set; }
            
            /// <summary>
            /// The starting address of the memory block. Only applicable if the block
            /// is of block type <see cref="BlockType.MemoryContent"/>.
            /// </summary>
            public uint StartAddress { get; set; }
            
            /// <summary>
            /// Binary data for the parameters.
            /// </summary>
            public byte[] Data { get; set; }
        }
    }
}
