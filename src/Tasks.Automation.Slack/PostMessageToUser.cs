using MargieBot;
using Newtonsoft.Json;
using System;
using System.Activities;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Tasks.Automation.Common;

namespace Tasks.Automation.Slack
{
    /// <summary>
    /// Activity to Post message to a Slack user using Slack Bot
    /// </summary>
    public class PostMessageToUser : VIPNativeActivity
    {
        /// <summary>
        /// These fields are shared between ExecuteActivity and Bot_MessageReceived, which the bot
        /// raises on its own receive path. One instance therefore tracks one conversation at a
        /// time.
        /// </summary>
        private string MessageFromSlack = string.Empty;

        string Identifier = string.Empty;
        string botId = string.Empty;
        bool IsMessageReceived;
        Bot currentBot;
        bool DiscardBotMessage;
        bool DiscardSelfPostedMessage;
        string sentMessage = string.Empty;
        /// <summary>
        /// Signalled by the handler once a reply in the watched thread arrives; the waiting run
        /// resumes on that signal or on timeout.
        /// </summary>
        AutoResetEvent messageEvent = new AutoResetEvent(false);
        /// <summary>
        /// Timestamp of the thread being watched for replies.
        /// </summary>
        string event_ts = string.Empty;

        MessageResponse responseFromSlack;

        /// <summary>
        ///  Token  of Slack Bot.
        /// </summary>
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> Token { get; set; }

        /// <summary>
        /// Username to post message
        /// </summary>
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> Username { get; set; }

        /// <summary>
        ///  Message string to post on Slack
        /// </summary>
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> Message { get; set; }

        /// <summary>
        /// Discards bot posted messages if value is true. Default is false
        /// </summary>
        [Category("Input Properties")]
        public InArgument<bool> DiscardBotMessages { get; set; }

        /// <summary>
        /// Discards self posted messages if value is true. Default is false
        /// </summary>
        [Category("Input Properties")]
        public InArgument<bool> DiscardSelfPostedMessages { get; set; }

        /// <summary>
        /// Set ParentThreadTS to get messages posted on child message thread
        /// </summary>
        [Category("Input Properties")]
        public InArgument<string> ParentThreadTS { get; set; }

        /// <summary>
        /// Flag to inform whether to wait for response
        /// </summary>
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<bool> WaitForResponse { get; set; }

        /// <summary>
        /// Flag for secs to wait for new message
        /// </summary>
        [RequiredArgument]
        [Category("Input Properties")]
        [Description("Time in secs to wait for new message. Default is -1 for infinite wait")]
        public InArgument<int> SecsToWaitForMessage { get; set; }

        /// <summary>
        /// No of milliseconds to wait in order to maintain slack request/sec threshold
        /// </summary>
        [Category("Input Properties")]
        [Description("Waits for no. of milliseconds specified to maintain slack request threshold")]
        public InArgument<int> WaitTimeInMilliSecondBeforeExit { get; set; }

        /// <summary>
        /// Output Message Posted on Slack
        /// </summary>
        [Category("Output Properties")]
        public OutArgument<string> OutMessageFromSlack { get; set; }

        /// <summary>
        /// Message Recived status
        /// </summary>
        [Category("Output Properties")]
        public OutArgument<bool> OutIsMessageReceivedFromSlack { get; set; }

        /// <summary>
        /// Response from Slack channel
        /// </summary>
        [Category("Output Properties")]
        public OutArgument<MessageResponse> OutMessageWithDetails { get; set; }

