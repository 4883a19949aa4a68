using MailKit.Net.Imap;
using System.Activities;
using System.ComponentModel;
using Tasks.Automation.Common;

namespace Tasks.Automation.Email
{
    public class ConnectIMAPClient : VIPNativeActivity
    {
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<bool> AcceptAllSSLCertificates { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> Host { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<int> Port { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<bool> UseSSL { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> Username { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> Password { get; set; }

        [RequiredArgument]
        [Category("Output Properties")]
        public OutArgument<ImapClient> OutImapClient { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            ImapClient client = new ImapClient();

            if (AcceptAllSSLCertificates.Get(context))
            {
                client.ServerCertificateValidationCallback = (s, c, h, e) => { return true; };
            }

            client.Connect(Host.Get(context), Port.Get(context), UseSSL.Get(context));

            client.Authenticate(Username.Get(context), Password.Get(context));

            OutImapClient.Set(context, client);
        }

        public override void PostExecute(NativeActivityContext context)
        {

        }

        public override void PreExecute(NativeActivityContext context)
        {
            
        }
    }
}
