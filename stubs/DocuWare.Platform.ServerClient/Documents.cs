// Stand-in for the DocuWare Platform .NET client's organizations, file cabinets and documents (DocuWare.Platform.ServerClient)
// and its http response (DocuWare.Services.Http): the server's state, held in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace DocuWare.Services.Http
{
    public class DeserializedHttpResponse<T>
    {
        public T Content { get; set; }
        public HttpContentHeaders ContentHeaders { get; set; }
        public bool IsSuccessStatusCode { get; set; }
    }
}

namespace DocuWare.Platform.ServerClient
{
    using DocuWare.Services.Http;

    /// <summary>An organization; a new one starts with a file cabinet and a web basket.</summary>
    public class Organization
    {
        internal readonly List<FileCabinet> Cabinets;

        internal Organization()
        {
            Cabinets = new List<FileCabinet>
            {
                new FileCabinet { Id = Guid.NewGuid().ToString(), Name = "Documents" },
                new FileCabinet { Id = Guid.NewGuid().ToString(), Name = "Web Basket", IsBasket = true }
            };
        }

        public FileCabinets GetFileCabinetsFromFilecabinetsRelation()
        {
            return new FileCabinets { FileCabinet = Cabinets.ToList() };
        }
    }

    public class FileCabinets
    {
        public List<FileCabinet> FileCabinet { get; set; }
    }

    public class FileCabinet
    {
        internal readonly List<Document> Documents = new List<Document>();

        public string Id { get; set; }
        public string Name { get; set; }
        public bool IsBasket { get; set; }

        public DeserializedHttpResponse<Document> EasyUploadSingleDocument(FileInfo file, params DocumentIndexField[] indexFields)
        {
            lock (this)
            {
                int id = Documents.Select(d => d.Id).DefaultIfEmpty().Max() + 1;
                var document = new Document
                {
                    Id = id, FileCabinetId = Id, Fields = indexFields.ToList(), FileName = file.Name, Content = File.ReadAllBytes(file.FullName),
                    Version = new DocumentVersion { Major = 1, Minor = 0 }, FileDownloadRelationLink = $"/DocuWare/Platform/FileCabinets/{Id}/Documents/{id}/FileDownload"
                };
                Documents.Add(document);
                return new DeserializedHttpResponse<Document> { Content = document, IsSuccessStatusCode = true };
            }
        }
    }

    public class DocumentIndexField
    {
        public string FieldName { get; set; }
        public object Item { get; set; }

        public static DocumentIndexField Create(string fieldName, string value)
        {
            return new DocumentIndexField { FieldName = fieldName, Item = value };
        }
    }

    public class DocumentVersion
    {
        public int Major { get; set; }
        public int Minor { get; set; }
    }

    public class CheckInActionParameters
    {
        public string Comments { get; set; }
        public DocumentVersion DocumentVersion { get; set; }
    }

    public enum FileDownloadType
    {
        /// <summary>
        /// Only Auto exists in this stub; the real client's enum has further target file types.
        /// </summary>
        Auto
    }

    public class FileDownload
    {
        public FileDownloadType TargetFileType { get; set; }
    }

    public class Document
    {
        internal string FileName;
        internal byte[] Content;
        internal bool CheckedOut;

        public int Id { get; set; }
        public string FileCabinetId { get; set; }
        public List<DocumentIndexField> Fields { get; set; }
        public DocumentVersion Version { get; set; }
        public string FileDownloadRelationLink { get; set; }

        public Document GetDocumentFromSelfRelation()
        {
            // Returns this same object, whereas the real client fetches the document anew from the
            // server.
            return this;
        }

        /// <summary>The document's file as stored (every target type gives the original file here).</summary>
        public Task<DeserializedHttpResponse<Stream>> PostToFileDownloadRelationForStreamAsync(FileDownload dataToSend)
        {
            return Task.FromResult(Download());
        }

        internal DeserializedHttpResponse<Stream> Download()
        {
            var content = new ByteArrayContent(Content);
            content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment") { FileName = FileName };
            return new DeserializedHttpResponse<Stream> { Content = new MemoryStream(Content), ContentHeaders = content.Headers, IsSuccessStatusCode = true };
        }
    }

    public class DocumentsQueryResult
    {
        public List<Document> Items { get; set; }
    }

    public class EasyCheckoutResult : IDisposable
    {
        public string EncodedFileName { get; set; }
        public DeserializedHttpResponse<Stream> Response { get; set; }

        public void Dispose()
        {
            Response.Content.Dispose();
        }
    }
}
