using MargieBot;
using System.Activities;
using System.ComponentModel;
using Tasks.Automation.Common;

namespace Tasks.Automation.Slack
{
    /// <summary>
    /// Activity to disconnect Slack Bot
    /// </summary>
    public class BotDisconnect : VIPNativeActivity
    {
        /// <summary>
        /// Connection of Slack Bot.
        /// </summary>
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<Bot> SlackBot { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BotDisconnect" /> class.
        /// </summary>
        public BotDisconnect()
            : base()
        {
            BackgroundColorName = BackgroundColors.Slack;
        }

        /// <summary>
        /// Run Script.
        /// </summary>
        /// <param name="context">context for exceution.</param>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            Bot currentBot = SlackBot.Get(context);
            // A null bot is skipped, so the activity completes without error when no connection
            // was supplied.
            if (currentBot != null)
            {
                // Acts on the Bot instance itself, so every other holder of the same instance sees
                // it disconnected.
                currentBot.Disconnect();
            }          
        }

        /// <summary>
        /// Method to run after the execution of script.
        /// </summary>
        /// <param name="context">context for exceution.</param>
        public override void PostExecute(NativeActivityContext context)
        {
        }

        /// <summary>
        /// Method to run before the execution of script.
        /// </summary>
        /// <param name="context">context for exceution.</param>
        public override void PreExecute(NativeActivityContext context)
        {
        }
    }
}
