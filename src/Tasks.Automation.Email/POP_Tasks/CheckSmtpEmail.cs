using System;
using System.Activities;
using System.ComponentModel;
using Tasks.Automation.Common;
using Exception = System.Exception;
using OpenPop.Mime;
using System.Collections.Generic;
using System.Configuration;

namespace Tasks.Automation.Email
{
    /// <summary>
    /// Checks SMTP/Pop email for a specified Pop/Smtp account and tries to read it.
    /// </summary>
    public class CheckSmtpEmail : VIPNativeActivity
    {
        /// <summary>
        /// Smtp Server address
        /// </summary>
        [Description("Smtp Hostname")]
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<string> Hostname { get; set; }
        /// <summary>
        /// Smtp Port
        /// </summary>
        [Description("Smtp Port")]
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<int> Port { get; set; }
        /// <summary>
        /// Smtp Using SSL
        /// </summary>
        [Description("Use SSL")]
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<bool> UseSsl { get; set; }
        /// <summary>
        /// Smtp username
        /// </summary>
        [Description("Username")]
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<string> Username { get; set; }
        /// <summary>
        /// Smtp password
        /// </summary>
        [Description("Password")]
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<string> Password { get; set; }

        /// <summary>
        /// Message subject
        /// </summary>
        [Description("Part of subject to look for")]
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<string> MessageHeaderToLookFor { get; set; }

        /// <summary>
        /// Message To email part to look for
        /// </summary>
        [Description("Part of email To to look for")]
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<string> MessageEmailToToLookFor { get; set; }

        /// <summary>
        /// Message From email part to look for
        /// </summary>
        [Description("Part of email From to look for")]
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<string> MessageEmailFromToLookFor { get; set; }

        /// <summary>
        /// Email response message should start with. RE: is default for a typical reply email.
        /// </summary>
        [Description("Email response start text. Usually RE:")]
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<string> EmailReplyStartsWith { get; set; }

        /// <summary>
        /// Number of times to retry checking email.
        /// </summary>
        [Description("How many times to check email")]
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<int> RetryCount { get; set; }

        /// <summary>
        /// Retry wait time in seconds
        /// </summary>
        [Description("Wait time in seconds between each retry")]
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<int> WaitTimeInSecsBetweenRetry { get; set; }

        /// <summary>
        /// Throw exception when email cannot be retrieved. True by default.
        /// </summary>
        [Description("Throw exception if message cannot be read")]
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<bool> ErrorOutIfMessageCannotBeRead { get; set; }

        /// <summary>
        /// Text in body of email received in response
        /// </summary>
        [Description("Text after successfully reading the message ")]
        [Category("Output Properties")]
        [RequiredArgument]
        public OutArgument<string> MessageText { get; set; }

        /// <summary>
        /// Response email FROM address retrieved.
        /// </summary>
        [Description("Sender Email")]
        [Category("Output Properties")]
        public OutArgument<string> EmailFrom { get; set; }

        /// <summary>
        /// Response email TO addresses.
        /// </summary>
        [Description("Email To")]
        [Category("Output Properties")]
        public OutArgument<List<string>> EmailTo { get; set; }

        /// <summary>
        /// Response email CC addresses.
        /// </summary>
        [Description("Email CC")]
        [Category("Output Properties")]
        public OutArgument<List<string>> EmailCC { get; set; }

        /// <summary>
        /// Response Email Subject.
        /// </summary>
        [Description("Email Subject")]
        [Category("Output Properties")]
        public OutArgument<string> EmailSubject { get; set; }

        /// <summary>
        /// Response email Id.
        /// </summary>
        [Description("Email Subject")]
        [Category("Output Properties")]
        public OutArgument<int> MessageId { get; set; }

        /// <summary>
        /// Email retrieved or not successfully
        /// </summary>
        [Description("Is Email Read")]
        [Category("Output Properties")]
        [RequiredArgument]
        public OutArgument<bool> IsEmailRead { get; set; }

        /// <summary>
        /// EmailReplyStartsWith takes its default from the app setting only when that setting is
        /// non-empty. By default there is one attempt, a 30 second wait, and an exception when
        /// nothing is found.
        /// </summary>
        public CheckSmtpEmail()
        {
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["EmailReplyStartsWith"]))
                EmailReplyStartsWith = ConfigurationManager.AppSettings["EmailReplyStartsWith"];

            RetryCount = 1;
            WaitTimeInSecsBetweenRetry = 30;
            ErrorOutIfMessageCannotBeRead = true;
            BackgroundColorName = BackgroundColors.Mail;
        }

        /// <summary>
        /// Executes the Activity. Also responsible for setting the outputs.
        /// </summary>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            Message message = null;
            bool isEmailRead = false;

            // Each attempt opens a fresh POP3 connection. A RetryCount of 0 or less makes no
            // attempt, so message stays null.
            for (int i = 0; i < RetryCount.Get(context); i++)
            {
                // Reset on every attempt so values from an earlier attempt never leak into the
                // outputs.
                var currentId = 0;
                var subject = "";
                var to = new List<string>();
                var cc = new List<string>();
                var from = "";

                message = RetrievePopEmail.FetchSpecificMessage(Hostname.Get(context), Port.Get(context), UseSsl.Get(context),
                    Username.Get(context), Password.Get(context),
                    MessageHeaderToLookFor.Get(context), EmailReplyStartsWith.Get(context), MessageEmailToToLookFor.Get(context), MessageEmailFromToLookFor.Get(context),
                    out currentId, out from, out to, out cc, out subject);

                // Outputs are overwritten on each attempt. After a miss they hold empty values and
                // MessageId 0.
                EmailSubject.Set(context, subject);
                EmailTo.Set(context, to);
                EmailFrom.Set(context, from);
                EmailCC.Set(context, cc);
                MessageId.Set(context, currentId);

                // The wait follows every miss, including the last one. RetryCount 3 with 30
                // seconds sleeps 90 seconds in total when nothing matches. Waits above 2,147,483
                // seconds overflow the int product.
                if (message != null)
                    break;
                else
                    System.Threading.Thread.Sleep(WaitTimeInSecsBetweenRetry.Get(context) * 1000);
            }

            // When nothing is found and ErrorOutIfMessageCannotBeRead is false, IsEmailRead is
            // false and MessageText is left unset.
            if (message == null)
            {
                if (ErrorOutIfMessageCannotBeRead.Get(context))
                    throw new Exception("Email response cannot be received in given time.");
            }
            else
            {
                // Returns an empty string when the message has no plain-text part.
                string messageText = RetrievePopEmail.GetMessageBodyText(message);
                // Only trailing line breaks are removed; other whitespace is kept.
                messageText = messageText.TrimEnd('\r', '\n');
                MessageText.Set(context, messageText);
                isEmailRead = true;
            }

            IsEmailRead.Set(context, isEmailRead);
        }

        /// <summary>
        /// Overriding Pre Execute.
        /// </summary>
        public override void PreExecute(NativeActivityContext context)
        {

        }

        /// <summary>
        /// Overriding Post Execute.
        /// </summary>
        public override void PostExecute(NativeActivityContext context)
        {

        }
    }
}
