/*
 * Holds a mailbox's mail tips as one string.
 */
namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    public class ExchangeOnlineMailboxMailTips
    {
        public string MailTips { get; set; }
    }
}
