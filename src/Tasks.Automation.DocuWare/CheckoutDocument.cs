using System.Activities;
using System.ComponentModel;
using System.IO;
using DocuWare.Platform.ServerClient;
using DocuWare.Services.Http;
using Tasks.Automation.Common;

namespace Tasks.Automation.DocuWare
{
    /// <summary>
    /// Checks a document out of a file cabinet and saves the returned file into the given
    /// directory.
    /// </summary>
    public class CheckoutDocument : VIPNativeActivity
    {
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<ServiceConnection> DocuWareServiceConnection { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> FileCabinetId { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<int> DocId { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> DirectoryToSaveDocument { get; set; }

        [Category("Output Properties")]
        public OutArgument<bool> IsSuccessStatusCode { get; set; }

        [Category("Output Properties")]
        public OutArgument<EasyCheckoutResult> CheckoutResult { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            var response = DocuWareServiceConnection.Get(context)
                .EasyCheckOutToFileSystemAsync(FileCabinetId.Get(context), DocId.Get(context));

            response.Wait();
            var result = response.Result;
            // The status flag is set first, and the response content is saved whatever the status
            // code is.
            IsSuccessStatusCode.Set(context, result.Response.IsSuccessStatusCode);
            // The file name comes from the server; File.Create overwrites an existing file with
            // that name.
            using (var fileStream = File.Create(Path.Combine(DirectoryToSaveDocument.Get(context), result.EncodedFileName)))
                using (var fromStream = result.Response.Content)
                    fromStream.CopyTo(fileStream);
            CheckoutResult.Set(context, result);
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
