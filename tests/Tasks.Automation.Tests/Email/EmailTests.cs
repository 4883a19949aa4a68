using System;
using System.Activities;
using System.Collections.Generic;
using MailKit;
using MailKit.Net.Imap;
using Tasks.Automation.Email;
using Xunit;

namespace Tasks.Automation.Tests.Email
{
    /// <summary>
    /// One dovecot server serves every test of the class. Each test makes its own mailbox, so their
    /// messages never mix.
    /// </summary>
    public class EmailTests : IClassFixture<DovecotServer>
    {
        /// <summary>
        /// Written with \n only; Mailbox turns line ends into CRLF.
        /// </summary>
        private const string Invoice1001 = "From: \"Alice Smith\" <alice@example.org>\nTo: tester@example.org\nSubject: Invoice 1001\n\nPlease pay invoice 1001.\n";
        private const string Lunch = "From: bob@example.org\nTo: tester@example.org\nSubject: Lunch\n\nPizza?\n";
        /// <summary>
        /// multipart/alternative with a text and an html part, read back as OutTextBody and
        /// OutHtmlBody.
        /// </summary>
        private const string Invoice1002 = "From: \"Alice Smith\" <alice@example.org>\nTo: tester@example.org\nSubject: Invoice 1002\n" +
            "MIME-Version: 1.0\nContent-Type: multipart/alternative; boundary=\"b\"\n\n--b\nContent-Type: text/plain\n\nInvoice 1002 is due.\n" +
            "--b\nContent-Type: text/html\n\n<p>Invoice <b>1002</b> is due.</p>\n--b--\n";
        private const string Order42 = "From: tester@example.org\nTo: carol@example.org\nSubject: Order 42\n\nPlease approve.\n";
        private const string Order43Reply = "From: erin@example.org\nTo: tester@example.org\nSubject: RE: Order 43\n\nApproved 43.\n";

        private readonly DovecotServer server;

