using System.Activities;
using System.ComponentModel;
using RestSharp;
using Tasks.Automation.Common;
using RestClient = RestSharp.RestClient;

namespace Tasks.Automation.SOAPClient
{
    /// <summary>
    /// Runs a prepared request and deserializes the body into T, which needs a public parameterless
    /// constructor for that.
    /// </summary>
    public class ExecuteTypedRequest<T> : VIPNativeActivity where T : class, new()
    {
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<RestRequest> Request { get; set; }
        
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<RestClient> Client { get; set; }

        [Category("Output Properties")]
        public OutArgument<IRestResponse<T>> Response { get; set; }
        [Category("Output Properties")]
        public OutArgument<T> ResponseObj { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            var response = Client.Get(context).Execute<T>(Request.Get(context));
            Response.Set(context, response);

            // Data is the deserialized body, so ResponseObj can be null when the body did not map
            // to T. Response still holds the status and raw content.
            ResponseObj.Set(context, response.Data);
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
