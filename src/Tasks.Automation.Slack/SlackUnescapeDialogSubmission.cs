using MargieBot;
using Newtonsoft.Json;
using System;
using System.Activities;
using System.Web;
using Tasks.Automation.Common;

namespace Tasks.Automation.Slack
{
    /// <summary>
    /// Turns a URL-encoded form body into text and parses it as a DialogSubmissionResponse.
    /// </summary>
    public class SlackUnescapeDialogSubmission : VIPNativeActivity
    {
        [RequiredArgument]
        public InArgument<string> EscapedString { get; set; }

        [RequiredArgument]
        public OutArgument<string> OutUnescapedString { get; set; }

        public OutArgument<DialogSubmissionResponse> OutDialogSubmissionResponse { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            // Decoding comes before parsing, so percent-escapes and '+' inside the JSON are turned
            // back into characters first.
            var unescapedString = HttpUtility.UrlDecode(this.EscapedString.Get(context));
            // A body of the form payload=<json> keeps only the JSON. "payload=" is 8 characters,
            // hence Substring(8).
            if (unescapedString.StartsWith("payload="))
            {
                unescapedString = unescapedString.Substring(8);
            }
            this.OutUnescapedString.Set(context, unescapedString);
            var dialogSubmissionResponse = JsonConvert.DeserializeObject<DialogSubmissionResponse>(unescapedString);
            this.OutDialogSubmissionResponse.Set(context, dialogSubmissionResponse);
        }

        public override void PostExecute(NativeActivityContext context)
        {

        }

        public override void PreExecute(NativeActivityContext context)
        {

        }
    }
}
