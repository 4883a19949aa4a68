using System;
using System.Collections.Generic;
using OpenPop.Pop3;
using OpenPop.Mime;

namespace Tasks.Automation.Email
{
    /// <summary>
    /// POP3 helpers built on OpenPop: find one matching reply, or download messages whose UIDs were
    /// not seen before.
    /// </summary>
    public class RetrievePopEmail
    {
        /// <summary>
        /// Returns the first plain-text part, or an empty string when there is none, as in an
        /// HTML-only message.
        /// </summary>
        public static string GetMessageBodyText(Message message)
        {
            MessagePart body = message.FindFirstPlainTextVersion();
            if (body != null)
            {
                return body.GetBodyAsText();
            }

            return string.Empty;
        }

        public static Message FetchSpecificMessage(string hostname, int port, bool useSsl, string username, string password, 
            string messageHeaderToLookFor, string emailReplyStartsWith, string messageEmailToToLookFor, string messageEmailFromToLookFor,
            out int messageId, out string emailFrom, out List<string> emailTo, out List<string> emailCC, out string subject)
        {
            // POP3 numbers messages from 1, so 0 means no match.
            messageId = 0;
            using (Pop3Client client = new Pop3Client())
            {
                // Connect to the server
                client.Connect(hostname, port, useSsl);

                // Authenticate ourselves towards the server
                client.Authenticate(username, password);

                // Get the number of messages in the inbox
                int messageCount = client.GetMessageCount();

                // Every out value is assigned before the loop so the no-match path still returns
                // defined values.
                Message message = null;
                emailFrom = string.Empty;
                emailTo = new List<string>();
                emailCC = new List<string>();
                subject = string.Empty;

                // Messages are numbered in the interval: [1, messageCount]
                // Message with greatest (most recent email) first.
                for (int i = messageCount; i > 0; i--)
                {
                    // Only headers are fetched while searching; the full message is downloaded
                    // just for the match.
                    var headers = client.GetMessageHeaders(i);

                    // The reply prefix and the From and To filters ignore case, but the subject
                    // text filter is case-sensitive. So a prefix "re:" matches "RE: Order 42". An
                    // empty filter matches any message.
                    if (headers.Subject != null && headers.Subject.ToLower().StartsWith(emailReplyStartsWith.ToLower()) && headers.Subject.Contains(messageHeaderToLookFor)
                        && headers.From.Address.ToLower().Contains(messageEmailFromToLookFor.ToLower()) && string.Join(",", headers.To.ConvertAll(x => x.Address)).ToLower().Contains(messageEmailToToLookFor.ToLower()))
                    {
                        emailFrom = headers.From.Address;
                        emailTo = headers.To.ConvertAll(x => x.Address);
                        emailCC = headers.Cc.ConvertAll(x => x.Address);
                        subject = headers.Subject;
                        messageId = i;
                        message = client.GetMessage(i);
                        // The newest matching message wins, since the loop runs from the highest
                        // message number down.
                        break;
                    }
                }

                return message;
            }
        }

        /// <summary>
        /// Adds each new UID to the caller's seenUids list, so that list grows across calls.
        /// Messages come back in server order.
        /// </summary>
        public static List<Message> FetchUnseenMessages(string hostname, int port, bool useSsl, string username, string password, 
            List<string> seenUids)
        {
            // The client disconnects from the server when being disposed
            using (Pop3Client client = new Pop3Client())
            {
                // Connect to the server
                client.Connect(hostname, port, useSsl);

                // Authenticate ourselves towards the server
                client.Authenticate(username, password);

                // Fetch all the current uids seen
                List<string> uids = client.GetMessageUids();

                // Create a list we can return with all new messages
                List<Message> newMessages = new List<Message>();

                // All the new messages not seen by the POP3 client
                for (int i = 0; i < uids.Count; i++)
                {
                    string currentUidOnServer = uids[i];
                    if (!seenUids.Contains(currentUidOnServer))
                    {
                        // We have not seen this message before.
                        // Download it and add this new uid to seen uids

                        // the uids list is in messageNumber order - meaning that the first
                        // uid in the list has messageNumber of 1, and the second has 
                        // messageNumber 2. Therefore we can fetch the message using
                        // i + 1 since messageNumber should be in range [1, messageCount]
                        Message unseenMessage = client.GetMessage(i + 1);

                        // Add the message to the new messages
                        newMessages.Add(unseenMessage);

                        // Add the uid to the seen uids, as it has now been seen
                        seenUids.Add(currentUidOnServer);
                    }
                }

                return newMessages;
            }
        }
    }
}
