using System.Activities;
using System.ComponentModel;
using DocuWare.Platform.ServerClient;
using DocuWare.Services.Http;
using Tasks.Automation.Common;

namespace Tasks.Automation.DocuWare
{
    /// <summary>
    /// Ends the session of a connection from ConnectWithCredentials; later activities should not
    /// use that connection.
    /// </summary>
    public class Disconnect : VIPNativeActivity
    {
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<ServiceConnection> DocuWareServiceConnection { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            DocuWareServiceConnection.Get(context).Disconnect();
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
