using DocuWare.Platform.ServerClient;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.Http;
using DocuWare.Services.Http;
using Tasks.Automation.Common;

namespace Tasks.Automation.DocuWare
{
    /// <summary>
    /// Lists documents from one file cabinet through an open service connection.
    /// </summary>
    public class GetDocuments : VIPNativeActivity
    {
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<ServiceConnection> DocuWareServiceConnection { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> FileCabinetId { get; set; }

        [Category("Input Properties")]
        public InArgument<int?> Count { get; set; }

        [Category("Output Properties")]
        public OutArgument<List<Document>> OutDocuments { get; set; }
        public override void ExecuteActivity(NativeActivityContext context)
        {
            // Only the cabinet id and Count are sent; a null Count leaves the page size to the
            // server.
            var response = DocuWareServiceConnection.Get(context)
                .GetFromDocumentsForDocumentsQueryResultAsync(FileCabinetId.Get(context), null, null, null, null, null, Count.Get(context), null);

            response.Wait();
            var result = response.Result;
            // A null result or content leaves OutDocuments unset.
            if (result != null && result.Content != null)
            {
                OutDocuments.Set(context, result.Content.Items);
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
