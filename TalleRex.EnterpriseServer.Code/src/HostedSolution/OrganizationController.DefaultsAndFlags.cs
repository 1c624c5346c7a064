using System;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.Common;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

/// <summary>
/// The organization's default marks and an account's stored flags: the default organization (ExchangeOrganizations.IsDefault),
/// the default domain (the organization's DefaultDomain property), the mailbox-logon-blocking exclusion
/// (ExchangeAccounts.ExcludeFromMailboxLogonBlocking) and an additional group's owner (the user AddAdditionalGroup stores it for).
/// </summary>
public partial class OrganizationController
{
    /// <summary>Moves the default mark from the current default organization to the new one.</summary>
    public void SetDefaultOrganization(int newDefaultOrganizationId, int currentDefaultOrganizationId)
    {
        using var db = _dbContextFactory.Value.Create();
        foreach (var org in db.ExchangeOrganizations.Where(o => o.ItemID == newDefaultOrganizationId || o.ItemID == currentDefaultOrganizationId))
            org.IsDefault = org.ItemID == newDefaultOrganizationId;
        db.SaveChanges();
    }

    public void SetAccountBlockingExcluding(int accountId, bool exclude)
    {
        using var db = _dbContextFactory.Value.Create();
        var account = db.ExchangeAccounts.FirstOrDefault(a => a.AccountID == accountId)
            ?? throw new InvalidOperationException("Account " + accountId + " not found.");
        account.ExcludeFromMailboxLogonBlocking = exclude;
        db.SaveChanges();
    }

    public bool GetAccountBlockingExcluding(int accountId)
    {
        using var db = _dbContextFactory.Value.Create();
        return db.ExchangeAccounts.Where(a => a.AccountID == accountId).Select(a => a.ExcludeFromMailboxLogonBlocking).FirstOrDefault();
    }

    /// <summary>The user the additional group was added for (AdditionalGroups.UserID); null for an unknown group.</summary>
    public int? GetAdditionalGroupOwnerId(int groupId)
    {
        using var db = _dbContextFactory.Value.Create();
        return db.Database.SqlQuery<int?>($"SELECT UserID AS Value FROM AdditionalGroups WHERE ID = {groupId}").AsEnumerable().FirstOrDefault();
    }

    /// <summary>Makes one of the organization's domains its default domain; a domain the organization does not hold is refused.</summary>
    public int SetOrganizationDefaultDomain(int itemId, int domainId)
    {
        var domain = GetOrganizationDomain(itemId, domainId);
        var org = GetOrganization(itemId);
        if (domain == null || org == null)
            return BusinessErrorCodes.ERROR_DOMAIN_NOT_FOUND;
        org.DefaultDomain = domain.DomainName;
        return _packageController.Value.UpdatePackageItem(org);
    }
}