        public EmailTests(DovecotServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// acceptAll must be true for any TLS use, because the server's certificate is self-signed.
        /// </summary>
        private ImapClient Connect(string user, int port, bool useSsl, bool acceptAll)
        {
            return (ImapClient)WorkflowRunner.Run(new ConnectIMAPClient(), new Dictionary<string, object>
            {
                { "AcceptAllSSLCertificates", acceptAll }, { "Host", "127.0.0.1" }, { "Port", port }, { "UseSSL", useSsl },
                { "Username", user }, { "Password", DovecotServer.Password }
            })["OutImapClient"];
        }

        /// <summary>
        /// One criterion per call, keyed by argument name. This activity takes "IMAPClient"; the
        /// others take "ImapClient".
        /// </summary>
        private static List<UniqueId> Search(ImapClient client, string key, object value)
        {
            return (List<UniqueId>)WorkflowRunner.Run(new ImapSearchEmail(),
                new Dictionary<string, object> { { "IMAPClient", client }, { key, value } })["OutMessageIDs"];
        }

        private static void Mark(Activity activity, ImapClient client, UniqueId id)
        {
            WorkflowRunner.Run(activity, new Dictionary<string, object> { { "ImapClient", client }, { "UniqueID", id } });
        }

        [Fact]
        public void ImapSearchesAndReadsMessages()
        {
            var client = Connect(server.Mailbox(Invoice1001, Lunch, Invoice1002), server.ImapPort, false, true);

            // All three messages start unseen, because they were written to new.
            Assert.Equal(3, Search(client, "NotSeen", true).Count);
            Assert.Single(Search(client, "FromContains", "bob@"));
            // Criteria combine: the subject and the sender must both match, which leaves out
            // Lunch.
            var invoices = (List<UniqueId>)WorkflowRunner.Run(new ImapSearchEmail(), new Dictionary<string, object>
            {
                { "IMAPClient", client }, { "FolderPath", "INBOX" }, { "SubjectContains", "Invoice" }, { "FromContains", "alice" }
            })["OutMessageIDs"];
            Assert.Equal(2, invoices.Count);

            var message = WorkflowRunner.Run(new ImapGetMessage(),
                new Dictionary<string, object> { { "ImapClient", client }, { "MessageUniqueID", invoices[1] } });
            Assert.Equal("alice@example.org", message["OutFromAddress"]);
            Assert.Equal("Alice Smith", message["OutFromName"]);
            Assert.Equal("Invoice 1002 is due.", ((string)message["OutTextBody"]).Trim());
            Assert.Equal("<p>Invoice <b>1002</b> is due.</p>", ((string)message["OutHtmlBody"]).Trim());

            WorkflowRunner.Run(new DisconnectIMAPClient(), new Dictionary<string, object> { { "ImapClient", client } });
            Assert.False(client.IsConnected);
        }

        [Fact]
        public void ImapMarksMessagesReadAndUnread()
        {
            var client = Connect(server.Mailbox(Invoice1001, Lunch, Invoice1002), server.ImapPort, false, true);
            var ids = Search(client, "NotSeen", true);

            // Marking the middle message leaves the first and third unseen.
            Mark(new ImapMarkMessageRead(), client, ids[1]);
            Assert.Equal(new[] { ids[1] }, Search(client, "Seen", true));
            Assert.Equal(new[] { ids[0], ids[2] }, Search(client, "NotSeen", true));

            Mark(new ImapMarkMessageUnread(), client, ids[1]);
            Assert.Empty(Search(client, "Seen", true));
            client.Disconnect(true);
        }

        [Fact]
        public void ImapAcceptsTheServersSelfSignedCertificateOnlyWhenAskedTo()
        {
            string user = server.Mailbox(Lunch);
            var client = Connect(user, server.ImapsPort, true, true);
            Assert.True(client.IsSecure);
            client.Disconnect(true);

            // implicit TLS, and STARTTLS on the plain port, both check the certificate
            Assert.ThrowsAny<Exception>(() => Connect(user, server.ImapsPort, true, false));
            Assert.ThrowsAny<Exception>(() => Connect(user, server.ImapPort, false, false));
        }

        [Fact]
        public void ImapSearchWithoutCriteriaFails()
        {
            var client = Connect(server.Mailbox(Lunch), server.ImapPort, false, true);
            // With no criteria at all the activity throws this exact message.
            var error = Assert.ThrowsAny<Exception>(() => WorkflowRunner.Run(new ImapSearchEmail(),
                new Dictionary<string, object> { { "IMAPClient", client } }));
            Assert.Equal("Imap search query shouldn't be empty", error.Message);
            client.Disconnect(true);
        }

        /// <summary>
        /// Looks over POP3 for a reply to "Order 42" with a subject starting "RE:". It makes two
        /// tries with no wait, and empty to and from mean no filter.
        /// </summary>
        private IDictionary<string, object> CheckReply(string user, bool errorOut, string to = "", string from = "")
        {
            return WorkflowRunner.Run(new CheckSmtpEmail(), new Dictionary<string, object>
            {
                { "Hostname", "127.0.0.1" }, { "Port", server.Pop3Port }, { "UseSsl", false }, { "Username", user },
                { "Password", DovecotServer.Password }, { "MessageHeaderToLookFor", "Order 42" }, { "MessageEmailToToLookFor", to },
                { "MessageEmailFromToLookFor", from }, { "EmailReplyStartsWith", "RE:" }, { "RetryCount", 2 },
                { "WaitTimeInSecsBetweenRetry", 0 }, { "ErrorOutIfMessageCannotBeRead", errorOut }
            });
        }

        [Fact]
        public void CheckSmtpEmailFindsTheNewestReplyOverPop3()
        {
            // Mailbox order: 1 Order42 is not a reply, 2 carol replies, 3 answers order 43, 4 has
            // no sender or subject, 5 frank replies, 6 Lunch. The newest match is number 5.
            string user = server.Mailbox(Order42,
                "From: carol@example.org\nTo: tester@example.org\nSubject: RE: Order 42\n\nApproved.\n",
                Order43Reply,
                "To: tester@example.org\n\nNo sender, no subject.\n",
                "From: frank@example.org\nTo: tester@example.org\nCc: gina@example.org, Hank <hank@example.org>\n" +
                "Subject: Re: Order 42 - final\n\nFinal approval.\n",
                Lunch);

            var outputs = CheckReply(user, true);

            Assert.True((bool)outputs["IsEmailRead"]);
            Assert.Equal("Final approval.", outputs["MessageText"]);
            Assert.Equal("frank@example.org", outputs["EmailFrom"]);
            Assert.Equal(new[] { "tester@example.org" }, (List<string>)outputs["EmailTo"]);
            Assert.Equal(new[] { "gina@example.org", "hank@example.org" }, (List<string>)outputs["EmailCC"]);
            // "Re:" is accepted for "RE:", so the prefix compare ignores case.
            Assert.Equal("Re: Order 42 - final", outputs["EmailSubject"]);
            // The POP3 message number, counted from 1.
            Assert.Equal(5, outputs["MessageId"]);

            // narrowed by sender and recipient, the older reply from carol is the one
            Assert.Equal("Approved.", CheckReply(user, true, "TESTER@", "carol@")["MessageText"]);
            // No reply is addressed to carol; with errorOut false this gives IsEmailRead false
            // instead of an exception.
            Assert.False((bool)CheckReply(user, false, "carol@")["IsEmailRead"]);
        }

        [Fact]
        public void CheckSmtpEmailWithoutReplyGivesUpAfterItsRetries()
        {
            // Neither message is a reply to Order 42: one is the original and the other answers
            // order 43.
            string user = server.Mailbox(Order42, Order43Reply);

            // Thrown once both retries have found nothing.
            var error = Assert.ThrowsAny<Exception>(() => CheckReply(user, true));
            Assert.Equal("Email response cannot be received in given time.", error.Message);

            // when told not to fail, it says so and describes no other mail
            var outputs = CheckReply(user, false);
            Assert.False((bool)outputs["IsEmailRead"]);
            Assert.Equal("", outputs["EmailFrom"]);
            Assert.Equal("", outputs["EmailSubject"]);
            Assert.Empty((List<string>)outputs["EmailTo"]);
        }
    }
}
