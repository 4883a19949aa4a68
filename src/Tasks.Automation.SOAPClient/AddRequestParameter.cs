using System.Activities;
using System.ComponentModel;
using RestSharp;
using Tasks.Automation.Common;

namespace Tasks.Automation.SOAPClient
{
    /// <summary>
    /// Adds a parameter to the HTTP POST request
    /// </summary>
    public class AddRequestParameter : VIPNativeActivity
    {
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<RestRequest> Request { get; set; }
        
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<string> ParameterName { get; set; }

        /// <summary>
        /// Typed as object, so values of any type are accepted.
        /// </summary>
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<object> ParameterValue { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            // This changes the passed RestRequest in place and must run before that request is
            // executed.
            Request.Get(context).AddParameter(ParameterName.Get(context), ParameterValue.Get(context));
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
