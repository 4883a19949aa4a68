using MargieBot;
using System.Activities;
using System.ComponentModel;
using System.Net.Http;
using Tasks.Automation.Common;

namespace Tasks.Automation.Slack
{
    /// <summary>
    /// Activity to connect to Slack using specified Bot
    /// </summary>
    public class BotConnect : VIPNativeActivity
    {
        /// <summary>
        /// Kept as a field so the status handler reconnects the same instance that was passed out
        /// through OutSlackBot.
        /// </summary>
        private Bot bot;
        /// <summary>
        ///  Token  of Slack Bot.
        /// </summary>
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> Token { get; set; }

        /// <summary>
        /// Connection of Slack Bot
        /// </summary>
        [RequiredArgument]
        [Category("Output Properties")]
        public OutArgument<Bot> OutSlackBot { get; set; }
        /// <summary>
        /// Holds the token read during execution, since the status handler has no activity context
        /// to read Token from.
        /// </summary>
        string token = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="BotConnect" /> class.
        /// </summary>
        public BotConnect()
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
            bot = new Bot();
            token = Token.Get(context);
            // Blocks until the first connect finishes, and the handler is attached only
            // afterwards, so status changes raised during this connect are not handled.
            bot.Connect(Token.Get(context)).Wait();                
            bot.ConnectionStatusChanged += Bot_ConnectionStatusChanged;
            OutSlackBot.Set(context, bot);

        }

        /// <summary>
        /// Reconnect to bot when status changed is callback
        /// </summary>
        /// <param name="isConnected">flag to check whether bot is connecter or not</param>
        private void Bot_ConnectionStatusChanged(bool isConnected)
        {
            if (!isConnected)
            {
                // Runs only when the status turns false, and blocks the raising thread until the
                // reconnect finishes.
                bot.Connect(token).Wait();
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
