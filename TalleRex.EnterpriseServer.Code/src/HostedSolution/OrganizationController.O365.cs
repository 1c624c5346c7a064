using System.Collections.Generic;
using System.Data;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using Organization = TalleRex.Providers.Base.HostedSolution.Organization;
using OrganizationO365Settings = TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings;
using OrganizationUser = TalleRex.Providers.Base.HostedSolution.OrganizationUser;
using System.Linq;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

/// <summary>Microsoft 365 set-up checks, sign-in checks and the organization-wide account lists.</summary>
public partial class OrganizationController
{
    #region Microsoft 365 set-up

    /// <summary>Set up once a tenant is connected: the settings name a tenant id.</summary>
    public bool IsO365SettingsSetUp(OrganizationO365Settings settings)
    {
        return settings?.TenantId != null && settings.TenantId.Value != Guid.Empty;
    }

    public bool IsO365SettingsSetUp(int itemId)
    {
        return IsO365SettingsSetUp(GetOrganizationO365Settings(itemId));
    }

    /// <summary>Also tells whether the organization's Azure settings name a subscription.</summary>
    public bool IsO365SettingsSetUp(int itemId, out bool isSubscriptionExists)
    {
        var settings = GetOrganizationO365Settings(itemId);
        var azure = settings?.OrganizationAzureSettings;
        isSubscriptionExists = azure != null
            && (!string.IsNullOrEmpty(azure.SubscriptionId) || (azure.SubscriptionsIds != null && azure.SubscriptionsIds.Length > 0));
        return IsO365SettingsSetUp(settings);
    }

    public bool IsO365Organization(int orgId)
    {
        return IsO365SettingsSetUp(orgId);
    }

    public List<Organization> GetOrganizationsWithO365Settings(int userId)
    {
        return GetAllOrganizationsByUserId(userId).Where(o => IsO365SettingsSetUp(o.Id)).ToList();
    }

    #endregion

    #region Sign-in

    /// <summary>
    /// Checks the credentials against the organization's directory: the given organization, else the one of the
    /// account with that login. A failure is false, or thrown with throwIfException.
    /// </summary>
    public bool ValidateCredentials(string login, string password, int? orgItemId, bool throwIfException = false)
    {
        try
        {
            var itemId = orgItemId ?? GetUserOrgItemId(login);
            if (!itemId.HasValue)
                return false;

            var org = GetOrganization(itemId.Value);
            if (org == null)
                return false;

            return GetOrganizationProxy(org.ServiceId).ValidateCredentials(login, password, org.DistinguishedName);
        }
        catch (Exception ex)
        {
            if (throwIfException)
                throw;
            _taskManager.WriteWarning(ex, $"Credentials of '{login}' could not be validated");
            return false;
        }
    }

    /// <summary>The organization of the account whose user principal name (else e-mail address) is the login.</summary>
    public int? GetUserOrgItemId(string login)
    {
        if (string.IsNullOrWhiteSpace(login))
            return null;

        var account = GetAccountByUserPrincipalName(login) ?? GetAccountByEmail(login);
        return account?.ItemId;
    }

    public int? GetOrganizationItemIdByLogin(string login)
    {
        return GetUserOrgItemId(login);
    }

    /// <summary>Checks the password of the account with that SAM account name in its organization's directory.</summary>
    public bool UserPasswordIsValid(string samAccountName, string passsword)
    {
        var account = ObjectUtils.FillObjectFromDataReader<OrganizationUser>(_dataProvider.GetExchangeAccountByAccountNameWoId(samAccountName));
        if (account == null)
            return false;

        return ValidateCredentials(account.UserPrincipalName ?? samAccountName, passsword, account.ItemId);
    }

    public bool IsExternalLoginMfaEnabled(int accountId)
    {
        return _userController.Value.IsExchangeAccountExternalLoginMfaEnabled(accountId);
    }

    #endregion

    #region Organization-wide account lists

    /// <summary>The users of each organization (all the actor's organizations when none are named), as id and display name.</summary>
    public OrgEntities[] GetAllOrgUsers(int[] orgItemIds)
    {
        var organizations = orgItemIds != null && orgItemIds.Length > 0
            ? orgItemIds.Distinct().Select(id => GetOrganization(id)).Where(o => o != null)
            : GetAllOrganizationsForActor(_securityContext.User.UserId);

        return organizations.Select(org => new OrgEntities
        {
            OrgItemId = org.Id,
            OrgItemName = org.Name,
            Entities = GetOrganizationUsers(org.Id)
                .Select(u => new IntKeyValue { Key = u.AccountId, Value = u.DisplayName })
                .ToArray()
        }).ToArray();
    }

    public string GetOrgUserDisplayName(int orgUserId)
    {
        return GetAccountById(orgUserId)?.DisplayName;
    }

    #endregion
}
