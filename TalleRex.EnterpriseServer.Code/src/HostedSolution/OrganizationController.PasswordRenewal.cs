using System;
using TalleRex.EnterpriseServer.Code.Common;
using Organization = TalleRex.Providers.Base.HostedSolution.Organization;
using OrganizationUser = TalleRex.Providers.Base.HostedSolution.OrganizationUser;
using OrganizationO365Settings = TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings;
using OrganizationPasswordSettings = TalleRex.Providers.Base.HostedSolution.OrganizationPasswordSettings;
using ItemNotFoundException = System.Management.Automation.ItemNotFoundException;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

// IOrganizationController, first half: password renewal: a new random password that meets the
// organization's policy (DisableUserOptionsPolicy.GeneratePassword, else IUserController.GeneratePassword), set in the
// directory, synced to remote AD and, for a Microsoft 365 account, set there too (IMicrosoftOnlineServicesController.
// SetO365UserPassword, under the organization's password-sync settings). The changed-password letter is the caller's
// (UserPasswordExpirationNotificationTask).
public partial class OrganizationController
{
    // Sets a new random password (CompromisedUserContainmentService's "reset the password to a new random password").
    public void RenewPasswordForUser(int accountId, int itemId)
    {
        var account = LoadOrgAndAccount(itemId, accountId, out var org) ?? throw new ItemNotFoundException("Account not found");
        SetDirectoryPassword(org, account, NewPolicyPassword(GetOrganizationPasswordSettings(itemId)));
    }

    // As above with the caller's pre-loaded password settings. o365Settings, customerId and mailboxExists steer nothing
    // here: SetO365UserPassword reads the organization's Microsoft 365 settings itself, and the caller sends the letter.
    public void RenewPasswordForUser(OrganizationUser user, int itemId, OrganizationPasswordSettings organizationPasswordSettings, OrganizationO365Settings o365Settings, int customerId, bool mailboxExists)
    {
        var org = GetOrganization(itemId) ?? throw new ItemNotFoundException("Organization not found");
        SetDirectoryPassword(org, user, NewPolicyPassword(organizationPasswordSettings));
    }

    private string NewPolicyPassword(OrganizationPasswordSettings settings)
    {
        var random = Microsoft.Extensions.DependencyInjection.ServiceProviderServiceExtensions.GetRequiredService<RandomPassword>(_serviceProvider);
        return DisableUserOptionsPolicy.GeneratePassword(settings, random) ?? _userController.Value.GeneratePassword();
    }

    private void SetDirectoryPassword(Organization org, OrganizationUser account, string password)
    {
        GetOrganizationProxy(org.ServiceId).SetUserPassword(org.OrganizationId, account.AccountName, password);
        RemoteAdController?.SyncPasswordFromPanelToRemoteAd(org.Id, account.AccountId, password);
        if (!account.IsO365Account)
            return;
        ThrowIfFailed(_microsoftOnlineServicesController.Value.SetO365UserPassword(org.Id, account.AccountId, password),
            "The Microsoft 365 password of " + account.UserPrincipalName + " was not set");
    }
}
