/*
 * Records one send-on-behalf grant as a user string plus its mailbox identity.
 */
namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    public class ExchangeOnlineMailboxSendOnBehalfItem
    {
        public string User { get; set; }
        public string MailboxIdentity { get; set; }
    }
}
