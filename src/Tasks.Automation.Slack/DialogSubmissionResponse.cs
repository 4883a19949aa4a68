using System.Collections.Generic;
using Newtonsoft.Json;

namespace Tasks.Automation.Slack
{
    /// <summary>
    /// Team details from dialog response
    /// https://api.slack.com/dialogs#handling_submissions
    /// </summary>
    public class Team
    {
        /// <summary>
        /// Property names match the JSON keys exactly, so no mapping attributes are needed.
        /// </summary>
        public string id { get; set; }
        public string domain { get; set; }
    }

    /// <summary>
    /// User details from dialog response
    /// </summary>
    public class User
    {
        /// <summary>
        /// JSON binding follows the attribute, not the property name: "id" fills user_id and "name"
        /// fills user_name.
        /// </summary>
        [JsonProperty("id")]
        public string user_id { get; set; }
        [JsonProperty("name")]
        public string user_name { get; set; }
    }

    /// <summary>
    /// Channel details from dialog response
    /// </summary>
    public class Channel
    {
        /// <summary>
        /// Bound by property name like Team.
        /// </summary>
        public string id { get; set; }
        public string name { get; set; }
    }

    /// <summary>
    /// Define the class to match the response from slack
    /// https://api.slack.com/dialogs#handling_submissions
    /// </summary>
    public class DialogSubmissionResponse
    {
        /// <summary>
        /// Dialog Submission Event type
        /// </summary>
        public string type { get; set; }

        /// <summary>
        /// Dialog value submitted by user
        /// </summary>
        public Dictionary<string, string> submission { get; set; }

        /// <summary>
        /// Callback ID Set in dialog
        /// </summary>
        public string callback_id { get; set; }

        /// <summary>
        /// Team Details
        /// </summary>
        public Team team { get; set; }

        /// <summary>
        /// User Details
        /// </summary>
        public User user { get; set; }

        /// <summary>
        /// Channel Details
        /// </summary>
        public Channel channel { get; set; }

        /// <summary>
        /// Action timestamp
        /// </summary>
        public string action_ts { get; set; }

        /// <summary>
        /// Verification Token
        /// </summary>
        public string token { get; set; }

        /// <summary>
        /// ok is true/false based on whether dialog in valid
        /// </summary>
        public bool ok { get; set; }

        /// <summary>
        /// A public parameterless constructor lets Json.NET create the object before filling its
        /// properties.
        /// </summary>
        public DialogSubmissionResponse()
        {
        }
    }

    /// <summary>
    /// Define the class to match the response from slack
    /// </summary>
    public class MessageResponse
    {
        /// <summary>
        /// Event type posted
        /// </summary>
        public string type { get; set; }

        /// <summary>
        /// UserName
        /// </summary>
        public string user { get; set; }

        /// <summary>
        /// Message posted
        /// </summary>
        public string text { get; set; }

        /// <summary>
        /// UserID
        /// </summary>
        public string user_id { get; set; }

        /// <summary>
        /// Username
        /// </summary>
        public string user_name { get; set; }

        /// <summary>
        /// BotID if message posted by botq
        /// </summary>
        public string bot_id { get; set; }

        /// <summary>
        /// In message events the team is a plain id string, unlike the Team object in dialog
        /// submissions.
        /// </summary>
        public string team { get; set; }

        /// <summary>
        /// Channel in which message posted
        /// </summary>
        public string channel { get; set; }

        /// <summary>
        /// EventTimestamp
        /// </summary>
        public string event_ts { get; set; }

        /// <summary>
        /// Thread TS for thread messages
        /// </summary>
        public string thread_ts { get; set; }

        /// <summary>
        /// index for thread nested messages
        /// </summary>
        public string ts { get; set; }

        /// <summary>
        /// message subtype
        /// </summary>
        public string subtype { get; set; }

        /// <summary>
        /// Shared file id
        /// </summary>
        public string file_id { get; set; }

        /// <summary>
        /// A public parameterless constructor lets Json.NET create the object before filling its
        /// properties.
        /// </summary>
        public MessageResponse()
        {
        }
    }
}
