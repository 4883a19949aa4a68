using System.Activities;
using System.ComponentModel;
using RestSharp;
using Tasks.Automation.Common;


namespace Tasks.Automation.SOAPClient
{
    /// <summary>
    /// Adds a file to the HTTP POST request
    /// </summary>
    public class AddRequestFile : VIPNativeActivity
    {
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<RestRequest> Request { get; set; }

        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<string> FilePath { get; set; }

        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<string> ParameterName { get; set; }
        
        [Category("Input Properties")]
        public InArgument<string> MIMEType { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            // An empty MIMEType is passed on as null rather than as an empty string, so both unset
            // and blank values go the same way.
            if (!string.IsNullOrEmpty(MIMEType.Get(context)))
            {
                // The file is added to the shared RestRequest in place; there is no output, so
                // this must run before ExecuteRequest sends that request.
                Request.Get(context).AddFile(ParameterName.Get(context), FilePath.Get(context), MIMEType.Get(context));
            }
            else
            {
                Request.Get(context).AddFile(ParameterName.Get(context), FilePath.Get(context), null);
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
