using TalleRex.EnterpriseServer.Base.HostedSolution;
using OrganizationUser = TalleRex.Providers.Base.HostedSolution.OrganizationUser;
using Organization = TalleRex.Providers.Base.HostedSolution.Organization;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

// IOrganizationController, first half: account directory changes through the server agent.
public partial class OrganizationController
{
    private OrganizationUser LoadOrgAndAccount(int itemId, int accountId, out Organization org)
    {
        org = GetOrganization(itemId);
        return org == null ? null : GetAccount(itemId, accountId);
    }

    public void RemoveFromAllGroups(int orgItemId, int accountId)
    {
        // The disable option "remove from all groups": every directory group the account belongs to drops it.
        var account = LoadOrgAndAccount(orgItemId, accountId, out _);
        if (account == null)
            return;
        foreach (var group in GetSecurityGroupsByMember(orgItemId, accountId, false))
            DeleteObjectFromSecurityGroup(orgItemId, accountId, group.AccountName);
    }

    public int SetUserPrincipalName(int itemId, int accountId, string userPrincipalName, InheritUPN inherit)
    {
        // The proxy's SetUserPrincipalName and the data provider's UpdateExchangeAccountUserPrincipalName;
        // InheritUPN.PrimaryEmail makes the primary address follow the new name (PrimaryEmailAddress => UserName).
        var account = LoadOrgAndAccount(itemId, accountId, out var org);
        if (account == null)
            return -1;
        var upn = userPrincipalName.ToLowerInvariant();
        GetOrganizationProxy(org.ServiceId).SetUserPrincipalName(org.OrganizationId, account.AccountName, upn);
        _dataProvider.UpdateExchangeAccountUserPrincipalName(accountId, upn);
        if (inherit.HasFlag(InheritUPN.PrimaryEmail))
            _dataProvider.UpdateExchangeAccountPrimaryEmailAddress(accountId, upn);
        return 0;
    }
}

public partial class OrganizationController
{
    // Null while the remote AD service is not registered (RemoteAdController.cs is out of the build).
    private TalleRex.EnterpriseServer.Code.WindowsAgent.IRemoteAdController RemoteAdController => Microsoft.Extensions.DependencyInjection.ServiceProviderServiceExtensions.GetService<TalleRex.EnterpriseServer.Code.WindowsAgent.IRemoteAdController>(_serviceProvider);

    // Sets the password through the proxy's SetUserPassword (directory), IRemoteAdController?.SyncPasswordFromPanelToRemoteAd for
    // syncWithRemoteAd, and, for mailboxExists, the password-changed letter to the account's mailbox (the letter
    // UserPasswordExpirationNotificationTask sends only when a mailbox exists). 0 done, -1 no organization or account.
    public int SetUserPassword(int itemId, int accountId, string password, bool syncWithRemoteAd = true, bool mailboxExists = true)
    {
        var account = LoadOrgAndAccount(itemId, accountId, out var org);
        if (account == null)
            return -1;
        GetOrganizationProxy(org.ServiceId).SetUserPassword(org.OrganizationId, account.AccountName, password);
        if (syncWithRemoteAd)
            RemoteAdController?.SyncPasswordFromPanelToRemoteAd(itemId, accountId, password);
        if (mailboxExists && !string.IsNullOrEmpty(account.PrimaryEmailAddress))
            SendPasswordChangedEmailNotification(itemId, accountId, account.PrimaryEmailAddress, null);
        return 0;
    }
}
