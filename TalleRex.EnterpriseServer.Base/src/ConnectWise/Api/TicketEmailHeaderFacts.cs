using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    /// <summary>
    /// Facts read from one e-mail's transport headers on a ticket, with notes on what was found.
    /// </summary>
    public class TicketEmailHeaderFacts
    {
        public int DocumentId { get; set; }
        public string FileName { get; set; }
        public string Format { get; set; }
        public int NestingLevel { get; set; }
        public string HeaderFrom { get; set; }
        public string MailFrom { get; set; }
        public List<string> To { get; set; }
        public string Subject { get; set; }
        public string MessageId { get; set; }
        public string Date { get; set; }
        public List<string> AuthenticationResults { get; set; }
        public string ReceivedSpf { get; set; }
        public List<TicketEmailDkimSignature> DkimSignatures { get; set; }
        public List<string> ReceivedIps { get; set; }
        public string SenderIp { get; set; }
        public List<string> Urls { get; set; }
        public List<string> AttachmentNames { get; set; }
        public bool HasTransportHeaders { get; set; }
        public List<string> Notes { get; set; } = new List<string>();
    }

    /// <summary>
    /// The signing domain (lower-cased) and selector of one DKIM-Signature header.
    /// </summary>
    public class TicketEmailDkimSignature
    {
        public string Domain { get; set; }
        public string Selector { get; set; }
    }
}
