using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;

namespace Tasks.Automation.Tests.SOAPClient
{
    /// <summary>
    /// Runs stubs/LoopbackHttp/loopback_http.py on a free 127.0.0.1 port for one test.
    /// </summary>
    public sealed class LoopbackHttp : IDisposable
    {
        private readonly Process process;

        public LoopbackHttp(string arguments = "")
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Walks up from the test output folder; the stubs folder must be in one of its
            // ancestors.
            while (!Directory.Exists(Path.Combine(dir.FullName, "stubs", "LoopbackHttp")))
            {
                dir = dir.Parent;
            }
            var script = Path.Combine(dir.FullName, "stubs", "LoopbackHttp", "loopback_http.py");
            process = Process.Start(new ProcessStartInfo("python3", "\"" + script + "\" " + arguments)
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true
            });
            // The script's first output line is the port. ReadLine blocks until it is printed.
            Url = "http://127.0.0.1:" + process.StandardOutput.ReadLine().Trim();
        }

        public string Url { get; private set; }

        public string Get(string path)
        {
            using (var client = new WebClient())
            {
                return client.DownloadString(Url + path);
            }
        }

        /// <summary>
        /// Sets an appSettings entry (the service addresses the code reads) in this process. Once System.Web is used,
        /// Mono reads the settings through System.Web's configuration system, which keeps one collection: put it in
        /// place first, then set the entry in that collection.
        /// </summary>
        public static void SetAppSetting(string key, string value)
        {
            // Any System.Web call will do; the result is unused.
            System.Web.HttpUtility.UrlEncode(" ");
            var settings = ConfigurationManager.AppSettings;
            // AppSettings is read-only; the non-public flag is cleared so the entry can be set.
            typeof(NameObjectCollectionBase).GetProperty("IsReadOnly", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(settings, false);
            settings[key] = value;
        }

        public void Dispose()
        {
            // Standard input is closed first, and the process gets 5 seconds to exit before it is
            // killed.
            process.StandardInput.Close();
            if (!process.WaitForExit(5000))
            {
                process.Kill();
            }
            process.Dispose();
        }
    }
}
