/*
 * Records one full-access grant as a user string plus its mailbox identity.
 */
namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    public class ExchangeOnlineMailboxFullAccessItem
    {
        public string User { get; set; }
        public string MailboxIdentity { get; set; }
    }
}
