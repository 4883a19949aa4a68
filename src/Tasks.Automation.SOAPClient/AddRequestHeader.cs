using System.Activities;
using System.ComponentModel;
using Tasks.Automation.Common;
using RestSharp;

namespace Tasks.Automation.SOAPClient
{
    /// <summary>
    /// Adds an HTTP header to the request
    /// </summary>
    public class AddRequestHeader : VIPNativeActivity
    {
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<RestRequest> Request { get; set; }

        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<string> HeaderName { get; set; }
        
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<string> HeaderValue { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            // The header is added to the shared RestRequest in place. The activity has no output,
            // so it only takes effect if it runs before ExecuteRequest.
            Request.Get(context).AddHeader(HeaderName.Get(context), HeaderValue.Get(context));
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
