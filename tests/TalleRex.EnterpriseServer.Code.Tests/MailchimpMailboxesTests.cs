using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Mailchimp;
using TalleRex.Providers.Base.HostedSolution;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class MailchimpMailboxesTests
    {
        // The Mailchimp sync's mailbox filter: non-person mailboxes never, an online shared mailbox only for an online
        // account of a read-only organization, person mailboxes always.
        [Fact]
        public void MailchimpMailboxesOnly_OnlineSharedMailboxOnlyForReadOnlyOrganizations()
        {
            Assert.False(MailchimpController.IncludeInMailboxesOnly(ExchangeAccountType.Room, true, true));
            Assert.False(MailchimpController.IncludeInMailboxesOnly(ExchangeAccountType.OnlineSharedMailbox, true, false));
            Assert.False(MailchimpController.IncludeInMailboxesOnly(ExchangeAccountType.OnlineSharedMailbox, false, true));
            Assert.True(MailchimpController.IncludeInMailboxesOnly(ExchangeAccountType.OnlineSharedMailbox, true, true));
            Assert.True(MailchimpController.IncludeInMailboxesOnly(ExchangeAccountType.User, false, false));
        }
    }
}
