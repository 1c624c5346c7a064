using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.Providers.Base.HostedSolution;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class ExchangeOnlinePoliciesTests
    {
        [Fact]
        public void MailboxTypeConversion_MapsLegacyMailboxToRegular_AndRefusesUnlistedTypes()
        {
            Assert.Equal(("Regular", ExchangeAccountType.OnlineMailbox), ExchangeOnlineController.ResolveConversion((int)ExchangeAccountType.Mailbox));
            Assert.Equal(("Shared", ExchangeAccountType.SharedMailbox), ExchangeOnlineController.ResolveConversion((int)ExchangeAccountType.SharedMailbox));
            Assert.Null(ExchangeOnlineController.ResolveConversion((int)ExchangeAccountType.DistributionList));
        }

        [Fact]
        public void AntiSpamPolicy_SplitsRecipientText_AndDetectsARecipientChange()
        {
            var settings = new Microsoft365SecurityAntiSpamPolicy { RedirectToRecipients = " a@x.com; ,b@x.com ", TestModeBccToRecipients = "  " };

            var policy = Microsoft365SecuritySpamFilteringHelper.BuildHostedContentFilterPolicy(settings);

            Assert.Equal(new[] { "a@x.com", "b@x.com" }, policy.RedirectToRecipients);
            Assert.Null(policy.TestModeBccToRecipients);
            Assert.True(Microsoft365SecuritySpamFilteringHelper.ValidateHostedContentFilterPolicy(policy, settings));
            policy.RedirectToRecipients = new[] { "a@x.com" };
            Assert.False(Microsoft365SecuritySpamFilteringHelper.ValidateHostedContentFilterPolicy(policy, settings));
        }
    }
}