        /// <summary>
        /// Posted Message Response by bot to Slack Channel
        /// </summary>
        [Category("Output Properties")]
        public OutArgument<MessageResponse> OutPostedMessage { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PostMessageToUser" /> class.
        /// </summary>
        public PostMessageToUser()
            : base()
        {
            BackgroundColorName = BackgroundColors.Slack;
            // The default pause of 200 ms runs before every disconnect; 0 or less skips it.
            WaitTimeInMilliSecondBeforeExit = 200;   // added to maintain slack request threshold                          
        }
       
        /// <summary>
        /// Run Script.
        /// </summary>
        /// <param name="context">context for exceution.</param>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            // each run starts with nothing received
            IsMessageReceived = false;
            MessageFromSlack = string.Empty;
            responseFromSlack = null;
            // Creates a Host and connect to Bot
            Bot currentBot = new Bot();
            // Kept in a field so the handler can resolve user names through the same connection.
            this.currentBot = currentBot;
            currentBot.Connect(Token.Get(context)).Wait();
            // The bot's user id is what the handler compares against to drop self-posted messages.
            this.botId = currentBot.UserID;

            // Get discard condition
            DiscardBotMessage = DiscardBotMessages.Get(context);
            DiscardSelfPostedMessage = DiscardSelfPostedMessages.Get(context);

            // Receive messages if WaitforResponse is true
            if (WaitForResponse.Get(context))
            {
                // Subscribing before posting keeps a reply that arrives right after the post from
                // being missed.
                currentBot.MessageReceived += Bot_MessageReceived;
            }

            // Create Message to Post on Slack channel
            sentMessage = Message.Get(context);
            // Picks the first direct message hub whose name matches the user name
            // case-insensitively; with no such hub the target is null.
            string responseFromSlackPostMessage = currentBot.Say(new BotMessage
            {
                // Get Slack direct message hub for supplied user name
                ChatHub = currentBot.ConnectedDMs.Where(dm => dm.Name.Equals(Username.Get(context),
                     StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault(),
                Text = sentMessage,
                ThreadTS = ParentThreadTS.Get(context)
            }).Result;

            /// Bind response from Slack Messaging.
            /// Format of response is same as stated below https://api.slack.com/events/message
            MessageResponse response = JsonConvert.DeserializeObject<MessageResponse>(responseFromSlackPostMessage) ?? new MessageResponse();

            // Set output properties
            if(response != null && !string.IsNullOrEmpty(response.user))
            {
                if (currentBot != null &&
                        currentBot.ConnectedDMs.FirstOrDefault(x => x.ID == response.user) != null)
                {
                    // user_name is filled only when the user has a direct message hub with the
                    // bot; otherwise it stays as deserialized.
                    response.user_name = currentBot.ConnectedDMs.FirstOrDefault(x => x.ID == response.user).Name;
                }                
            }           
            // text and thread_ts are overwritten with what was sent, not what Slack returned.
            response.text = sentMessage;
            response.thread_ts = ParentThreadTS.Get(context);
            // The watched thread is the parent thread when ParentThreadTS is given, else the
            // posted message's own ts. A top-level post therefore waits for replies threaded under
            // it.
            event_ts = string.IsNullOrEmpty(response.thread_ts) ? response.ts : response.thread_ts;

            OutPostedMessage.Set(context, response);

            // Wait for reply in business logic case
            if (WaitForResponse.Get(context))
            {
                // -1 and 0 both wait without limit; any other value is seconds, e.g. 45 waits
                // 45000 ms.
                if (SecsToWaitForMessage.Get(context) == -1 | SecsToWaitForMessage.Get(context) == 0)
                {
                    messageEvent.WaitOne(-1);
                }
                else
                {
                    messageEvent.WaitOne(SecsToWaitForMessage.Get(context) * 1000);
                }

                // Unsubscribe event
                currentBot.MessageReceived -= Bot_MessageReceived;
            }

            // Set results
            if (IsMessageReceived)
            {
                // Set only when a reply arrived; otherwise this output is left unassigned.
                OutMessageWithDetails.Set(context, responseFromSlack);
            }

            OutIsMessageReceivedFromSlack.Set(context, IsMessageReceived);
            // Empty text when no reply arrived, because the field is reset at the start of each
            // run.
            OutMessageFromSlack.Set(context, MessageFromSlack);

            if (WaitTimeInMilliSecondBeforeExit.Get(context) > 0)
            {
                // Pause so back-to-back activities stay under Slack's request rate.
                Thread.Sleep(WaitTimeInMilliSecondBeforeExit.Get(context));
            }

            // Disconnect the bot.
            currentBot.Disconnect();
        }        
        
        /// <summary>
        /// Runs for every message the bot sees while subscribed. Bot messages and the bot's own
        /// messages are dropped when the matching discard flag is on. Only "message" with text, or
        /// "file_shared", is considered.
        /// </summary>
        private void Bot_MessageReceived(string messageText)
        {           
            /// Bind response from Slack Messaging.
            /// Format stated here as https://api.slack.com/events/message
            MessageResponse response = JsonConvert.DeserializeObject<MessageResponse>(messageText);            

            // Discard bot posted messages
            if(string.IsNullOrEmpty(response.bot_id) || DiscardBotMessage == false)
            {
                // Discard self posted messages
                if(DiscardSelfPostedMessage == false || ((response.user ?? response.user_id) != botId))
                {
                    if (response != null)
                    {
                        // Set Files shared as message type same as "message" type in Slack.
                        if (response.type == "message" || response.type == "file_shared")
                        {
                            // A "message" with empty text is ignored, while "file_shared" is
                            // accepted without text.
                            if ((response.type == "message" && !string.IsNullOrEmpty(response.text)) || response.type == "file_shared")
                            {
                                // To fetch the thread of the posted message: its parent's, or its own event_ts
                                if (response.text == sentMessage)
                                {
                                    // The echo of our own post moves the watched thread to its
                                    // thread_ts, or to its event_ts when it is top-level. A reply
                                    // whose text equals the sent message is therefore never taken
                                    // as the answer.
                                    event_ts = response.thread_ts ?? response.event_ts;
                                }
                                // To check parent thread id for recently posted message and exit the wait flag for activity
                                else if (response.thread_ts == event_ts)
                                {
                                    // The result fields are written before the signal because the
                                    // waiting thread reads them as soon as it is released.
                                    IsMessageReceived = true;
                                    MessageFromSlack = response.text;
                                    responseFromSlack = response;
                                    messageEvent.Set();
                                }

                                // Names are resolved only for accepted message types here. Because
                                // this is the same object as responseFromSlack, the output carries
                                // the name.
                                if (response != null && !string.IsNullOrEmpty(response.user))
                                {
                                    if (currentBot != null &&
                                            currentBot.ConnectedDMs.FirstOrDefault(x => x.ID == response.user) != null)
                                    {
                                        response.user_name = currentBot.ConnectedDMs.FirstOrDefault(x => x.ID == response.user).Name;
                                    }                                    
                                }
                            }
                        }
                    }
                }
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
