/*
 * Runs a local UpdateServer over a temporary folder and checks that AppDownloader picks the newest
 * installer of the requested app above the current version and downloads it. It also checks that
 * nothing is found once the current version is the newest, and when no server answers.
 */
using QuaviTra.Downloader;

namespace QuaviTra.Tests.Downloader
{
    public class AppDownloaderTests
    {
        [Fact]
        public async Task CheckForAppUpdate_FindsNewestAboveCurrent_AndDownloadsIt()
        {
            string srv = Efw.TempDir(), local = Efw.TempDir();
            File.WriteAllText(Path.Combine(srv, "DeviceConfigurator_SETUP_01001000.exe"), "same");
            // The installers are written out of version order and an OtherApp file is added, so
            // the choice must come from the app name and version in each name.
            File.WriteAllText(Path.Combine(srv, "DeviceConfigurator_SETUP_01020003.exe"), "newest");
            File.WriteAllText(Path.Combine(srv, "DeviceConfigurator_SETUP_01010000.exe"), "newer");
            File.WriteAllText(Path.Combine(srv, "OtherApp_09000000.exe"), "other app");
            // Port 0 leaves the port to the system; BaseUrl supplies the address the downloader
            // uses.
            using var server = new UpdateServer.UpdateServer(srv, 0);
            server.Start();
            var downloader = new AppDownloader(server.BaseUrl, local);

            var result = await downloader.CheckForAppUpdateAsync(AppId.DeviceConfigurator, new Version(1, 1, 0));
            Assert.True(result.FoundNewVersion);
            Assert.False(result.FromBlob);
            Assert.Equal("1.20.3", result.Version);

            string file = await downloader.DownloadVersionAsync(result);
            Assert.Equal("DeviceConfigurator_SETUP_01020003.exe", Path.GetFileName(file));
            Assert.Equal("newest", File.ReadAllText(file));

            // Asking with the found version as current yields no update, and DownloadVersionAsync
            // then returns an empty string instead of a path.
            var none = await downloader.CheckForAppUpdateAsync(AppId.DeviceConfigurator, new Version(1, 20, 3));
            Assert.False(none.FoundNewVersion);
            Assert.Equal(string.Empty, await downloader.DownloadVersionAsync(none));
        }

        [Fact]
        public async Task CheckForAppUpdate_ServerDown_FindsNothing()
        {
            // Nothing listens on loopback port 1, so the check has to report no new version rather
            // than throw.
            var downloader = new AppDownloader("http://127.0.0.1:1/", Efw.TempDir());
            Assert.False((await downloader.CheckForAppUpdateAsync(AppId.DeviceConfigurator, new Version(1, 0, 0))).FoundNewVersion);
        }
    }
}
