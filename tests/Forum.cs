/*
 * Starts the forum stand-in of stubs/ on a free port of 127.0.0.1 for the tests of a class, and
 * stops it after them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace ScanWebUpdated.Tests
{
    /// <summary>
    /// xUnit creates one instance per test class that uses it as a class fixture, so all tests in
    /// that class share one stub process and port, and Dispose runs after the last of them.
    /// </summary>
    public class Forum : IDisposable
    {
        /// <summary>
        /// Chosen once per instance, before the stub starts, so the stub is handed this port on its
        /// command line.
        /// </summary>
        public readonly int Port = FreePort();
        private readonly Process process;

        public Forum()
        {
            // Walks up from the test binary directory until it finds one that holds stubs;
            // TrimEnd('/') keeps a trailing slash from making GetDirectoryName return the same
            // directory.
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "stubs"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
            process = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(root, "stubs", "forum.py") + "\" " + Port) { UseShellExecute = false });
            // Polls up to 100 times, 100 ms apart (about 10 s), returning on the first accepted
            // connection; if none succeeds, the constructor still finishes without an error.
            for (int i = 0; i < 100; i++)
            {
                try { using (new TcpClient("127.0.0.1", Port)) return; }
                catch (SocketException) { Thread.Sleep(100); }
            }
        }

        public static int FreePort()
        {
            // Port 0 lets the OS pick a free port; the listener is stopped right after reading it
            // so the stub can bind it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose() { process.Kill(); }
    }
}
