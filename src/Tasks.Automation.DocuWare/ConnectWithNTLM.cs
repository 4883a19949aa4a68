using System;
using System.Activities;
using System.ComponentModel;
using DocuWare.Platform.ServerClient;
using Tasks.Automation.Common;

namespace Tasks.Automation.DocuWare
{
    /// <summary>
    /// Workflow activity that opens a DocuWare server connection with Windows (NTLM) credentials
    /// and hands it to later activities through OutServiceConnection.
    /// </summary>
    public class ConnectWithNTLM : VIPNativeActivity
    {

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> URL { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> Username { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> Password { get; set; }

        [Category("Input Properties")]
        public InArgument<string> Organization { get; set; }

        [Category("Input Properties")]
        public InArgument<string> DomainName { get; set; }

        [RequiredArgument]
        [Category("Output Properties")]
        public OutArgument<ServiceConnection> OutServiceConnection { get; set; }


        public override void ExecuteActivity(NativeActivityContext context)
        {
            // new Uri throws if URL is null or not a valid absolute address. DomainName and
            // Organization are optional, so they may be passed on as null.
            var conn = ServiceConnection.CreateWithWindowsAuthentication(new Uri(URL.Get(context)), Username.Get(context), Password.Get(context), DomainName.Get(context), Organization.Get(context));
            OutServiceConnection.Set(context, conn);
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
