// Stands in for OpenPop.Mime.Message, OpenPop.Mime.MessagePart, OpenPop.Mime.Header.MessageHeader and
// OpenPop.Mime.Header.RfcMailAddress of OpenPop.NET, read from MimeKit's parse of the message.
using System.Collections.Generic;
using System.Linq;
using MimeKit;
using OpenPop.Mime.Header;

namespace OpenPop.Mime
{
    public class Message
    {
        private readonly MimeMessage message;

        internal Message(MimeMessage message)
        {
            this.message = message;
        }

        public MessagePart FindFirstPlainTextVersion()
        {
            TextPart part = message.BodyParts.OfType<TextPart>().FirstOrDefault(p => p.IsPlain);
            return part == null ? null : new MessagePart(part);
        }
    }

    public class MessagePart
    {
        private readonly TextPart part;

        internal MessagePart(TextPart part)
        {
            this.part = part;
        }

        public string GetBodyAsText()
        {
            return part.Text;
        }
    }
}

namespace OpenPop.Mime.Header
{
    public class MessageHeader
    {
        internal MessageHeader(HeaderList headers)
        {
            // OpenPop leaves From and Subject null when the header is missing; To and Cc are then empty
            string from = headers[HeaderId.From];
            From = from == null ? null : Addresses(from).FirstOrDefault();
            To = Addresses(headers[HeaderId.To]);
            Cc = Addresses(headers[HeaderId.Cc]);
            Subject = headers[HeaderId.Subject];
        }

        public RfcMailAddress From { get; private set; }

        public List<RfcMailAddress> To { get; private set; }

        public List<RfcMailAddress> Cc { get; private set; }

        public string Subject { get; private set; }

        private static List<RfcMailAddress> Addresses(string value)
        {
            InternetAddressList list;
            if (value == null || !InternetAddressList.TryParse(value, out list))
            {
                return new List<RfcMailAddress>();
            }
            return list.Mailboxes.Select(m => new RfcMailAddress { Address = m.Address }).ToList();
        }
    }

    public class RfcMailAddress
    {
        /// <summary>
        /// Only the address is filled in here; OpenPop's RfcMailAddress also carries the display
        /// name and the raw header text.
        /// </summary>
        public string Address { get; internal set; }
    }
}
