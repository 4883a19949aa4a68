using Microsoft.VisualStudio.Services.Client;
using Microsoft.VisualStudio.Services.WebApi;
using Microsoft.TeamFoundation.TestManagement.WebApi;
using Microsoft.VisualStudio.Services.Common;
using System;
using System.Activities;
using System.IO;
using System.ComponentModel;
using Tasks.Automation.Common;
using System.IO.Compression;

namespace Tasks.Automation.VSTS
{
    /// <summary>
    /// Uploads a local file as an attachment to an existing test run. The file can be zipped first.
    /// </summary>
    public class AttachFileToRun : VIPNativeActivity
    {
        public AttachFileToRun()
            : base()
        {
            this.UploadAsZipFile = false;
            this.BackgroundColorName = BackgroundColors.LightPurple;
        }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<VssConnection> VssConnection { get; set; }

        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<string> ProjectName { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<int> TestRunId { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> FilePath { get; set; }

        [Category("Input Properties")]
        public InArgument<string> Comment { get; set; }

        [Category("Input Properties")]
        public InArgument<bool> UploadAsZipFile { get; set; }

        public InArgument<string> AttachmentType { get; set; }

        [Category("Output Properties")]
        public OutArgument<TestAttachmentReference> OutTestAttachmentReference { get; set; }

        /// <summary>
        /// Execute function for the activity
        /// </summary>
        /// <param name="context">NativeActivityContext: Provides access to environment data and properties 
        /// that you can use in an activity.  This context is only valid within the Execute method of the activity 
        /// and should never be cached.</param>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            
            TestManagementHttpClient client = VssConnection.Get(context).GetClient<TestManagementHttpClient>();

            string path = FilePath.Get(context);
            // The attachment name always comes from the source file. When zipping, ".zip" is
            // appended, so report.txt becomes report.txt.zip.
            string filename = Path.GetFileName(FilePath.Get(context));

            if (UploadAsZipFile.Get(context))
            {
                // The archive is written to a fresh temporary path. ZipArchiveMode.Create cannot
                // write to a path that already holds a file.
                path = Path.GetTempFileName() + ".zip";
                CreateZipFile(path, FilePath.Get(context));
                filename += ".zip";
            }
            
            // The whole file is read into memory and Base64-encoded, which makes the request body
            // about a third larger than the file.
            var model = new TestAttachmentRequestModel(Convert.ToBase64String(System.IO.File.ReadAllBytes(path)), filename, Comment.Get(context), this.AttachmentType.Get(context));

            TestAttachmentReference output = client.CreateTestRunAttachmentAsync(model, this.ProjectName.Get(context), this.TestRunId.Get(context)).Result;

            // Only the temporary archive is deleted; the file at FilePath is left in place.
            if (UploadAsZipFile.Get(context))
            {
                File.Delete(path);
            }

            OutTestAttachmentReference.Set(context, output);  
            
        }

        /// <summary>
        /// The archive holds a single entry, named after the file without its directory.
        /// </summary>
        private void CreateZipFile(string zipfileName, string file)
        {
            using (ZipArchive archive = ZipFile.Open(zipfileName, ZipArchiveMode.Create))
            {
                archive.CreateEntryFromFile(file, Path.GetFileName(file), CompressionLevel.Optimal);
            }
        }
        public override void PostExecute(NativeActivityContext context)
        {
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }
    }
}
