using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MargieBot;
using Newtonsoft.Json;
using Tasks.Automation.Slack;
using Tasks.Automation.SOAPClient;
using Tasks.Automation.Tests.SOAPClient;
using Xunit;

namespace Tasks.Automation.Tests.Slack
{
    public class SlackTests
    {
        private readonly SlackWorkspace workspace = new SlackWorkspace();
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own workspace,
        /// channel, users and bot token.
        /// </summary>
        private readonly string token = "xoxb-" + Guid.NewGuid().ToString("N");
        private readonly string general;
        private readonly string bot;
        private readonly string alice;

        public SlackTests()
        {
            general = workspace.AddChannel("general");
            bot = workspace.AddBot("opsbot", token);
            alice = workspace.AddUser("alice");
        }

        /// <summary>
        /// Alice answers in the thread of the bot's post that says <paramref name="question"/> (its parent's thread, if it has one).
        /// </summary>
        private void ReplyInThread(string question, params Tuple<string, string>[] replies)
        {
            // Handlers pile up on the workspace, one per call, and each reacts only to its own
            // question. So several questions can be primed in one test.
            workspace.MessagePosted += json =>
            {
                var message = JsonConvert.DeserializeObject<MessageResponse>(json);
                // The match is on the bot as author and the exact text. Alice's replies and other
                // bot posts never set it off, so the replies cannot trigger themselves.
                if (message.user == bot && message.text == question)
                {
                    // The replies go out on another task so the post that raised the event can
                    // return. The activity then starts waiting before any answer arrives.
                    Task.Run(() =>
                    {
                        foreach (var reply in replies)
                        {
                            // Each reply comes 300 ms after the one before it. With two replies,
                            // the second lands about 600 ms after the question.
                            Thread.Sleep(300);
                            workspace.Post(reply.Item1, message.channel, reply.Item2, message.thread_ts ?? message.ts);
                        }
                    });
                }
            };
        }

        /// <summary>
        /// The names and values alternate, so an odd count throws. A later pair with the same name
        /// replaces an earlier one, including the two defaults.
        /// </summary>
        private static Dictionary<string, object> Inputs(Bot slackBot, params object[] pairs)
        {
            var inputs = new Dictionary<string, object> { { "SlackBot", slackBot }, { "WaitTimeInMilliSecondBeforeExit", 0 } };
            for (var i = 0; i < pairs.Length; i += 2)
            {
                inputs[(string)pairs[i]] = pairs[i + 1];
            }
            return inputs;
        }

