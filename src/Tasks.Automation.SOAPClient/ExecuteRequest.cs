using System.Activities;
using System.ComponentModel;
using RestSharp;
using Tasks.Automation.Common;
using RestClient = RestSharp.RestClient;

namespace Tasks.Automation.SOAPClient
{
    /// <summary>
    /// Executes a REST request
    /// </summary>
    public class ExecuteRequest : VIPNativeActivity
    {
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<RestRequest> Request { get; set; }
        
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<RestClient> Client { get; set; }
        
        [Category("Output Properties")]
        public OutArgument<IRestResponse> Response { get; set; }


        public override void ExecuteActivity(NativeActivityContext context)
        {
            // A null client raises an exception with a readable message instead of a
            // null-reference failure. Response is only set on this path.
            if (Client.Get(context) != null)
            {
                // Client.Get is read again here, so the checked value and the one used come from
                // the same argument.
                var response = Client.Get(context).Execute(Request.Get(context));
                Response.Set(context, response);
            }
            else
            {
                throw new System.Exception("REST Client is null");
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
