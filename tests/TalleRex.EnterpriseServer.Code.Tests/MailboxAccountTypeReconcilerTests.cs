using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.HostedSolution;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    // The Exchange account reconciliation rule MicrosoftOnlineServicesController.ResourceGroupsAndHealth applies to a tenant's mailboxes.
    public class MailboxAccountTypeReconcilerTests
    {
        [Fact]
        public void AUserWhoseMailboxTurnedSharedIsRetypedAndAMatchIsLeftAlone()
        {
            Assert.Equal(ExchangeAccountType.SharedMailbox,
                MailboxAccountTypeReconciler.ResolveTarget(ExchangeAccountType.User, ExchangeOnlineRecipientTypeDetails.SharedMailbox, true));
            Assert.Null(MailboxAccountTypeReconciler.ResolveTarget(ExchangeAccountType.SharedMailbox, ExchangeOnlineRecipientTypeDetails.SharedMailbox, true));
        }

        [Fact]
        public void NoDecisionWithoutTheListingOrForAnAccountKindItDoesNotManage()
        {
            // A failed listing must never send a mailbox back to a plain user account.
            Assert.Null(MailboxAccountTypeReconciler.ResolveTarget(ExchangeAccountType.SharedMailbox, null, false));
            Assert.Null(MailboxAccountTypeReconciler.ResolveTarget(ExchangeAccountType.SecurityGroup, ExchangeOnlineRecipientTypeDetails.SharedMailbox, true));
        }
    }
}
