using System;
using System.Activities;
using System.Activities.Statements;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CsvHelper.Configuration;
using Newtonsoft.Json;
using Tasks.Automation.FileSystem;
using Tasks.Automation.Xml;
using Xunit;

namespace Tasks.Automation.Tests.FileSystem
{
    public class Person
    {
        public string Name { get; set; }
        public int Age { get; set; }
    }

    /// <summary>
    /// The file's headers are lower-case; the map ties them to the properties.
    /// </summary>
    public class PersonMap : ClassMap<Person>
    {
        public PersonMap()
        {
            Map(m => m.Name).Name("name");
            Map(m => m.Age).Name("age");
        }
    }

    public class CsvAndFtpTests : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "csvftp-" + Guid.NewGuid());

        public CsvAndFtpTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ReadCsvToObjectListHandsTheRecordsToItsChildren()
        {
            string csvPath = Path.Combine(folder, "people.csv");
            string outPath = Path.Combine(folder, "people.json");
            // Semicolon-separated, with a blank line between records that must not become a
            // record. Two people come out.
            File.WriteAllText(csvPath, "name;age\nAnn;30\n\nBo;41\n");
            // Starts empty, so after the append the JSON is the only content.
            File.WriteAllText(outPath, "");

            var items = new Variable<IEnumerable<Person>>("items");
            var json = new Variable<string>("json");
            var read = new ReadCsvToObjectList<Person, PersonMap>
            {
                CsvFilePath = csvPath,
                Separator = ";",
                OutItems = new OutArgument<IEnumerable<Person>>(items)
            };
            // the children run one after another once the file is read
            read.Children.Add(new ObjectToJson<IEnumerable<Person>> { Object = new InArgument<IEnumerable<Person>>(items), Json = new OutArgument<string>(json) });
            read.Children.Add(new AppendTextToFile { FilePath = outPath, FileContent = new InArgument<string>(json) });
            // The variables live on the enclosing Sequence, so both the reader and its children
            // can reach them.
            WorkflowRunner.Run(new Sequence { Variables = { items, json }, Activities = { read } });

            var people = JsonConvert.DeserializeObject<List<Person>>(File.ReadAllText(outPath));
            Assert.Equal(new[] { "Ann", "Bo" }, people.ConvertAll(p => p.Name));
            Assert.Equal(new[] { 30, 41 }, people.ConvertAll(p => p.Age));
        }

        [Fact]
        public void ReadCsvToObjectListWithoutChildrenReturnsTheRecords()
        {
            string csvPath = Path.Combine(folder, "people.csv");
            File.WriteAllText(csvPath, "name,age\nAnn,30\nBo,41\n");
            // No Separator means comma, and no children means the records come back as OutItems.
            var outputs = WorkflowRunner.Run(new ReadCsvToObjectList<Person, PersonMap>(), new Dictionary<string, object> { ["CsvFilePath"] = csvPath });
            Assert.Equal(new[] { "Ann", "Bo" }, ((IEnumerable<Person>)outputs["OutItems"]).Select(p => p.Name));
        }

        [Fact]
        public void ReadCsvToObjectListLetsGoOfAFileWithARowThatDoesNotFit()
        {
            string csvPath = Path.Combine(folder, "people.csv");
            File.WriteAllText(csvPath, "name,age\nAnn,thirty\n");
            // "thirty" cannot become the int Age.
            Assert.ThrowsAny<Exception>(() => WorkflowRunner.Run(new ReadCsvToObjectList<Person, PersonMap>(), new Dictionary<string, object> { ["CsvFilePath"] = csvPath }));
            // the file is closed again, so it can be corrected
            File.WriteAllText(csvPath, "name,age\nAnn,30\n");
        }

        [Fact]
        public void FtpConnectThenCreateNestedDirectory()
        {
            string root = Path.Combine(folder, "ftp");
            Directory.CreateDirectory(root);
            // Asks the OS for a free port and releases it for the FTP server to take.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            // pyftpdlib with write access (-w) for user tester. Its stderr is drained below.
            var server = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                string.Format("-m pyftpdlib -i 127.0.0.1 -p {0} -d {1} -u tester -P secret -w", port, root))
            {
                UseShellExecute = false,
                RedirectStandardError = true
            });
            server.ErrorDataReceived += (s, e) => { };
            server.BeginErrorReadLine();
            try
            {
                WaitForPort(port);
                var connected = WorkflowRunner.Run(new FtpConnect(), new Dictionary<string, object>
                {
                    ["Host"] = "127.0.0.1", ["Port"] = port, ["Username"] = "tester", ["Password"] = "secret", ["ConnectTimeout"] = 5
                });
                var client = (System.Net.FtpClient.FtpClient)connected["OutClient"];
                using (client)
                {
                    Assert.True(client.IsConnected);
                    // Force creates the missing parents. Without it, "/new/a/b" fails with
                    // FtpCommandException.
                    WorkflowRunner.Run(new FtpCreateDirectory(), new Dictionary<string, object> { ["Client"] = client, ["Path"] = "/reports/2024/q1", ["Force"] = true });
                    Assert.Throws<FluentFTP.FtpCommandException>(() => WorkflowRunner.Run(new FtpCreateDirectory(), new Dictionary<string, object> { ["Client"] = client, ["Path"] = "/new/a/b" }));
                }
                Assert.True(Directory.Exists(Path.Combine(root, "reports", "2024", "q1")));
            }
            finally
            {
                // Killed in finally, so the server never outlives a failing test.
                server.Kill();
                server.WaitForExit();
            }
        }

        static void WaitForPort(int port)
        {
            // Up to 100 tries 100 ms apart, about 10 seconds. On giving up it returns without
            // throwing, and the FtpConnect that follows fails instead.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                    {
                        return;
                    }
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
        }
    }
}
