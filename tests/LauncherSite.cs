/*
 * Acts as an HTTP proxy for download tests. Because requests come through it, each one is answered
 * from disk by its path alone, whatever host it names. A background thread started by the
 * constructor serves requests until Dispose closes the listener.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GarviNor.Tests
{
    // Serves stubs/launcher-site on a free port of 127.0.0.1 and records the paths asked for.
    class LauncherSite : IDisposable
    {
        public readonly string Root = FindRoot();
        public readonly string ProxyUrl;
        /// <summary>
        /// Written by the serving thread and read by tests, so every access locks the list.
        /// </summary>
        public readonly List<string> Requests = new List<string>();
        readonly HttpListener listener = new HttpListener();

        public LauncherSite()
        {
            // Port 0 lets the system pick a free port, and the probe releases it just before the
            // HttpListener takes it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            ProxyUrl = "http://127.0.0.1:" + port;
            listener.Prefixes.Add("http://*:" + port + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        static string FindRoot()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "stubs", "launcher-site"))) dir = dir.Parent;
            return Path.Combine(dir.FullName, "stubs", "launcher-site");
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                // Blocks until the next request arrives; closing the listener makes it throw,
                // which ends the thread.
                try { context = listener.GetContext(); }
                catch (HttpListenerException) { return; }
                catch (ObjectDisposedException) { return; }
                string path = context.Request.Url.AbsolutePath;
                // Logged before the file check, so paths answered with 404 are recorded too.
                lock (Requests) Requests.Add(path);
                // The leading slash is trimmed so Path.Combine keeps Root instead of treating the
                // path as rooted.
                string file = Path.Combine(Root, Uri.UnescapeDataString(path).TrimStart('/'));
                if (File.Exists(file))
                {
                    byte[] body = File.ReadAllBytes(file);
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }
                else context.Response.StatusCode = 404;
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
