using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Tasks.Automation.Tests.Email
{
    /// <summary>Starts a server program of this machine on 127.0.0.1 for the tests, and stops it.</summary>
    public static class LocalServer
    {
        /// <summary>
        /// Asks the OS for an unused loopback port, then releases it. Nothing holds the port until
        /// the caller binds it.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static Process Start(string fileName, string arguments, Action<ProcessStartInfo> setup = null)
        {
            var info = new ProcessStartInfo(fileName, arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            setup?.Invoke(info);
            var process = Process.Start(info);
            // Empty handlers with asynchronous reads drain both pipes, so a talkative server never
            // blocks on a full pipe.
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            return process;
        }

        public static void WaitForPort(int port, int seconds)
        {
            // Retries every 200 ms. It returns on the first connect that succeeds and throws only
            // when a connect fails after the deadline.
            for (var end = DateTime.UtcNow.AddSeconds(seconds); ; Thread.Sleep(200))
            {
                try
                {
                    using (var client = new TcpClient())
                    {
                        client.Connect(IPAddress.Loopback, port);
                        return;
                    }
                }
                catch (SocketException)
                {
                    if (DateTime.UtcNow > end)
                    {
                        throw new TimeoutException("Nothing listens on 127.0.0.1:" + port);
                    }
                }
            }
        }

        /// <summary>The folder of the repository that holds stubs/.</summary>
        public static string RepositoryRoot()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Walks up from the build output to the first folder that contains stubs.
            while (!Directory.Exists(Path.Combine(dir.FullName, "stubs")))
            {
                dir = dir.Parent;
            }
            return dir.FullName;
        }
    }
}
