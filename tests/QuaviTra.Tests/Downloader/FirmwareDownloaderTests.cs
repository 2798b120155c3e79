/*
 * Checks FirmwareDownloader end to end. It fetches listed files from an UpdateServer or from a
 * hand-written HTTP socket, filters and orders them by model, hardware code and version, and falls
 * back to the cache when no server answers. It also parses local .efw and password-protected .efx
 * files. Each test builds its images with Efw in fresh temp folders, so a cache starts empty
 * unless the test fills it.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using QuaviTra.Downloader;
using QuaviTra.Downloader.DeviceFirmware;

namespace QuaviTra.Tests.Downloader
{
    public class FirmwareDownloaderTests
    {
        private static readonly ushort[] Hw51 = [0x51];

        [Fact]
        public async Task GetDeviceFirmwareUpdates_DownloadsListed_DropsBadMd5_NewestFirst()
        {
            string srv = Efw.TempDir(), cache = Efw.TempDir();
            File.WriteAllBytes(Path.Combine(srv, "EE871_1_19_0.efw"), Efw.Build(Hw51, 1, 19, 0));
            // This image lists both 0x50 and 0x51, so it matches Hw51, and at 2.0.1 it is the
            // newest.
            File.WriteAllBytes(Path.Combine(srv, "EE871_2_0_1.efw"), Efw.Build([0x50, 0x51], 2, 0, 1));
            File.WriteAllBytes(Path.Combine(srv, "EE871_1_20_0.efw"), Efw.Build(Hw51, 1, 20, 0));
            // This image has another model prefix and hardware code, so it must be neither
            // returned nor cached.
            File.WriteAllBytes(Path.Combine(srv, "Other_3_0_0.efw"), Efw.Build([0x52], 3, 0, 0));
            using var server = new UpdateServer.UpdateServer(srv, 0);
            server.Start();
            // Changed after the server listed its MD5: the download does not match and is deleted.
            File.WriteAllBytes(Path.Combine(srv, "EE871_1_20_0.efw"), Efw.Build(Hw51, 1, 20, 1));

            // The reported version is 1.17.4, so 1.19.0, 2.0.1 and the altered 1.20.0 are all
            // newer. Only the altered file is lost, to its MD5 mismatch.
            var defs = await new FirmwareDownloader(server.BaseUrl, cache, []).GetDeviceFirmwareUpdatesAsync(
                "EE871", null, "1.17.4", null, Hw51, [], [], [], false, false, false);

            Assert.Equal(["2.0.1", "1.19.0"], defs.Select(d => d.FirmwareVersionToDisplay));
            // The names are sorted because only the set of cached files matters here, not their
            // order.
            Assert.Equal(["EE871_1_19_0.efw", "EE871_2_0_1.efw"], Directory.GetFiles(cache).Select(Path.GetFileName).Order());
        }

        [Fact]
        public async Task GetDeviceFirmwareUpdates_DownloadBreaksOff_LeavesNoPartFileInCache()
        {
            string cache = Efw.TempDir();
            // Port 0 lets the OS pick a free port. The port is read back from LocalEndpoint for
            // the list entry and the base URL.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            _ = Task.Run(async () =>
            {
                // The file list, then the file, whose connection ends after 4 of 100 announced bytes.
                string list = $"127.0.0.1:{port}/files/EE871_1_20_0.efw;100;0";
                // Each answer is appended after "Content-Length: ", so it begins with the body
                // length, then the blank line that ends the headers, then the body. The second
                // answer announces 100 bytes but sends only the four magic bytes.
                foreach (var answer in new[] { $"{list.Length}\r\n\r\n{list}", "100\r\n\r\nEEFW" })
                {
                    using var client = await listener.AcceptTcpClientAsync();
                    using var reader = new StreamReader(client.GetStream(), Encoding.ASCII);
                    int bodyLength = 0;
                    // Reads the request headers up to the blank line or the end of the stream.
                    // "Content-Length:" is 15 characters, and int.Parse skips the space that
                    // follows it.
                    for (string line; (line = await reader.ReadLineAsync()) is { Length: > 0 };)
                        if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                            bodyLength = int.Parse(line[15..]);
                    if (bodyLength > 0)
                        await reader.ReadBlockAsync(new char[bodyLength]);
                    // Disposing the client after this write closes the connection, which is how
                    // the second download breaks off after 4 bytes.
                    await client.GetStream().WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nConnection: close\r\nContent-Length: " + answer));
                }
            });

            await new FirmwareDownloader($"http://127.0.0.1:{port}/", cache, []).GetDeviceFirmwareUpdatesAsync(
                "EE871", null, "1.17.4", null, Hw51, [], [], [], false, false, false);
            listener.Stop();

            // The broken download must leave neither the file nor any partial copy in the cache.
            Assert.Empty(Directory.GetFiles(cache));
        }

        [Fact]
        public async Task GetDeviceFirmwareUpdates_ServerDown_UsesCache_SameVersionOnlyWithNewerBuild()
        {
            string cache = Efw.TempDir();
            // Three cached images for the same hardware: 1.19.0 with builds 55 and 40, and the
            // older 1.18.0 with build 99.
            File.WriteAllBytes(Path.Combine(cache, "a.efw"), Efw.Build(Hw51, 1, 19, 0, build: 55));
            File.WriteAllBytes(Path.Combine(cache, "b.efw"), Efw.Build(Hw51, 1, 19, 0, build: 40));
            File.WriteAllBytes(Path.Combine(cache, "c.efw"), Efw.Build(Hw51, 1, 18, 0, build: 99));

            // Nothing answers on loopback port 1, so only the cache can supply updates. The
            // current version is 1.19.0, build 50.
            var defs = await new FirmwareDownloader("http://127.0.0.1:1/", cache, []).GetDeviceFirmwareUpdatesAsync(
                "EE871", null, "1.19.0", 50, Hw51, [], [], [], false, false, true);

            // Build 55 passes as the same version with a newer build. Build 40 is older, and
            // 1.18.0 is an older version despite its build 99.
            Assert.Equal([55u], defs.Select(d => d.BuildNumber));
        }

        [Fact]
        public void GetDeviceFirmwareUpdateLocal_ParsesBlocksCodesVersion_AndRefusesWrongCrc()
        {
            string dir = Efw.TempDir(), file = Path.Combine(dir, "given.efw");
            byte[] efw = Efw.Build([0x51, 0x0002], 1, 2, 3, 77, "DEV", "notes",
                Efw.Progress(1, 2), Efw.Exec(9, 8, 7), Efw.Memory(1, 0x1000, [1, 2, 3, 4, 5]));
            File.WriteAllBytes(file, efw);
            var downloader = new FirmwareDownloader("http://127.0.0.1:1/", Efw.TempDir(), []);

            // The file's version equals the one passed in, yet the given file still yields exactly
            // one definition.
            var def = Assert.Single(downloader.GetDeviceFirmwareUpdateLocal(file, "EE871", 0x0002, "1.2.3", null, [], [], [], [], true, false, false));
            Assert.Equal(new ushort[] { 0x51, 0x0002 }, def.SuitableForHWCodes);
            Assert.Equal("1.2.3", def.FirmwareVersionToDisplay);
            // The DEV state comes back as a developer preview.
            Assert.True(def.IsDeveloperPreview);
            Assert.Equal(77u, def.BuildNumber);
            Assert.Equal("notes", def.ReleaseNotes);
            Assert.Equal([BlockType.ProgressInformation, BlockType.BootloaderCommand, BlockType.MemoryContent], def.DataBlocks.Select(b => b.BlockType));
            // Block data excludes the tag and any length, memory id or address fields, leaving
            // only the payload bytes.
            Assert.Equal(new byte[] { 1, 2 }, def.DataBlocks[0].Data);
            Assert.Equal(new byte[] { 9, 8, 7 }, def.DataBlocks[1].Data);
            Assert.Equal((1, 0x1000u, 5), (def.DataBlocks[2].MemoryId, def.DataBlocks[2].StartAddress, def.DataBlocks[2].Data.Length));

            // Flipping the last byte corrupts the CRC, and the parse then returns no definition
            // instead of throwing.
            efw[^1] ^= 0xFF;
            File.WriteAllBytes(file, efw);
            Assert.Empty(downloader.GetDeviceFirmwareUpdateLocal(file, "EE871", 0x0002, "1.2.3", null, [], [], [], [], true, false, false));
        }

        [Fact]
        public void GetDeviceFirmwareUpdateLocal_Efx_IsZipCryptoWithTheFilePassword()
        {
            string file = Path.Combine(Efw.TempDir(), "given.efx");
            // With only Password set, SharpZipLib encrypts entries with ZipCrypto. Leaving the
            // using block finishes the archive before it is read.
            using (var zip = new ZipOutputStream(File.Create(file)) { Password = "<zip-password>" })
            {
                zip.PutNextEntry(new ZipEntry("given.efw"));
                zip.Write(Efw.Build(Hw51, 4, 5, 6));
            }

            var defs = new FirmwareDownloader("http://127.0.0.1:1/", Efw.TempDir(), []).GetDeviceFirmwareUpdateLocal(
                file, "EE871", null, "1.0.0", null, Hw51, [], [], [], false, false, false);

            // The inner .efw is read from the archive, and its 4.5.6 is newer than the given
            // 1.0.0.
            Assert.Equal("4.5.6", Assert.Single(defs).FirmwareVersionToDisplay);
        }
    }
}
