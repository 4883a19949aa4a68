using System;
using System.Activities;
using System.ComponentModel;
using DocuWare.Platform.ServerClient;
using DocuWare.Services.Http;
using Tasks.Automation.Common;

namespace Tasks.Automation.DocuWare
{
    /// <summary>
    /// Opens a DocuWare service connection that later activities take as input until Disconnect
    /// ends it.
    /// </summary>
    public class ConnectWithCredentials : VIPNativeActivity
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

        [RequiredArgument]
        [Category("Output Properties")]
        public OutArgument<ServiceConnection> OutServiceConnection { get; set; }


        public override void ExecuteActivity(NativeActivityContext context)
        {
            // new Uri throws on a malformed or relative URL. Organization is optional and is
            // passed through even when null.
            var conn = ServiceConnection.Create(new Uri(URL.Get(context)), Username.Get(context), Password.Get(context), Organization.Get(context));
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