        [Fact]
        public void BotSessionPostsWaitsForRepliesAndDisconnects()
        {
            ReplyInThread("Deploy to production?", Tuple.Create(alice, "yes, go"));
            var slackBot = (Bot)WorkflowRunner.Run(new BotConnect(), new Dictionary<string, object> { { "Token", token } })["OutSlackBot"];

            var post = new PostToChannel();
            // "#General" differs in case from the channel "general", yet the reply is expected, so
            // the name lookup ignores case.
            var asked = WorkflowRunner.Run(post, Inputs(slackBot, "ChannelName", "#General", "Message", "Deploy to production?",
                "WaitForResponse", true, "SecsToWaitForMessage", -1));
            Assert.True((bool)asked["OutIsMessageReceivedFromSlack"]);
            Assert.Equal("yes, go", asked["OutMessageFromSlack"]);
            Assert.Equal(general, ((MessageResponse)asked["OutPostedMessage"]).channel);
            // a follow-up question in that thread hears the answer given in the thread
            ReplyInThread("Which region?", Tuple.Create(alice, "eu-west"));
            // The follow-up goes into the first question's thread. ReplyInThread then answers in
            // that parent thread, not under the follow-up.
            var region = WorkflowRunner.Run(post, Inputs(slackBot, "ChannelName", "#general", "Message", "Which region?",
                "ParentThreadTS", ((MessageResponse)asked["OutPostedMessage"]).ts, "WaitForResponse", true, "SecsToWaitForMessage", 5));
            Assert.Equal("eu-west", region["OutMessageFromSlack"]);
            // the same activity again (a flowchart looping back to it), and nobody answers
            var unanswered = WorkflowRunner.Run(post, Inputs(slackBot, "ChannelName", "#general", "Message", "Anyone?", "WaitForResponse", true, "SecsToWaitForMessage", 1));
            Assert.Equal(new object[] { false, "" }, new[] { unanswered["OutIsMessageReceivedFromSlack"], unanswered["OutMessageFromSlack"] });

            var told = WorkflowRunner.Run(new PostToUser(), Inputs(slackBot, "UserName", "@alice", "Message", "Deployed.", "WaitForResponse", false));
            // A post to "@alice" lands in a direct-message channel. Its id is taken from the
            // output and looked up among the stored messages.
            var dm = ((MessageResponse)told["OutPostedMessage"]).channel;
            Assert.Contains(workspace.Messages.Select(JsonConvert.DeserializeObject<MessageResponse>), m => m.channel == dm && m.text == "Deployed.");

            MessageResponse heard;
            var ops = workspace.AddChannel("ops");
            // The timer posts every 100 ms, to "ops" first and then to "general". The wait on
            // "#GENERAL" must skip the wrong channel. Disposing the timer stops the posts once the
            // wait returns.
            using (new Timer(_ => { workspace.Post(alice, ops, "wrong room"); workspace.Post(alice, general, "thanks!"); }, null, 100, 100))
            {
                heard = (MessageResponse)WorkflowRunner.Run(new WaitForMessage(), Inputs(slackBot, "ChannelName", "#GENERAL", "DiscardBotMessages", true))["OutMessageWithDetails"];
            }
            Assert.Equal(new[] { general, "thanks!" }, new[] { heard.channel, heard.text });
            // The reported user name carries a leading "@".
            Assert.Equal("@alice", heard.user_name);

            WorkflowRunner.Run(new BotDisconnect(), Inputs(slackBot));
            // After the disconnect, the same bot object can no longer post.
            Assert.ThrowsAny<Exception>(() => WorkflowRunner.Run(new PostToChannel(), Inputs(slackBot, "ChannelName", "#general", "Message", "still here?")));
        }

        [Fact]
        public void OneShotPostsReachTheChannelAndWaitForTheUsersReply()
        {
            var posted = (MessageResponse)WorkflowRunner.Run(new PostMessageToSlack(), new Dictionary<string, object>
            {
                { "Token", token }, { "ChannelName", "#general" }, { "Message", "Build 42 is green" }, { "WaitForResponse", false }
            })["OutPostedMessage"];
            // Single(): this post is the only message stored so far, and the one-shot activity
            // stores nothing else.
            var stored = JsonConvert.DeserializeObject<MessageResponse>(workspace.Messages.Single());
            Assert.Equal(new[] { general, "Build 42 is green", bot }, new[] { stored.channel, stored.text, stored.user });
            Assert.Equal(stored.ts, posted.ts);
            ReplyInThread("Deploy build 42?", Tuple.Create(alice, "ship it"));
            var threaded = WorkflowRunner.Run(new PostMessageToSlack(), new Dictionary<string, object>
            {
                { "Token", token }, { "ChannelName", "#general" }, { "Message", "Deploy build 42?" }, { "ParentThreadTS", posted.ts },
                { "WaitForResponse", true }, { "SecsToWaitForMessage", 5 }
            });
            Assert.Equal("ship it", threaded["OutMessageFromSlack"]);

            ReplyInThread("Approve build 42?", Tuple.Create(alice, "approved"));
            var post = new PostMessageToUser();
            // "@ALICE" still finds alice. A wait of 0 does not end at once: the reply comes about
            // 300 ms later and is still returned.
            var asked = WorkflowRunner.Run(post, new Dictionary<string, object>
            {
                { "Token", token }, { "Username", "@ALICE" }, { "Message", "Approve build 42?" }, { "WaitForResponse", true }, { "SecsToWaitForMessage", 0 }
            });
            Assert.Equal("approved", asked["OutMessageFromSlack"]);
            Assert.Equal("@alice", ((MessageResponse)asked["OutMessageWithDetails"]).user_name);
            var unanswered = WorkflowRunner.Run(post, new Dictionary<string, object>
            {
                { "Token", token }, { "Username", "@alice" }, { "Message", "Anyone?" }, { "WaitForResponse", true }, { "SecsToWaitForMessage", 1 }
            });
            Assert.Equal(new object[] { false, "" }, new[] { unanswered["OutIsMessageReceivedFromSlack"], unanswered["OutMessageFromSlack"] });
        }

