using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocuWare.Platform.ServerClient;
using DocuWare.Services.Http;
using Tasks.Automation.DocuWare;
using Xunit;

namespace Tasks.Automation.Tests.DocuWare
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test has its own temp folder and its own
    /// random service URL.
    /// </summary>
    public class DocuWareActivitiesTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly string url = $"https://{Guid.NewGuid():N}.docuware.cloud/DocuWare/Platform";

        public DocuWareActivitiesTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // Recursive, because checkouts and downloads leave files and subfolders behind.
            Directory.Delete(folder, true);
        }

        private ServiceConnection Connect()
        {
            return (ServiceConnection)WorkflowRunner.Run(new ConnectWithCredentials(), new Dictionary<string, object>
            {
                ["URL"] = url, ["Username"] = "admin", ["Password"] = "secret", ["Organization"] = "Peters Engineering"
            })["OutServiceConnection"];
        }

        private FileCabinet UploadTo(ServiceConnection connection, params (string Name, string Text, string Fields)[] files)
        {
            // Uses the first organization of the connection. Uploads go to the first cabinet that
            // is not a basket; the default web basket is only checked to be one.
            var cabinets = WorkflowRunner.Run(new GetFileCabinets(), new Dictionary<string, object> { ["DocuWareOrganization"] = connection.Organizations[0] });
            Assert.True(((FileCabinet)cabinets["DefaultWebBasket"]).IsBasket);
            FileCabinet cabinet = ((List<FileCabinet>)cabinets["OutFileCabinets"]).First(c => !c.IsBasket);
            foreach (var file in files)
            {
                // UploadDocument takes a path, so the text is written to the test folder first.
                // Fields are "NAME:value" pairs separated by commas, e.g.
                // "COMPANY:Acme,DOCTYPE:Invoice".
                File.WriteAllText(Path.Combine(folder, file.Name), file.Text);
                WorkflowRunner.Run(new UploadDocument(), new Dictionary<string, object>
                {
                    ["FilePath"] = Path.Combine(folder, file.Name), ["FileCabinet"] = cabinet, ["IndexFieldPropertiesCommaSeparated"] = file.Fields
                });
            }
            return cabinet;
        }

        private List<Document> Documents(ServiceConnection connection, FileCabinet cabinet)
        {
            return (List<Document>)WorkflowRunner.Run(new GetDocuments(), new Dictionary<string, object>
            {
                ["DocuWareServiceConnection"] = connection, ["FileCabinetId"] = cabinet.Id
            })["OutDocuments"];
        }

        private string CheckOut(ServiceConnection connection, FileCabinet cabinet, Document document)
        {
            var checkout = WorkflowRunner.Run(new CheckoutDocument(), new Dictionary<string, object>
            {
                ["DocuWareServiceConnection"] = connection, ["FileCabinetId"] = cabinet.Id, ["DocId"] = document.Id, ["DirectoryToSaveDocument"] = folder
            });
            Assert.True((bool)checkout["IsSuccessStatusCode"]);
            // The checkout saves into folder under the encoded file name from the result. That
            // path is what CheckinDocument later takes as LocalFilePath.
            return Path.Combine(folder, ((EasyCheckoutResult)checkout["CheckoutResult"]).EncodedFileName);
        }

        private string Download(Document document)
        {
            // A fresh subfolder for each download, so Single() finds only the file this download
            // wrote and not uploads or checkouts.
            string target = Directory.CreateDirectory(Path.Combine(folder, Guid.NewGuid().ToString("N"))).FullName;
            WorkflowRunner.Run(new DownloadDocument(), new Dictionary<string, object> { ["DocumentToDownload"] = document, ["DirectoryToSaveDocument"] = target });
            return File.ReadAllText(Directory.GetFiles(target).Single());
        }

        [Fact]
        public void DocumentsUploadedListedDownloadedCheckedOutAndIn()
        {
            ServiceConnection connection = Connect();
            FileCabinet cabinet = UploadTo(connection, ("invoice.txt", "total 10", "COMPANY:Acme,DOCTYPE:Invoice"), ("receipt.txt", "paid", "COMPANY:Globex"));

            List<Document> documents = Documents(connection, cabinet);
            // Relies on the listing keeping upload order: index 0 is invoice.txt, index 1 is
            // receipt.txt.
            Assert.Equal(new object[] { "Acme", "Invoice" }, documents[0].Fields.Select(f => f.Item));
            Assert.Equal("total 10", Download(documents[0]));

            string local = CheckOut(connection, cabinet, documents[1]);
            Assert.Equal("paid", File.ReadAllText(local));
            File.WriteAllText(local, "paid in full");
            var checkin = WorkflowRunner.Run(new CheckinDocument(), new Dictionary<string, object> { ["DocuWareServiceConnection"] = connection, ["LocalFilePath"] = local });
            WorkflowRunner.Run(new Disconnect(), new Dictionary<string, object> { ["DocuWareServiceConnection"] = connection });

            // The response is checked after Disconnect. Download takes only the document, not the
            // connection.
            Assert.True((bool)checkin["IsSuccessStatusCode"]);
            Document document = ((DeserializedHttpResponse<Document>)checkin["ResponseDocument"]).Content;
            // A checkin without MajorVersion or MinorVersion is expected to give version 1.1.
            Assert.Equal((1, 1), (document.Version.Major, document.Version.Minor));
            Assert.Equal("paid in full", Download(document));
        }

        [Fact]
        public void CheckinWithVersionSetsIt()
        {
            ServiceConnection connection = Connect();
            FileCabinet cabinet = UploadTo(connection, ("contract.txt", "draft", "DOCTYPE:Contract"));
            string local = CheckOut(connection, cabinet, Documents(connection, cabinet)[0]);

            var checkin = WorkflowRunner.Run(new CheckinDocument(), new Dictionary<string, object>
            {
                ["DocuWareServiceConnection"] = connection, ["LocalFilePath"] = local, ["Comments"] = "signed", ["MajorVersion"] = (int?)2, ["MinorVersion"] = (int?)0
            });

            Document document = ((DeserializedHttpResponse<Document>)checkin["ResponseDocument"]).Content;
            // The explicit 2 and 0 give version 2.0 instead of the 1.1 of a plain checkin.
            Assert.Equal((2, 0), (document.Version.Major, document.Version.Minor));
        }

        [Fact]
        public void ConnectWithNTLMReachesTheSameOrganization()
        {
            // Uploads through a credentials connection and reads through a separate NTLM one with
            // another user and a domain. Assert.Single needs the cabinet to hold only memo.txt.
            FileCabinet cabinet = UploadTo(Connect(), ("memo.txt", "hello", "DOCTYPE:Memo"));

            var connection = (ServiceConnection)WorkflowRunner.Run(new ConnectWithNTLM(), new Dictionary<string, object>
            {
                ["URL"] = url, ["Username"] = "ann", ["Password"] = "secret", ["DomainName"] = "CONTOSO", ["Organization"] = "Peters Engineering"
            })["OutServiceConnection"];

            Assert.Equal("hello", Download(Assert.Single(Documents(connection, cabinet))));
        }
    }
}
