// Stands in for the Slack service behind MargieBot: one in-memory workspace with channels, users and bot users
// (each bot user signs in with its token), direct messages, and the messages posted there. A post, by a bot's Say
// or by a user through Post, is kept in Messages and reaches every connected bot that sees the conversation as an
// RTM "message" event, the bot's own echo included.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MargieBot
{
    public class SlackWorkspace
    {
        private static readonly Dictionary<string, Tuple<SlackWorkspace, string>> tokens = new Dictionary<string, Tuple<SlackWorkspace, string>>();
        private static int lastTeam;
        private readonly string teamId = "T" + System.Threading.Interlocked.Increment(ref lastTeam).ToString("D5");
        private readonly Dictionary<string, string> channels = new Dictionary<string, string>();
        private readonly Dictionary<string, string> users = new Dictionary<string, string>();
        private readonly Dictionary<string, string> botIds = new Dictionary<string, string>();
        private readonly Dictionary<string, string> directMessages = new Dictionary<string, string>();
        private readonly Dictionary<string, string[]> directMessageMembers = new Dictionary<string, string[]>();
        private readonly List<string> messages = new List<string>();
        private readonly List<Bot> bots = new List<Bot>();
        private int lastId;
        private long lastTs = DateTimeOffset.UtcNow.ToUnixTimeSeconds() * 1000000;

        /// <summary>
        /// Raised with the RTM JSON of every new message, after the connected bots were sent it.
        /// </summary>
        public event Action<string> MessagePosted;

        /// <summary>
        /// The RTM JSON of every message posted, oldest first.
        /// </summary>
        public IReadOnlyList<string> Messages
        {
            get { lock (this) { return messages.ToList(); } }
        }

        public string AddChannel(string name)
        {
            lock (this)
            {
                var id = NewId("C");
                channels[id] = name;
                return id;
            }
        }

        public string AddUser(string name)
        {
            lock (this)
            {
                var id = NewId("U");
                users[id] = name;
                return id;
            }
        }

        /// <summary>
        /// Adds a bot user whose token signs it in.
        /// </summary>
        public string AddBot(string name, string token)
        {
            var id = AddUser(name);
            lock (this)
            {
                botIds[id] = NewId("B");
            }
            lock (tokens)
            {
                tokens[token] = Tuple.Create(this, id);
            }
            return id;
        }

        /// <summary>
        /// Posts a message as the user into a channel or direct-message conversation, or to another user by user ID.
        /// Returns its ts.
        /// </summary>
        public string Post(string userId, string channelOrUserId, string text, string threadTs = null)
        {
            var message = Publish(userId, channelOrUserId, text, threadTs);
            if (message == null)
            {
                throw new ArgumentException("channel_not_found");
            }
            return (string)message["ts"];
        }

        internal static Tuple<SlackWorkspace, string> SignIn(string token)
        {
            lock (tokens)
            {
                Tuple<SlackWorkspace, string> signIn;
                return token != null && tokens.TryGetValue(token, out signIn) ? signIn : null;
            }
        }

        internal void Attach(Bot bot)
        {
            lock (this)
            {
                bots.Add(bot);
            }
        }

        internal void Detach(Bot bot)
        {
            lock (this)
            {
                bots.Remove(bot);
            }
        }

        internal IReadOnlyList<SlackChatHub> Channels()
        {
            lock (this)
            {
                return channels.Select(c => new SlackChatHub { ID = c.Key, Name = "#" + c.Value }).ToList();
            }
        }

        internal IReadOnlyList<SlackChatHub> DirectMessages(string userId)
        {
            lock (this)
            {
                return users.Where(u => u.Key != userId).Select(u => new SlackChatHub { ID = u.Key, Name = "@" + u.Value }).ToList();
            }
        }

        /// <summary>
        /// chat.postMessage: answers with the reply JSON Slack gives.
        /// </summary>
        internal string PostMessage(string userId, string channelOrUserId, string text, string threadTs)
        {
            var message = Publish(userId, channelOrUserId, text, threadTs);
            var reply = message == null
                ? new JObject { ["ok"] = false, ["error"] = "channel_not_found" }
                : new JObject { ["ok"] = true, ["channel"] = message["channel"], ["ts"] = message["ts"], ["message"] = message };
            return reply.ToString(Formatting.None);
        }

        private JObject Publish(string userId, string channelOrUserId, string text, string threadTs)
        {
            JObject message;
            string rawJson;
            lock (this)
            {
                string channel;
                IEnumerable<Bot> audience = bots;
                if (channels.ContainsKey(channelOrUserId))
                {
                    channel = channelOrUserId;
                }
                else if (users.ContainsKey(channelOrUserId))
                {
                    var pair = string.CompareOrdinal(userId, channelOrUserId) < 0 ? userId + channelOrUserId : channelOrUserId + userId;
                    if (!directMessages.TryGetValue(pair, out channel))
                    {
                        channel = directMessages[pair] = NewId("D");
                        directMessageMembers[channel] = new[] { userId, channelOrUserId };
                    }
                    audience = bots.Where(b => directMessageMembers[channel].Contains(b.UserID));
                }
                else if (directMessageMembers.ContainsKey(channelOrUserId))
                {
                    channel = channelOrUserId;
                    audience = bots.Where(b => directMessageMembers[channel].Contains(b.UserID));
                }
                else
                {
                    return null;
                }
                lastTs = Math.Max(lastTs + 1, DateTimeOffset.UtcNow.ToUnixTimeSeconds() * 1000000);
                var ts = (lastTs / 1000000) + "." + (lastTs % 1000000).ToString("D6");
                message = new JObject { ["type"] = "message", ["channel"] = channel, ["user"] = userId, ["text"] = text, ["ts"] = ts, ["event_ts"] = ts, ["team"] = teamId };
                if (!string.IsNullOrEmpty(threadTs))
                {
                    message["thread_ts"] = threadTs;
                }
                string botId;
                if (botIds.TryGetValue(userId, out botId))
                {
                    message["bot_id"] = botId;
                }
                rawJson = message.ToString(Formatting.None);
                messages.Add(rawJson);
                foreach (var bot in audience.ToList())
                {
                    bot.Deliver(rawJson);
                }
            }
            MessagePosted?.Invoke(rawJson);
            return message;
        }

        private string NewId(string prefix)
        {
            return prefix + (++lastId).ToString("D5");
        }
    }
}
