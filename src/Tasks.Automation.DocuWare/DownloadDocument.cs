using DocuWare.Platform.ServerClient;
using System;
using System.Activities;
using System.ComponentModel;
using System.IO;
using Tasks.Automation.Common;

namespace Tasks.Automation.DocuWare
{
    public class DownloadDocument : VIPNativeActivity
    {
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<Document> DocumentToDownload { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> DirectoryToSaveDocument { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            var doc = DocumentToDownload.Get(context);
            // A document without a download link is reloaded through its self relation so the link
            // is present.
            if (doc.FileDownloadRelationLink == null)
                doc = doc.GetDocumentFromSelfRelation();
            // Auto lets the server pick the file type; Result blocks until the response arrives.
            var response = doc.PostToFileDownloadRelationForStreamAsync(new FileDownload { TargetFileType = FileDownloadType.Auto }).Result;
            var headers = response.ContentHeaders;
            // Path.GetFileName keeps only the name part of the server's file name, so the file
            // lands in the target directory.
            var fileName = Path.GetFileName(headers.ContentDisposition.FileName);
            using (var fileStream = File.Create(Path.Combine(DirectoryToSaveDocument.Get(context), fileName)))
                using (var fromStream = response.Content)
                    fromStream.CopyTo(fileStream);
        
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
