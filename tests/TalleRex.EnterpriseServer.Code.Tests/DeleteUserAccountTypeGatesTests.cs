using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.Providers.Base.HostedSolution;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    // Which teardown a deleted account's type receives (DeleteUserAccountTypeGates).
    public class DeleteUserAccountTypeGatesTests
    {
        [Fact]
        public void MailboxDisableIsTheDefaultAndTheAdfsSharedMailboxLeavesAdOnlyInTheDeletionTask()
        {
            // Persons keep their mailbox; any other type, the ones named later included, has it disabled.
            Assert.False(DeleteUserAccountTypeGates.DisablesOnPremisesMailbox(ExchangeAccountType.User));
            Assert.False(DeleteUserAccountTypeGates.DisablesOnPremisesMailbox(ExchangeAccountType.SharedMailboxWithAdfsPassword));
            Assert.True(DeleteUserAccountTypeGates.DisablesOnPremisesMailbox(ExchangeAccountType.SharedMailbox));
            Assert.True(DeleteUserAccountTypeGates.DisablesOnPremisesMailbox(ExchangeAccountType.MsolUser));

            // The archive is kept only for a non-person mailbox and only when asked.
            Assert.True(DeleteUserAccountTypeGates.KeepsOnPremisesMailboxArchive(ExchangeAccountType.Mailbox, true));
            Assert.False(DeleteUserAccountTypeGates.KeepsOnPremisesMailboxArchive(ExchangeAccountType.Mailbox, false));
            Assert.False(DeleteUserAccountTypeGates.KeepsOnPremisesMailboxArchive(ExchangeAccountType.OnlineMailbox, true));

            // The deletion task removes the ADFS shared mailbox from AD; DeleteUser does not.
            Assert.True(DeleteUserAccountTypeGates.DeletesFromAdInDeletionTask(ExchangeAccountType.SharedMailboxWithAdfsPassword));
            Assert.False(DeleteUserAccountTypeGates.DeletesFromAdInDeleteUser(ExchangeAccountType.SharedMailboxWithAdfsPassword));
            Assert.True(DeleteUserAccountTypeGates.DeletesFromAdInDeleteUser(ExchangeAccountType.AdfsUser));
            Assert.False(DeleteUserAccountTypeGates.DeletesFromAdInDeleteUser(ExchangeAccountType.SharedMailbox));
        }
    }
}
