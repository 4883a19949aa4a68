// Stand-in for DocuWare.Platform.ServerClient.ServiceConnection (DocuWare Platform .NET client): sign-in to an
// organization of the in-memory DocuWare server at the service url, document queries, check-out and check-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DocuWare.Services.Http;

namespace DocuWare.Platform.ServerClient
{
    public class ServiceConnection
    {
        private static readonly Dictionary<string, Dictionary<string, Organization>> servers = new Dictionary<string, Dictionary<string, Organization>>(StringComparer.OrdinalIgnoreCase);
        private bool connected = true;

        private ServiceConnection(Uri serviceUri, string userName, string password, string organization)
        {
            // Any non-empty user name and password are accepted in this stub; the real service
            // checks them against its own users and refuses unknown ones.
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
            {
                throw new UnauthorizedAccessException("401 Unauthorized: the user name or password is wrong.");
            }
            lock (servers)
            {
                string url = serviceUri.AbsoluteUri.TrimEnd('/');
                if (!servers.TryGetValue(url, out Dictionary<string, Organization> organizations))
                {
                    servers[url] = organizations = new Dictionary<string, Organization>(StringComparer.OrdinalIgnoreCase);
                }
                string name = organization ?? "Default";
                if (!organizations.TryGetValue(name, out Organization found))
                {
                    organizations[name] = found = new Organization();
                }
                Organizations = new[] { found };
            }
        }

        public static ServiceConnection Create(Uri serviceUri, string userName, string password, string organization = null)
        {
            return new ServiceConnection(serviceUri, userName, password, organization);
        }

        public static ServiceConnection CreateWithWindowsAuthentication(Uri serviceUri, string userName, string password, string domain, string organization = null)
        {
            return new ServiceConnection(serviceUri, string.IsNullOrEmpty(domain) ? userName : domain + "\\" + userName, password, organization);
        }

        /// <summary>The organizations the signed-in user belongs to.</summary>
        public Organization[] Organizations { get; }

        /// <summary>Signs out; the connection is of no further use.</summary>
        public void Disconnect()
        {
            connected = false;
        }

        private FileCabinet Cabinet(string fileCabinetId)
        {
            if (!connected)
            {
                throw new InvalidOperationException("The connection has been disconnected.");
            }
            return Organizations[0].Cabinets.FirstOrDefault(c => c.Id == fileCabinetId)
                ?? throw new InvalidOperationException($"404 Not Found: file cabinet {fileCabinetId}");
        }

        private Document Document(string fileCabinetId, int documentId)
        {
            return Cabinet(fileCabinetId).Documents.FirstOrDefault(d => d.Id == documentId)
                ?? throw new InvalidOperationException($"404 Not Found: document {documentId} in file cabinet {fileCabinetId}");
        }

        public Task<DeserializedHttpResponse<DocumentsQueryResult>> GetFromDocumentsForDocumentsQueryResultAsync(string fileCabinetId, string q = null, string[] fields = null,
            string[] sortOrder = null, int? start = null, int? msStart = null, int? count = null, string format = null)
        {
            lock (Organizations[0])
            {
                // Only start and count take effect here; the query, fields, sort order, msStart
                // and format are ignored, unlike the real server, which filters and sorts by them.
                var items = Cabinet(fileCabinetId).Documents.Skip(start ?? 0).Take(count ?? int.MaxValue).ToList();
                return Task.FromResult(new DeserializedHttpResponse<DocumentsQueryResult> { Content = new DocumentsQueryResult { Items = items }, IsSuccessStatusCode = true });
            }
        }

        /// <summary>Locks the document; the file is to be saved under EncodedFileName, which checking in reads back.</summary>
        public Task<EasyCheckoutResult> EasyCheckOutToFileSystemAsync(string fileCabinetId, int documentId)
        {
            lock (Organizations[0])
            {
                Document document = Document(fileCabinetId, documentId);
                if (document.CheckedOut)
                {
                    throw new InvalidOperationException($"409 Conflict: document {documentId} is checked out.");
                }
                document.CheckedOut = true;
                return Task.FromResult(new EasyCheckoutResult { EncodedFileName = $"{fileCabinetId}_{documentId}_{document.FileName}", Response = document.Download() });
            }
        }

        /// <summary>Replaces the checked-out document's file and unlocks it: the version given, else the next minor one.</summary>
        public Task<DeserializedHttpResponse<Document>> EasyCheckInFromFileSystemAsync(FileInfo file, CheckInActionParameters checkInActionParameters = null)
        {
            string[] parts = file.Name.Split(new[] { '_' }, 3);
            lock (Organizations[0])
            {
                Document document = parts.Length == 3 && int.TryParse(parts[1], out int id) ? Document(parts[0], id) : null;
                if (document == null || !document.CheckedOut)
                {
                    throw new InvalidOperationException($"400 Bad Request: {file.Name} is not a checked-out document.");
                }
                document.Content = File.ReadAllBytes(file.FullName);
                document.Version = checkInActionParameters?.DocumentVersion ?? new DocumentVersion { Major = document.Version.Major, Minor = document.Version.Minor + 1 };
                document.CheckedOut = false;
                return Task.FromResult(new DeserializedHttpResponse<Document> { Content = document, IsSuccessStatusCode = true });
            }
        }
    }
}
