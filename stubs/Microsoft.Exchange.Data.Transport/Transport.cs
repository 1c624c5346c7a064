// Stands in for the message types of Exchange's transport agent API (Microsoft.Exchange.Data.Transport):
// addresses, the mail item with its envelope recipients and message, and the server's accepted domains.
using System;
using System.Collections.Generic;
using Microsoft.Exchange.Data.Transport.Email;

namespace Microsoft.Exchange.Data.Transport
{
    /// <summary>An SMTP address, "local@domain".</summary>
    public struct RoutingAddress
    {
        private readonly string _address;

        public RoutingAddress(string address)
        {
            _address = address;
        }

        public string LocalPart
        {
            get
            {
                var at = _address == null ? -1 : _address.LastIndexOf('@');
                return at < 0 ? _address : _address.Substring(0, at);
            }
        }

        public string DomainPart
        {
            get
            {
                var at = _address == null ? -1 : _address.LastIndexOf('@');
                return at < 0 ? null : _address.Substring(at + 1);
            }
        }

        public override string ToString()
        {
            return _address ?? string.Empty;
        }
    }

    public class EnvelopeRecipient
    {
        public EnvelopeRecipient(RoutingAddress address)
        {
            Address = address;
        }

        public RoutingAddress Address { get; private set; }
    }

    /// <summary>A message in the transport pipeline: envelope sender, envelope recipients and content.</summary>
    public class MailItem
    {
        public MailItem(RoutingAddress fromAddress, IEnumerable<EnvelopeRecipient> recipients, EmailMessage message)
        {
            FromAddress = fromAddress;
            Recipients = new List<EnvelopeRecipient>(recipients);
            Message = message;
        }

        public RoutingAddress FromAddress { get; private set; }

        public IList<EnvelopeRecipient> Recipients { get; private set; }

        public EmailMessage Message { get; private set; }

        public override string ToString()
        {
            return Message == null ? base.ToString() : Message.MessageId;
        }
    }

    /// <summary>A domain the organization accepts mail for; ToString gives the domain name.</summary>
    public class AcceptedDomain
    {
        private readonly string _domain;

        public AcceptedDomain(string domain)
        {
            _domain = domain;
        }

        public override string ToString()
        {
            return _domain;
        }
    }

    /// <summary>The transport server an agent factory is asked to create agents for.</summary>
    public class SmtpServer
    {
        public SmtpServer(IEnumerable<AcceptedDomain> acceptedDomains)
        {
            AcceptedDomains = new List<AcceptedDomain>(acceptedDomains);
        }

        public IList<AcceptedDomain> AcceptedDomains { get; private set; }
    }
}

namespace Microsoft.Exchange.Data.Transport.Email
{
    using Microsoft.Exchange.Data.Mime;

    public class EmailMessage
    {
        public EmailMessage(string messageId, string subject, MimeDocument mimeDocument)
        {
            MessageId = messageId;
            Subject = subject;
            MimeDocument = mimeDocument;
        }

        public string MessageId { get; private set; }

        public string Subject { get; private set; }

        public MimeDocument MimeDocument { get; private set; }
    }
}

namespace Microsoft.Exchange.Data.Mime
{
    public class Header
    {
        public Header(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public string Value { get; private set; }
    }

    public class HeaderList : List<Header>
    {
        /// <summary>The first header of that name (names compare without case), or null.</summary>
        public Header FindFirst(string name)
        {
            return Find(h => string.Equals(h.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }

    public class MimePart
    {
        public MimePart(HeaderList headers)
        {
            Headers = headers;
        }

        public HeaderList Headers { get; private set; }
    }

    public class MimeDocument
    {
        public MimeDocument(MimePart rootPart)
        {
            RootPart = rootPart;
        }

        public MimePart RootPart { get; private set; }
    }
}
