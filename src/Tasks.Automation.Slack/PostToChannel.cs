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
    /// Posts a message to a connected channel, found by name, and can then block until a reply
    /// arrives in that message's thread. The fields hold per-run state shared with the
    /// MessageReceived handler, so one instance must not run twice at the same time.
    /// </summary>
    public class PostToChannel : VIPNativeActivity
    {
        private bool IsMessageReceived;
        private Bot currentBot;
        private MessageResponse responseFromSlack;
        private string MessageFromSlack = string.Empty;
        private string Identifier = string.Empty;
        private string botId = string.Empty;
        private bool DiscardBotMessage;
        private bool DiscardSelfPostedMessage;
        private string sentMessage = string.Empty;
        /// <summary>
        /// Set by the handler to release the blocked ExecuteActivity; it resets itself once one
        /// waiter is released.
        /// </summary>
        private AutoResetEvent messageEvent = new AutoResetEvent(false);
        /// <summary>
        /// Thread key that a reply must carry as its thread_ts to count as the answer.
        /// </summary>
        private string event_ts = string.Empty;

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<Bot> SlackBot { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> ChannelName { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> Message { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<bool> WaitForResponse { get; set; }

        [Category("Input Properties")]
        public InArgument<bool> DiscardBotMessages { get; set; }

        [Category("Input Properties")]
        public InArgument<bool> DiscardSelfPostedMessages { get; set; }

        [Category("Input Properties")]
        public InArgument<string> ParentThreadTS { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        [Description("Time in secs to wait for new message. Default is -1 for infinite wait")]
        public InArgument<int> SecsToWaitForMessage { get; set; }

        [Category("Input Properties")]
        [Description("Waits for no. of milliseconds specified to maintain slack request threshold")]
        public InArgument<int> WaitTimeInMilliSecondBeforeExit { get; set; }

        [Category("Output Properties")]
        public OutArgument<string> OutMessageFromSlack { get; set; }

        [Category("Output Properties")]
        public OutArgument<bool> OutIsMessageReceivedFromSlack { get; set; }

        [Category("Output Properties")]
        public OutArgument<MessageResponse> OutMessageWithDetails { get; set; }

        [Category("Output Properties")]
        public OutArgument<MessageResponse> OutPostedMessage { get; set; }

        public PostToChannel()
        {
            WaitTimeInMilliSecondBeforeExit = 200;
            this.BackgroundColorName = BackgroundColors.LightGray;
        }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            // each run starts with nothing received
            IsMessageReceived = false;
            MessageFromSlack = string.Empty;
            responseFromSlack = null;
            var currentBot = this.SlackBot.Get(context);
            this.currentBot = currentBot;
            this.botId = currentBot.UserID;
            this.DiscardBotMessage = DiscardBotMessages.Get(context);
            this.DiscardSelfPostedMessage = DiscardSelfPostedMessages.Get(context);

            sentMessage = this.Message.Get(context);
            if (this.WaitForResponse.Get(context))
            {
                // Subscribe before Say so that the echo of the posted message, and any quick
                // reply, are not missed.
                currentBot.MessageReceived += Bot_MessageReceived;
            }
            // The channel name is matched ignoring case under the current culture; FirstOrDefault
            // gives null when no connected channel matches. Result blocks until the post
            // completes.
            var sent = currentBot.Say(new BotMessage { ChatHub = currentBot.ConnectedChannels.Where(dm => dm.Name.Equals(this.ChannelName.Get(context), StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault(), Text = sentMessage, ThreadTS = ParentThreadTS.Get(context) }).Result;
            // Deserializing an empty or "null" body yields null; the empty fallback keeps the
            // field writes below from throwing.
            var response = JsonConvert.DeserializeObject<MessageResponse>(sent) ?? new MessageResponse();

            if (response != null && !string.IsNullOrEmpty(response.user))
            {
                if (this.currentBot.ConnectedDMs.FirstOrDefault(x => x.ID == response.user) != null)
                {
                    response.user_name = currentBot.ConnectedDMs.FirstOrDefault(x => x.ID == response.user).Name;
                }
            }
            // Overwrite text and thread_ts with what was sent, so OutPostedMessage reflects the
            // request rather than Slack's reply.
            response.text = sentMessage;
            response.thread_ts = this.ParentThreadTS.Get(context);
            // With no parent thread, replies must name the posted message's ts as their thread;
            // with ParentThreadTS "123.45", replies in that thread match.
            event_ts = string.IsNullOrEmpty(response.thread_ts) ? response.ts : response.thread_ts;
            this.OutPostedMessage.Set(context, response);

            if (WaitForResponse.Get(context))
            {
                // Both -1 and 0 mean wait without limit. Any other value is seconds, so 30 waits
                // 30000 ms.
                if (this.SecsToWaitForMessage.Get(context) == -1 | this.SecsToWaitForMessage.Get(context) == 0)
                {
                    messageEvent.WaitOne(-1);
                    // The bot is supplied from outside the activity, so the handler would
                    // otherwise keep running for later messages.
                    currentBot.MessageReceived -= Bot_MessageReceived;
                }
                else
                {
                    messageEvent.WaitOne((this.SecsToWaitForMessage.Get(context)) * 1000);
                    currentBot.MessageReceived -= Bot_MessageReceived;
                }
            }

            if (IsMessageReceived)
            {
                // When nothing was received, OutMessageWithDetails is left unset.
                this.OutMessageWithDetails.Set(context, this.responseFromSlack);
            }
            this.OutIsMessageReceivedFromSlack.Set(context, IsMessageReceived);
            this.OutMessageFromSlack.Set(context, MessageFromSlack);
            if (this.WaitTimeInMilliSecondBeforeExit.Get(context) > 0)
            {
                Thread.Sleep(this.WaitTimeInMilliSecondBeforeExit.Get(context));
            }
        }

        /// <summary>
        /// Runs on whichever thread raises MessageReceived. The fields it writes are read by
        /// ExecuteActivity after WaitOne returns.
        /// </summary>
        private void Bot_MessageReceived(string messageText)
        {
            var response = JsonConvert.DeserializeObject<MessageResponse>(messageText);

            if (string.IsNullOrEmpty(response.bot_id) || (!this.DiscardBotMessage))
            {
                // The sender is taken from user, or from user_id when user is null. With this
                // discard on, the bot's own echo is dropped too, so event_ts keeps the value set
                // from the post response.
                if (!this.DiscardSelfPostedMessage || (response.user ?? response.user_id) != this.botId)
                {
                    if (response != null && (response.type == "message" || response.type == "file_shared"))
                    {
                        // Plain messages need text; file_shared events pass with or without it.
                        if ((response.type == "message" && !string.IsNullOrEmpty(response.text)) || response.type == "file_shared")
                        {
                            if (response.text == sentMessage)
                            {
                                // The echo of the sent text moves event_ts to its thread, or to
                                // its own event_ts, so that replies under it match.
                                event_ts = response.thread_ts ?? response.event_ts;
                            }
                            else if (response.text != sentMessage && response.thread_ts == event_ts)
                            {
                                // The fields are set before the event is signalled so the waiter
                                // sees them.
                                MessageFromSlack = response.text;
                                responseFromSlack = response;
                                IsMessageReceived = true;
                                messageEvent.Set();
                            }
                            if (response != null && !string.IsNullOrEmpty(response.user) && currentBot != null)
                            {
                                if (currentBot.ConnectedDMs.FirstOrDefault(x => x.ID == response.user) != null)
                                {
                                    response.user_name = currentBot.ConnectedDMs.FirstOrDefault(x => x.ID == response.user).Name;
                                }
                            }
                        }
                    }
                }
            }
        }

        public override void PostExecute(NativeActivityContext context)
        {

        }

        public override void PreExecute(NativeActivityContext context)
        {

        }
    }
}
