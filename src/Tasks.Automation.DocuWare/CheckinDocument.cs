using DocuWare.Platform.ServerClient;
using DocuWare.Services.Http;
using System.Activities;
using System.ComponentModel;
using System.IO;
using Tasks.Automation.Common;

namespace Tasks.Automation.DocuWare
{
    /// <summary>
    /// Checks a local file in to DocuWare through an open service connection and reports the server
    /// response.
    /// </summary>
    public class CheckinDocument : VIPNativeActivity
    {
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<ServiceConnection> DocuWareServiceConnection { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> LocalFilePath { get; set; }

        [Category("Input Properties")]
        public InArgument<string> Comments { get; set; }

        [Category("Input Properties")]
        public InArgument<int?> MajorVersion { get; set; }

        [Category("Input Properties")]
        public InArgument<int?> MinorVersion { get; set; }

        [Category("Output Properties")]
        public OutArgument<bool> IsSuccessStatusCode { get; set; }

        [Category("Output Properties")]
        public OutArgument<DeserializedHttpResponse<Document>> ResponseDocument { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            var localFilePath = LocalFilePath.Get(context);
            // If the file does not exist, no request is sent and neither output is set.
            if (File.Exists(localFilePath))
            {
                // With no comment and no version given, the parameterless overload is used.
                // Otherwise a missing version part becomes 0, so Major 2 with no Minor checks in
                // as version 2.0.
                var response = string.IsNullOrEmpty(Comments.Get(context)) &&
                                        MajorVersion.Get(context) == null &&
                                        MinorVersion.Get(context) == null ?
                                            DocuWareServiceConnection.Get(context)
                                                        .EasyCheckInFromFileSystemAsync(new FileInfo(LocalFilePath.Get(context)))
                                            :
                                            DocuWareServiceConnection.Get(context)
                                                        .EasyCheckInFromFileSystemAsync(new FileInfo(LocalFilePath.Get(context)),
                                                            new CheckInActionParameters
                                                            {
                                                                Comments = Comments.Get(context),
                                                                DocumentVersion = new DocumentVersion
                                                                {
                                                                    Major = MajorVersion.Get(context) ?? 0,
                                                                    Minor = MinorVersion.Get(context) ?? 0
                                                                }
                                                            });

                // Blocks until the upload finishes; a failed request surfaces here as an
                // AggregateException from Wait.
                response.Wait();
                var result = response.Result;
                IsSuccessStatusCode.Set(context, result.IsSuccessStatusCode);
                ResponseDocument.Set(context, result);
            }
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
