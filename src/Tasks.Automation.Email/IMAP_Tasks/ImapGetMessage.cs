using MailKit;
using MailKit.Net.Imap;
using MimeKit;
using System.Activities;
using System.ComponentModel;
using System.Linq;
using Tasks.Automation.Common;

namespace Tasks.Automation.Email
{
    public class ImapGetMessage : VIPNativeActivity
    {
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<ImapClient> ImapClient { get; set; }

        [Category("Input Properties")]
        public InArgument<string> FolderPath { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<UniqueId> MessageUniqueID { get; set; }

        [RequiredArgument]
        [Category("Output Properties")]
        public OutArgument<MimeMessage> OutMimeMessage { get; set; }

        [Category("Output Properties")]
        public OutArgument<string> OutFromAddress { get; set; }

        [Category("Output Properties")]
        public OutArgument<string> OutFromName { get; set; }

        [Category("Output Properties")]
        public OutArgument<string> OutTextBody { get; set; }

        [Category("Output Properties")]
        public OutArgument<string> OutHtmlBody { get; set; }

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

            if (!folder.IsOpen)
            {
                folder.Open(FolderAccess.ReadOnly);
            }

            MimeMessage message = folder.GetMessage(MessageUniqueID.Get(context));

            if (message.From != null && message.From.Mailboxes != null && message.From.Mailboxes.ToList().Count > 0)
            {
                string address = message.From.Mailboxes.ToList()[0].Address;

                OutFromAddress.Set(context, address);
            }

            if (message.From.Count > 0)
            {
                OutFromName.Set(context, message.From[0].Name);
            }

            OutTextBody.Set(context, message.TextBody);

            OutHtmlBody.Set(context, message.HtmlBody);

            OutMimeMessage.Set(context, message);

            folder.Close();
        }

        public override void PostExecute(NativeActivityContext context)
        {

        }

        public override void PreExecute(NativeActivityContext context)
        {

        }
    }
}
