using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Log;
using TalleRex.EnterpriseServer.Code.Mailchimp;
using TalleRex.Providers.Base.HostedSolution;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class S15MiscTests
    {
        // The audit log export reads its column headers through the localizer RegisterEsServices sets up; with no
        // resource file the header is the resource name itself.
        [Fact]
        public void GenericLocalization_GivesTheNameWhereNoResourceShips()
        {
            var services = new ServiceCollection();
            services.AddLogging();
            services.AddGenericLocalization(options =>
            {
                options.ResourcesPath = "";
                options.UseGenericResources = false;
            });

            var localizer = services.BuildServiceProvider().GetRequiredService<IStringLocalizer<AuditLogXlsxLocalization>>();
            var header = localizer[AuditLogXlsxLocalization.Started];

            Assert.Equal("Started", header.Value);
            Assert.True(header.ResourceNotFound);
        }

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
