using System.Activities;
using System.ComponentModel;
using RestClient = RestSharp.RestClient;
using Tasks.Automation.Common;
using RestSharp;
using System;

namespace Tasks.Automation.SOAPClient
{
    /// <summary>
    /// Executes Slack API dialog.open
    /// </summary>
    public class SlackDialogOpen : VIPNativeActivity
    {
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<RestClient> RestClient { set; get; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> TriggerId { set; get; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> Token { set; get; }

        /// <summary>
        /// The JSON is placed straight into the query string, so it must already be escaped; a raw
        /// '&amp;' or '=' would split it into extra parameters.
        /// </summary>
        [RequiredArgument]
        [Category("Input Properties")]
        [System.ComponentModel.Description("Use System.Uri.EscapeDataString method to encode JSON")]
        public InArgument<string> UriEncodedJsonContent { set; get; }

        [RequiredArgument]
        [Category("Output Properties")]
        public OutArgument<SlackOpenDialogResponse> OutRestResponse { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            // The resource is relative, so the client's base URL must point at the API root.
            // TriggerId and Token are inserted without escaping.
            var response = RestClient.Get(context).Execute<SlackOpenDialogResponse>(new RestRequest(String.Format("dialog.open?trigger_id={0}&token={1}&dialog={2}", TriggerId.Get(context), Token.Get(context), UriEncodedJsonContent.Get(context)), Method.POST));
            // Only the deserialized body is passed on; the status code and raw content are
            // dropped.
            OutRestResponse.Set(context, response.Data);
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
