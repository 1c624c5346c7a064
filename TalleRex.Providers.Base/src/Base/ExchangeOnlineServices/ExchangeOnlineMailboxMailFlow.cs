/*
 * Adds the forwarding address, forwarding SMTP address and deliver-and-forward flag to the
 * inherited mail flow fields, each marked with PsObjectProperty.
 */
using TalleRex.Providers.Base.Common.Attributes;

namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    public class ExchangeOnlineMailboxMailFlow : ExchangeOnlineMailFlow
    {
        [PsObjectProperty()]
        public string ForwardingAddress { get; set; }
        [PsObjectProperty()]
        public string ForwardingSmtpAddress { get; set; }
        [PsObjectProperty()]
        public bool DeliverToMailboxAndForward { get; set; }
    }
}
