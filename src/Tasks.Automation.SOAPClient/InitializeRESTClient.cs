using System.Activities;
using System.ComponentModel;
using RestSharp;
using Tasks.Automation.Common;
using RestClient = RestSharp.RestClient;

namespace Tasks.Automation.SOAPClient
{
    /// <summary>
    /// Creates a REST client for a base URL
    /// </summary>
    public class InitializeRESTClient : VIPNativeActivity
    {
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<string> BaseURL { get; set; }
        
        [Category("Output Properties")]
        public OutArgument<RestClient> RestClient { get; set; }


        public override void ExecuteActivity(NativeActivityContext context)
        {
            // Later requests with relative resources, such as "dialog.open", are resolved against
            // this base URL.
            var client = new RestSharp.RestClient(BaseURL.Get(context));
            // The client is passed out so ExecuteRequest and SlackDialogOpen can reuse it across
            // requests.
            RestClient.Set(context,client);
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
