/*
 * Records one send-as grant as a trustee string plus its mailbox identity.
 */
namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    public class ExchangeOnlineMailboxSendAsItem
    {
        public string Trustee { get; set; }
        public string MailboxIdentity { get; set; }
    }
}
