using System;
using ExchangeAccountType = TalleRex.Providers.Base.HostedSolution.ExchangeAccountType;
using Organization = TalleRex.Providers.Base.HostedSolution.Organization;
using OrganizationUser = TalleRex.Providers.Base.HostedSolution.OrganizationUser;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

// IOrganizationController, first half (FINISH round): whether an address is a mailbox of the organization.
public partial class OrganizationController
{
    // Rests on: the stored accounts: the address is the primary address of one of the organization's mailbox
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
