/*
 * Runs the download handler against the LauncherSite stub, which the constructor installs as the
 * default web proxy, and installs into a fresh temporary game folder. Install drives one download
 * run to its end and returns the first terminal status. The tests then compare the folder and the
 * site's request log with the stub files. xUnit builds a new instance for each test, so every test
 * gets its own site and folder, and Dispose removes both.
 */
using System;
using System.Collections.Generic;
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
        /// <summary>
        /// Filled from the handler's DownloadTracker callback, which may run on another thread, so
        /// every access locks the list.
        /// </summary>
        readonly List<(DownloadHandler.DownloadStatusFlags status, string file, int percentage)> events = new List<(DownloadHandler.DownloadStatusFlags, string, int)>();
        readonly string gameFolder = Path.Combine(Path.GetTempPath(), "garvinor-" + Guid.NewGuid().ToString("N"));

        public SiteTests()
        {
            // This is a global setting: all WebRequest traffic from the code under test goes to
            // the stub site, including requests to hosts that do not exist.
            WebRequest.DefaultWebProxy = new WebProxy(site.ProxyUrl);
        }

        public void Dispose()
        {
            site.Dispose();
            if (Directory.Exists(gameFolder)) Directory.Delete(gameFolder, true);
        }

        DownloadHandler.DownloadStatusFlags Install(string downloadLink, string patchLink, params string[] exceptions)
        {
            var ended = new ManualResetEventSlim();
            // Cleared so that a second Install in the same test finds its own terminal event.
            lock (events) events.Clear();
            var downloader = new DownloadHandler(downloadLink, patchLink, gameFolder);
            foreach (string file in exceptions) downloader.ExceptionFileList.Add(new DownloadHandler.ExceptionFiles { File = file });
            downloader.DownloadTracker += (s, e) =>
            {
                lock (events) events.Add((e.DownloadStatus, e.File, e.Percentage));
                // Any status ordered at or after Finished, including Failed, counts as the end of
                // the run.
                if (e.DownloadStatus >= DownloadHandler.DownloadStatusFlags.Finished) ended.Set();
            };
            downloader.DownloadStartAsync();
            Assert.True(ended.Wait(TimeSpan.FromSeconds(30)), "the download never ended");
            // The first terminal event is returned, so a later one would not change the result.
            lock (events) return events.First(e => e.status >= DownloadHandler.DownloadStatusFlags.Finished).status;
        }

        [Fact]
        public void InstallBringsTheGameFolderInLineWithThePatchList()
        {
            string files = Path.Combine(site.Root, "files");
            Directory.CreateDirectory(gameFolder);
            File.Copy(Path.Combine(files, "samp.cfg"), Path.Combine(gameFolder, "samp.cfg"));
            // Creates one stale listed file and one unlisted file, which the run should replace
            // and remove; the copied samp.cfg already matches the stub.
            File.WriteAllText(Path.Combine(gameFolder, "evvevik.txt"), "stale");
            File.WriteAllText(Path.Combine(gameFolder, "unlisted.txt"), "left over");
            var links = new GetPath();
            links.GetUrlStrings();

            Assert.Equal(DownloadHandler.DownloadStatusFlags.Finished, Install(links.DownloadLink, links.PatchLink));
            // The matching file is hashed in place rather than downloaded, as the request check
            // below confirms.
            lock (events) Assert.Contains((DownloadHandler.DownloadStatusFlags.Hashing, "samp.cfg", 38), events);

            Assert.Equal(File.ReadAllBytes(Path.Combine(files, "evvevik.txt")), File.ReadAllBytes(Path.Combine(gameFolder, "evvevik.txt")));
            Assert.Equal(File.ReadAllBytes(Path.Combine(files, "data", "fonts.txt")), File.ReadAllBytes(Path.Combine(gameFolder, "data", "fonts.txt")));
            Assert.False(File.Exists(Path.Combine(gameFolder, "unlisted.txt")));
            Assert.Equal(File.ReadAllBytes(Path.Combine(files, "samp.cfg")), File.ReadAllBytes(Path.Combine(gameFolder, "samp.cfg")));
            lock (site.Requests) Assert.DoesNotContain("/files/samp.cfg", site.Requests);

            // On the second run the folder already matches the list, so no file under /files/
            // should be fetched.
            lock (site.Requests) site.Requests.Clear();
            Install(links.DownloadLink, links.PatchLink);
            lock (site.Requests) Assert.DoesNotContain(site.Requests, path => path.StartsWith("/files/"));
        }

        [Fact]
        public void InstallKeepsExceptionFilesAndFetchesEveryOtherFileOnce()
        {
            Directory.CreateDirectory(gameFolder);
            File.WriteAllText(Path.Combine(gameFolder, "evvevik.txt"), "own");
            var links = new GetPath();
            links.GetUrlStrings();

            Assert.Equal(DownloadHandler.DownloadStatusFlags.Finished, Install(links.DownloadLink, links.PatchLink, "evvevik.txt"));

            // Gives a duplicate terminal event time to arrive before the events are counted.
            Thread.Sleep(500);
            lock (events) Assert.Single(events, e => e.status >= DownloadHandler.DownloadStatusFlags.Finished);
            Assert.Equal("own", File.ReadAllText(Path.Combine(gameFolder, "evvevik.txt")));
            Assert.True(File.Exists(Path.Combine(gameFolder, "data", "fonts.txt")));
            // The exception file is never requested, and the other two are each fetched once, in
            // this order.
            lock (site.Requests) Assert.Equal(new[] { "/files/samp.cfg", "/files/data/fonts.txt" }, site.Requests.Where(path => path.StartsWith("/files/")));
        }

        [Fact]
        public void InstallReportsAFailureInsteadOfFinishing()
        {
            var links = new GetPath();
            links.GetUrlStrings();

            // The first run fails on a patch list that the stub answers with 404, and the second
            // on a download base with no files under it.
            Assert.Equal(DownloadHandler.DownloadStatusFlags.Failed, Install(links.DownloadLink, "http://launcher.example/missing.xml"));
            Assert.Equal(DownloadHandler.DownloadStatusFlags.Failed, Install(links.DownloadLink + "missing/", links.PatchLink));
        }

        [Fact]
        public void ServerListGivesPlayButtonsTheirServers()
        {
            var servers = new GetPath();
            servers.GetServerStrings();

            // The stub server list yields four loopback entries, kept in listing order.
            Assert.Equal(new[] { "127.0.0.1:7771", "127.0.0.1:7772", "127.0.0.1:7773", "127.0.0.1:7774" },
                servers.IpPortList.Select(server => server.ServerIP + ":" + server.Port));
        }
    }
}
