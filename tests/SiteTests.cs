using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Xunit;

namespace GarviNor.Tests
{
    public class SiteTests : IDisposable
    {
        readonly LauncherSite site = new LauncherSite();
        readonly string gameFolder = Path.Combine(Path.GetTempPath(), "garvinor-" + Guid.NewGuid().ToString("N"));

        public SiteTests()
        {
            WebRequest.DefaultWebProxy = new WebProxy(site.ProxyUrl);
        }

        public void Dispose()
        {
            site.Dispose();
            if (Directory.Exists(gameFolder)) Directory.Delete(gameFolder, true);
        }

        int Install(GetPath links)
        {
            var finished = new ManualResetEventSlim();
            int percentage = -1;
            var downloader = new DownloadHandler(links.DownloadLink, links.PatchLink, gameFolder);
            downloader.DownloadTracker += (s, e) =>
            {
                if (e.DownloadStatus != DownloadHandler.DownloadStatusFlags.Finished) return;
                percentage = e.Percentage;
                finished.Set();
            };
            downloader.DownloadStartAsync();
            Assert.True(finished.Wait(TimeSpan.FromSeconds(30)), "the download never finished");
            return percentage;
        }

        [Fact]
        public void InstallBringsTheGameFolderInLineWithThePatchList()
        {
            string files = Path.Combine(site.Root, "files");
            Directory.CreateDirectory(gameFolder);
            File.Copy(Path.Combine(files, "samp.cfg"), Path.Combine(gameFolder, "samp.cfg"));
            File.WriteAllText(Path.Combine(gameFolder, "evvevik.txt"), "stale");
            File.WriteAllText(Path.Combine(gameFolder, "unlisted.txt"), "left over");
            var links = new GetPath();
            links.GetUrlStrings();

            Assert.Equal(100, Install(links));

            Assert.Equal(File.ReadAllBytes(Path.Combine(files, "evvevik.txt")), File.ReadAllBytes(Path.Combine(gameFolder, "evvevik.txt")));
            Assert.Equal(File.ReadAllBytes(Path.Combine(files, "data", "fonts.txt")), File.ReadAllBytes(Path.Combine(gameFolder, "data", "fonts.txt")));
            Assert.False(File.Exists(Path.Combine(gameFolder, "unlisted.txt")));
            Assert.Equal(File.ReadAllBytes(Path.Combine(files, "samp.cfg")), File.ReadAllBytes(Path.Combine(gameFolder, "samp.cfg")));
            lock (site.Requests) Assert.DoesNotContain("/files/samp.cfg", site.Requests);

            lock (site.Requests) site.Requests.Clear();
            Install(links);
            lock (site.Requests) Assert.DoesNotContain(site.Requests, path => path.StartsWith("/files/"));
        }

        [Fact]
        public void ServerListGivesPlayButtonsTheirServers()
        {
            var servers = new GetPath();
            servers.GetServerStrings();

            Assert.Equal(new[] { "127.0.0.1:7771", "127.0.0.1:7772", "127.0.0.1:7773", "127.0.0.1:7774" },
                servers.IpPortList.Select(server => server.ServerIP + ":" + server.Port));
        }
    }
}
