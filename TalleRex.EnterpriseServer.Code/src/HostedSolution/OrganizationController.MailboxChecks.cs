using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ExchangeAccountType = TalleRex.Providers.Base.HostedSolution.ExchangeAccountType;
using Organization = TalleRex.Providers.Base.HostedSolution.Organization;
using OrganizationUser = TalleRex.Providers.Base.HostedSolution.OrganizationUser;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

// IOrganizationController, first half: whether an address is a mailbox of the organization.
public partial class OrganizationController
{
    // The address is the primary address of one of the organization's stored mailbox
    // accounts (OrganizationUserAccountTypes less plain users: on-premises and Exchange Online mailboxes alike).
    public bool CheckThatMailboxExists(string email, OrganizationUser user, Organization organization)
    {
        if (string.IsNullOrEmpty(email) || organization == null)
            return false;
        return GetAllOrganizationAccounts(organization.Id).Any(a =>
            a.AccountType != ExchangeAccountType.User
            && OrganizationUserAccountTypes.Contains(a.AccountType)
            && string.Equals(a.PrimaryEmailAddress, email, StringComparison.OrdinalIgnoreCase));
    }
}

public partial class OrganizationController
{
    // The stored password reset states (GetAccountsPasswordResetStates) of the organization whose NotifyAfter
    // has passed: the users the reminder pass (UserPasswordExpirationNotificationTask) walks.
    public Task<List<OrganizationUser>> GetOrganizationUsersWithPasswordResetStateAsync(int itemId)
    {
        return Task.Run(() =>
        {
            var now = DateTime.Now;
            var due = _dataProvider.GetAccountsPasswordResetStates()
                .Where(s => s.OrganizationItemId == itemId && s.NotifyAfter <= now)
                .Select(s => s.AccountId)
                .ToHashSet();
            return GetOrganizationUsers(itemId).Where(u => due.Contains(u.AccountId)).ToList();
        });
    }
}
