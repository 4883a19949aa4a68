using MailKit.Net.Imap;
using System.Activities;
using System.ComponentModel;
using Tasks.Automation.Common;

namespace Tasks.Automation.Email
{
    public class DisconnectIMAPClient : VIPNativeActivity
    {
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<ImapClient> ImapClient { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            ImapClient.Get(context)?.Disconnect(true);

            ImapClient.Get(context)?.Dispose();
        }

        public override void PostExecute(NativeActivityContext context)
        {

        }

        public override void PreExecute(NativeActivityContext context)
        {
            
        }
    }
}
