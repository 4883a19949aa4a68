// Stands in for OpenPop.Pop3.Pop3Client of OpenPop.NET: a facade over MailKit's Pop3Client.
// OpenPop numbers messages from 1; MailKit indexes them from 0.
using System;
using System.Collections.Generic;
using System.Linq;
using MailKit.Security;
using OpenPop.Mime;
using OpenPop.Mime.Header;

namespace OpenPop.Pop3
{
    public class Pop3Client : IDisposable
    {
        private readonly MailKit.Net.Pop3.Pop3Client client = new MailKit.Net.Pop3.Pop3Client();

        public void Connect(string hostname, int port, bool useSsl)
        {
            // OpenPop speaks plain POP3 or implicit TLS, never STARTTLS
            client.Connect(hostname, port, useSsl ? SecureSocketOptions.SslOnConnect : SecureSocketOptions.None);
        }

        public void Authenticate(string username, string password)
        {
            client.Authenticate(username, password);
        }

        public int GetMessageCount()
        {
            return client.Count;
        }

        public MessageHeader GetMessageHeaders(int messageNumber)
        {
            return new MessageHeader(client.GetMessageHeaders(messageNumber - 1));
        }

        public Message GetMessage(int messageNumber)
        {
            return new Message(client.GetMessage(messageNumber - 1));
        }

        public List<string> GetMessageUids()
        {
            return client.GetMessageUids().ToList();
        }

        public void Dispose()
        {
            if (client.IsConnected)
            {
                client.Disconnect(true);
            }
            client.Dispose();
        }
    }
}
