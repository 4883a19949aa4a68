using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using Tasks.Automation.Common;
using Tasks.Automation.Common.Licensing;
using Xunit;

namespace Tasks.Automation.Tests.Executor
{
    public class ExecutorLicenceTests
    {
        private static readonly string ExecutorPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VIPExecutor.exe");
        /// <summary>
        /// Loaded once, so the tests can reach the executor's non-public types through reflection.
        /// </summary>
        private static readonly Assembly Executor = Assembly.LoadFrom(ExecutorPath);

        [Fact]
        public void ExecutorWithoutALicenceRefusesToRun()
        {
            // The expected output is only the refusal, so the licence is checked before the flow
            // file is used.
            var start = new ProcessStartInfo("mono", "\"" + ExecutorPath + "\" -fp=/tmp/flow.xaml")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (Process process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                Assert.True(process.WaitForExit(60000));
                Assert.Equal("Invalid License. Can't continue...", output.Trim());
            }
        }

        [Fact]
        public void ALicenceWithAMadeUpSignatureIsRefused()
        {
            // The signature is plain text in base64, so it cannot pass a signature check. The Hw
            // Identifier feature is left empty.
            string licenceXml = "<License><Id>" + Guid.NewGuid() + "</Id><Type>Standard</Type><Expiration>" + DateTime.UtcNow.AddYears(1).ToString("r") +
                "</Expiration><ProductFeatures><Feature name=\"Hw Identifier\"></Feature></ProductFeatures><Signature>" +
                Convert.ToBase64String(Encoding.ASCII.GetBytes("not the vendor's signature")) + "</Signature></License>";

            License license = License.Load(new MemoryStream(Encoding.UTF8.GetBytes(licenceXml)));
            // The second slot receives the method's out parameter; Invoke writes the message back
            // into the array.
            var arguments = new object[] { license, null };
            bool valid = (bool)Executor.GetType("Tasks.Automation.InternalLicenseValidator").GetMethod("ValidateLicense", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, arguments);
            Assert.False(valid);
            Assert.Equal("License signature validation error!" + Environment.NewLine, arguments[1]);

            string folder = Path.Combine(Path.GetTempPath(), "licence-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // Stored encrypted under the file name the executor reads, in a folder of its own.
            File.WriteAllText(Path.Combine(folder, "VLIIPC"), EncryptDecryptString.Encrypt(licenceXml, "LICENSE_FILE_KEY_PLACEHOLDER"));
            // LicenseDirectory and Console.Out are process-wide. They are saved here and restored
            // in finally, even when Main throws.
            string licenseDirectory = HelperFunctions.LicenseDirectory;
            TextWriter console = Console.Out;
            var output = new StringWriter();
            try
            {
                HelperFunctions.LicenseDirectory = folder;
                Console.SetOut(output);
                Executor.GetType("Tasks.Automation.Executor.Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { new[] { "-fp=" + Path.Combine(folder, "flow.xaml") } });
            }
            finally
            {
                Console.SetOut(console);
                HelperFunctions.LicenseDirectory = licenseDirectory;
                Directory.Delete(folder, true);
            }
            // Compared exactly, with no line break at the end.
            Assert.Equal("Invalid License. Can't continue...", output.ToString());
        }
    }
}
