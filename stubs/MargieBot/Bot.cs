// Stands in for MargieBot's Bot (the modified fork: Say returns the chat.postMessage reply, BotMessage.ThreadTS,
// static DisconnectAllBots). Instead of rtm.start and the RTM web socket, a bot signs in to the in-memory
// SlackWorkspace that holds its token; events reach MessageReceived as raw RTM JSON on the bot's own receive thread.
// Hub names: channels are "#name", direct messages "@name" (as in MargieBot); a direct-message hub's ID is the
// other user's ID (chat.postMessage accepts a user ID as channel).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MargieBot
{
    public delegate void MargieMessageReceivedEventHandler(string message);

    public delegate void MargieConnectionStatusChangedEventHandler(bool isConnected);

    public class SlackChatHub
    {
        public string ID { get; set; }
        public string Name { get; set; }
    }

    public class BotMessage
    {
        public SlackChatHub ChatHub { get; set; }
        public string Text { get; set; }
        public string ThreadTS { get; set; }
    }

    public class Bot
    {
        private static readonly List<Bot> connectedBots = new List<Bot>();
        private SlackWorkspace workspace;
        private BlockingCollection<string> events;

        public event MargieMessageReceivedEventHandler MessageReceived;
        public event MargieConnectionStatusChangedEventHandler ConnectionStatusChanged;

        public string UserID { get; private set; }

        public IReadOnlyList<SlackChatHub> ConnectedChannels
        {
            get { return workspace == null ? new List<SlackChatHub>() : workspace.Channels(); }
        }

        public IReadOnlyList<SlackChatHub> ConnectedDMs
        {
            get { return workspace == null ? new List<SlackChatHub>() : workspace.DirectMessages(UserID); }
        }

        public Task Connect(string slackKey)
        {
            Disconnect();
            var signIn = SlackWorkspace.SignIn(slackKey);
            if (signIn == null)
            {
                return Task.FromException(new InvalidOperationException("invalid_auth"));
            }
            workspace = signIn.Item1;
            UserID = signIn.Item2;
            var queue = events = new BlockingCollection<string>();
            new Thread(() => Receive(queue)) { IsBackground = true, Name = "MargieBot receive" }.Start();
            workspace.Attach(this);
            lock (connectedBots)
            {
                connectedBots.Add(this);
            }
            ConnectionStatusChanged?.Invoke(true);
            return Task.FromResult(0);
        }

        /// <summary>
        /// Closes the connection. Only a connection the workspace drops raises ConnectionStatusChanged(false).
        /// </summary>
        public void Disconnect()
        {
            if (workspace == null)
            {
                return;
            }
            workspace.Detach(this);
            workspace = null;
            events.CompleteAdding();
            lock (connectedBots)
            {
                connectedBots.Remove(this);
            }
        }

        public static void DisconnectAllBots()
        {
            Bot[] bots;
            lock (connectedBots)
            {
                bots = connectedBots.ToArray();
            }
            foreach (var bot in bots)
            {
                bot.Disconnect();
            }
        }

        public Task<string> Say(BotMessage message)
        {
            var current = workspace;
            if (current == null)
            {
                return Task.FromException<string>(new InvalidOperationException("not_authed"));
            }
            if (message.ChatHub == null)
            {
                return Task.FromException<string>(new ArgumentException("When calling the Say() method, the message parameter must have its ChatHub property set."));
            }
            return Task.FromResult(current.PostMessage(UserID, message.ChatHub.ID, message.Text, message.ThreadTS));
        }

        internal void Deliver(string rawJson)
        {
            try
            {
                events.Add(rawJson);
            }
            catch (InvalidOperationException)
            {
                // closed meanwhile
            }
        }

        private void Receive(BlockingCollection<string> queue)
        {
            foreach (var rawJson in queue.GetConsumingEnumerable())
            {
                try
                {
                    MessageReceived?.Invoke(rawJson);
                }
                catch (Exception)
                {
                    // as on the web socket's thread, a failing handler does not end the connection
                }
            }
        }
    }
}
