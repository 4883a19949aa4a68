using MargieBot;
using Newtonsoft.Json;
using System;
using System.Activities;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Tasks.Automation.Common;

namespace Tasks.Automation.Slack
{
    /// <summary>
    /// Blocks the workflow until a matching Slack message reaches the named channel, or the timeout
    /// passes. Matching messages that arrive while no wait is running are queued and returned first
    /// on the next run.
    /// </summary>
    public class WaitForMessage : VIPNativeActivity
    {
        private Bot currentBot;
        /// <summary>
        /// Set by the handler; each WaitOne it releases resets it again.
        /// </summary>
        private AutoResetEvent messageEvent = new AutoResetEvent(false);
        private string ThreadTSToLookFor = string.Empty;
        private string MessageFromSlack = string.Empty;
        private string Identifier = string.Empty;
        private string botId = string.Empty;
        private string sentMessage = string.Empty;
        private string event_ts = string.Empty;
        private ConcurrentQueue<MessageResponse> _queueMessageResponse;
        private bool DiscardBotMessage;
        private bool IsMessageReceived;
        private MessageResponse responseFromSlack;
        private SlackChatHub channel;

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<Bot> SlackBot { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> ChannelName { get; set; }


        [Category("Input Properties")]
        public InArgument<bool> DiscardBotMessages { get; set; }

        [Category("Input Properties")]
        public InArgument<string> ParentThreadTS { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        [Description("Time in secs to wait for new message. Default is -1 for infinite wait")]
        public InArgument<int> SecsToWaitForMessage { get; set; }

        [Category("Output Properties")]
        public OutArgument<MessageResponse> OutMessageWithDetails { get; set; }

        [Category("Output Properties")]
        public OutArgument<string> OutMessageFromSlack { get; set; }

        [Category("Output Properties")]
        public OutArgument<bool> OutIsMessageReceivedFromSlack { get; set; }

        [Category("Input Properties")]
        [Description("Waits for no. of milliseconds specified to maintain slack request threshold")]
        public InArgument<int> WaitTimeInMilliSecondBeforeExit { get; set; }


        public WaitForMessage()
        {
            this.BackgroundColorName = BackgroundColors.LightGray;
            SecsToWaitForMessage = -1;
            WaitTimeInMilliSecondBeforeExit = 200;
            _queueMessageResponse = new ConcurrentQueue<MessageResponse>();
        }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            // a message queued from now on is either found below or wakes the wait
            messageEvent.Reset();
            // A queued message is returned at once, with no wait and no re-reading of inputs. The
            // channel, thread and bot filters stay those of the run that last subscribed.
            if (_queueMessageResponse.Count > 0)
            {
                IsMessageReceived = true;
                _queueMessageResponse.TryDequeue(out MessageResponse qMessage);
                responseFromSlack = qMessage;
                MessageFromSlack = qMessage.text;
                this.OutMessageWithDetails.Set(context, qMessage);
                this.OutIsMessageReceivedFromSlack.Set(context, IsMessageReceived);
                this.OutMessageFromSlack.Set(context, qMessage.text);
            }
            else
            {
                this.currentBot = SlackBot.Get(context);
                // The channel is matched by name, ignoring case. If none matches, channel is null,
                // the handler queues nothing, and the wait runs to its timeout.
                this.channel = currentBot.ConnectedChannels.Where(hub => hub.Name.Equals(this.ChannelName.Get(context), StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
                this.DiscardBotMessage = DiscardBotMessages.Get(context);
                ThreadTSToLookFor = ParentThreadTS.Get(context);
                // one handler on the bot, however often the activity runs
                this.SlackBot.Get(context).MessageReceived -= WaitForMessage_MessageReceived;
                this.SlackBot.Get(context).MessageReceived += WaitForMessage_MessageReceived;
                // Both -1 and 0 mean wait with no timeout.
                if (this.SecsToWaitForMessage.Get(context) == -1 | this.SecsToWaitForMessage.Get(context) == 0)
                {
                    messageEvent.WaitOne(-1);
                }
                else
                {
                    // Seconds become milliseconds, e.g. 30 gives 30000.
                    messageEvent.WaitOne((this.SecsToWaitForMessage.Get(context)) * 1000);
                }

                // what this wait received: the oldest message queued
                bool received = _queueMessageResponse.TryPeek(out MessageResponse oldest);
                if (received)
                {
                    this.OutMessageWithDetails.Set(context, oldest);
                }
                // On timeout the flag is false and the text is empty. OutMessageWithDetails is
                // left unset.
                this.OutIsMessageReceivedFromSlack.Set(context, received);
                this.OutMessageFromSlack.Set(context, received ? oldest.text : string.Empty);
                // dequeue after building response
                if (received)
                {
                    _queueMessageResponse.TryDequeue(out _);
                }
            }
            // The pause runs on both paths, after the outputs are set.
            if (this.WaitTimeInMilliSecondBeforeExit.Get(context) > 0)
            {
                Thread.Sleep(this.WaitTimeInMilliSecondBeforeExit.Get(context));
            }
        }

        /// <summary>
        /// Runs for every raw event the bot receives. When the sender's ID matches a known DM,
        /// user_name is filled from that DM's name.
        /// </summary>
        private void WaitForMessage_MessageReceived(string messageText)
        {
            var response = JsonConvert.DeserializeObject<MessageResponse>(messageText);
            if (response != null && !string.IsNullOrEmpty(response.user) && currentBot != null)
            {
                if (currentBot.ConnectedDMs.FirstOrDefault(x => x.ID == response.user) != null)
                {
                    response.user_name = currentBot.ConnectedDMs.FirstOrDefault(x => x.ID == response.user).Name;
                }
            }
            // Messages carrying a bot_id pass only when DiscardBotMessages is false.
            if (string.IsNullOrEmpty(response.bot_id) || (!this.DiscardBotMessage))
            {
                // With no parent thread timestamp, any thread or top-level message passes.
                // Otherwise thread_ts must match exactly.
                if (string.IsNullOrEmpty(ThreadTSToLookFor) || (!string.IsNullOrEmpty(ThreadTSToLookFor) && ThreadTSToLookFor == response.thread_ts))
                {
                    if (response != null && (response.type == "message" || response.type == "file_shared") && channel != null && response.channel == channel.ID)
                    {
                        // file_shared events pass even without text. Plain messages need non-empty
                        // text.
                        if ((response.type == "message" && !string.IsNullOrEmpty(response.text)) || response.type == "file_shared")
                        {
                            IsMessageReceived = true;
                            MessageFromSlack = response.text;
                            responseFromSlack = response;
                            // The ts check keeps a repeated event from being queued twice. The
                            // event is still signalled.
                            if(_queueMessageResponse.FirstOrDefault(x => x.ts == response.ts) == null)
                            {
                                _queueMessageResponse.Enqueue(response);
                            }
                            messageEvent.Set();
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