        [Fact]
        public void WaitForMessageRunAgainReportsEachNewMessageOnceInOrder()
        {
            var slackBot = (Bot)WorkflowRunner.Run(new BotConnect(), new Dictionary<string, object> { { "Token", token } })["OutSlackBot"];
            var wait = new WaitForMessage();
            // Every call runs the same WaitForMessage instance, so what it remembers between runs
            // is under test.
            Func<int, IDictionary<string, object>> run = secs => WorkflowRunner.Run(wait, Inputs(slackBot, "ChannelName", "#general", "SecsToWaitForMessage", secs));
            // The messages are posted 200 ms later on another task, so the run is already waiting
            // when they arrive.
            Action<string[]> later = texts => Task.Run(() => { Thread.Sleep(200); foreach (var text in texts) workspace.Post(alice, general, text); });

            // two messages at once: each is reported once, the oldest first
            later(new[] { "one", "two" });
            // Array elements are evaluated left to right, so the first run must give "one" and the
            // second "two".
            Assert.Equal(new object[] { "one", "two" }, new[] { run(5)["OutMessageFromSlack"], run(5)["OutMessageFromSlack"] });
            // run again and nothing new comes
            var idle = run(1);
            Assert.Equal(new object[] { false, "" }, new[] { idle["OutIsMessageReceivedFromSlack"], idle["OutMessageFromSlack"] });
            // with another, slow handler on the bot, each message still reaches the activity once
            slackBot.MessageReceived += _ => Thread.Sleep(300);
            later(new[] { "three" });
            Assert.Equal("three", run(5)["OutMessageFromSlack"]);
            // a message that came between runs is the next one, and the run after it waits for a new one
            workspace.Post(alice, general, "four");
            // The pause lets "four" reach the bot before the run starts. The run must still report
            // it rather than wait for a newer one.
            Thread.Sleep(500);
            Assert.Equal("four", run(5)["OutMessageFromSlack"]);
            later(new[] { "five" });
            Assert.Equal("five", run(5)["OutMessageFromSlack"]);
            // Bots are disconnected here because the test created one through BotConnect.
            Bot.DisconnectAllBots();
        }

        [Fact]
        public void DiscardSelfPostedMessagesSkipsTheBotsOwnThreadReplies()
        {
            // The bot answers itself first and alice 300 ms later. With DiscardSelfPostedMessages
            // set, only "me" may be returned.
            ReplyInThread("Who is on call?", Tuple.Create(bot, "(checking the rota)"), Tuple.Create(alice, "me"));
            var slackBot = (Bot)WorkflowRunner.Run(new BotConnect(), new Dictionary<string, object> { { "Token", token } })["OutSlackBot"];
            var asked = WorkflowRunner.Run(new PostToChannel(), Inputs(slackBot, "ChannelName", "#general", "Message", "Who is on call?",
                "WaitForResponse", true, "DiscardSelfPostedMessages", true, "SecsToWaitForMessage", 20));
            // Disconnecting before the assert means a failing assert does not leave the bot
            // connected.
            Bot.DisconnectAllBots();
            Assert.Equal("me", asked["OutMessageFromSlack"]);
        }

