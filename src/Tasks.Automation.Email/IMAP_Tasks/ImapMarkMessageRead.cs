using MailKit;
using MailKit.Net.Imap;
using System.Activities;
using System.ComponentModel;
using Tasks.Automation.Common;

namespace Tasks.Automation.Email
{
    public class ImapMarkMessageRead : VIPNativeActivity
    {
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<ImapClient> ImapClient { get; set; }

        [Category("Input Properties")]
        public InArgument<string> FolderPath { get; set; }

        [Category("Input Properties")]
        public InArgument<UniqueId> UniqueID { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            IMailFolder folder = null;

            if (!string.IsNullOrWhiteSpace(FolderPath.Get(context)))
            {
                folder = ImapClient.Get(context)?.GetFolder(FolderPath.Get(context));
            }
            else
            {
                folder = ImapClient.Get(context).Inbox;
            }

            if (folder.IsOpen)
            {
                folder.Close();
            }

            folder.Open(FolderAccess.ReadWrite);

            folder.AddFlags(UniqueID.Get(context), MessageFlags.Seen, true);

            folder.Close();
        }

        public override void PreExecute(NativeActivityContext context)
        {

        }

        public override void PostExecute(NativeActivityContext context)
        {

        }
    }
}
