using System.Activities;
using System.ComponentModel;
using RestSharp;
using Tasks.Automation.Common;

namespace Tasks.Automation.SOAPClient
{

    /// <summary>
    /// Add a segment for aprams in the URL
    /// </summary>
    public class AddRequestUrlSegment : VIPNativeActivity
    {
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<RestRequest> Request { get; set; }
        
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<string> SegmentName { get; set; }

        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<string> SegmentValue { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            // Fills the placeholder named by SegmentName in the request resource; for example,
            // SegmentName "id" turns "users/{id}" into "users/42" for value "42".
            Request.Get(context).AddUrlSegment(SegmentName.Get(context), SegmentValue.Get(context));
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