        [Fact]
        public void DownloadFileSavesTheFileSlackHolds()
        {
            // A fresh temp folder is used and deleted recursively in the finally block, even when
            // an assert fails.
            var files = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));
            try
            {
                // The loopback server holds each file in a folder named after its file id. The
                // download keeps the file's own name, "report.csv".
                files.CreateSubdirectory("F0A1");
                File.WriteAllText(Path.Combine(files.FullName, "F0A1", "report.csv"), "id,total\n1,9\n");
                var target = files.CreateSubdirectory("downloads").FullName;
                using (var slack = new LoopbackHttp("--token " + token + " --files \"" + files.FullName + "\""))
                {
                    // The download activity reads the API root from this setting, so it must be
                    // pointed at the loopback server before the run.
                    LoopbackHttp.SetAppSetting("SlackApiURL", slack.Url + "/api/");
                    var file = (SlackFileObject)WorkflowRunner.Run(new SlackDownloadFile(), new Dictionary<string, object>
                    {
                        { "Token", token }, { "FileId", "F0A1" }, { "DestinationDirectory", target }
                    })["OutSlackFileObject"];
                    Assert.Equal(Path.Combine(target, "report.csv"), file.LocalFilePath);
                    Assert.Equal("id,total\n1,9\n", File.ReadAllText(file.LocalFilePath));
                }
            }
            finally
            {
                files.Delete(true);
            }
        }

        [Fact]
        public void DialogOpensAndTheSubmissionIsUnescaped()
        {
            using (var slack = new LoopbackHttp("--token " + token))
            {
                var client = WorkflowRunner.Run(new InitializeRESTClient(), new Dictionary<string, object> { { "BaseURL", slack.Url + "/api/" } })["RestClient"];
                // The dialog JSON is passed URI-escaped, as the activity's input name requires.
                Func<string, SlackOpenDialogResponse> open = dialog => (SlackOpenDialogResponse)WorkflowRunner.Run(new SlackDialogOpen(), new Dictionary<string, object>
                {
                    { "RestClient", client }, { "TriggerId", "13345224609.738474920.8088930838d88f008e0" }, { "Token", token },
                    { "UriEncodedJsonContent", Uri.EscapeDataString(dialog) }
                })["OutRestResponse"];

                Assert.True(open("{\"callback_id\":\"leave-1\",\"title\":\"Request leave\",\"elements\":[{\"type\":\"text\",\"label\":\"Reason\",\"name\":\"reason\"}]}").ok);
                // Without "title" the dialog is refused with validation_errors and a single
                // message.
                var refused = open("{\"callback_id\":\"leave-1\",\"elements\":[{\"type\":\"text\",\"label\":\"Reason\",\"name\":\"reason\"}]}");
                Assert.Equal(new object[] { false, "validation_errors", "[ERROR] missing required field: title" },
                    new object[] { refused.ok, refused.error, refused.response_metadata.messages.Single() });
            }

            var submission = "{\"type\":\"dialog_submission\",\"submission\":{\"reason\":\"family trip + rest\"},\"callback_id\":\"leave-1\","
                + "\"user\":{\"id\":\"U1\",\"name\":\"alice\"},\"action_ts\":\"1.2\"}";
            var unescaped = WorkflowRunner.Run(new SlackUnescapeDialogSubmission(), new Dictionary<string, object>
            {
                { "EscapedString", "payload=" + Uri.EscapeDataString(submission).Replace("%20", "+") }
            });
            Assert.Equal(submission, unescaped["OutUnescapedString"]);
            var response = (DialogSubmissionResponse)unescaped["OutDialogSubmissionResponse"];
            // In a dialog submission the user name has no leading "@", unlike the name
            // WaitForMessage reports.
            Assert.Equal(new[] { "family trip + rest", "alice", "U1" }, new[] { response.submission["reason"], response.user.user_name, response.user.user_id });
        }
    }
}
