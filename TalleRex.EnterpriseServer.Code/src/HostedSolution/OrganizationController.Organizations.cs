using System.Collections.Generic;
using System.Data;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution.ExchangeUsersReport;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using Twilio.Rest.Api.V2010.Account;
using Organization = TalleRex.Providers.Base.HostedSolution.Organization;
using OrganizationO365Settings = TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings;
using OrganizationO365TenantInfo = TalleRex.Providers.Base.HostedSolution.OrganizationO365TenantInfo;
using OrganizationDomainName = TalleRex.Providers.Base.HostedSolution.OrganizationDomainName;
using OrganizationUser = TalleRex.Providers.Base.HostedSolution.OrganizationUser;
using OrganizationUserWhenChanged = TalleRex.Providers.HostedSolution.OrganizationUserWhenChanged;
using ExchangeAccount = TalleRex.Providers.Base.HostedSolution.ExchangeAccount;
using ExchangeAccountType = TalleRex.Providers.Base.HostedSolution.ExchangeAccountType;
using OrganizationDeletedUser = TalleRex.Providers.Base.HostedSolution.OrganizationDeletedUser;
using PasswordPolicyResult = TalleRex.Providers.ResultObjects.PasswordPolicyResult;
using System.Linq;
using Microsoft.Extensions.Caching.Memory;
using TalleRex.Base.BaseProxy.Helpers;
using ItemNotFoundException = System.Management.Automation.ItemNotFoundException;
using TalleRex.EnterpriseServer.Code.Common;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

// IOrganizationController, first half (the members declared up to AddAdditionalGroup): organizations,
// their settings, domains, accounts, deleted users, access tokens and additional groups.
public partial class OrganizationController
{
    private const string OrganizationTaskSource = "ORGANIZATION";

    private IMemoryCache MemoryCache => _serviceProvider.GetRequiredService<IMemoryCache>();

    #region Organizations

    public Organization GetOrganization(int itemId)
    {
        return _packageController.Value.GetPackageItem(itemId) as Organization;
    }

    public Organization GetOrganization(int itemId, bool withLog)
    {
        var org = GetOrganization(itemId);
        if (withLog)
        {
            _taskManager.Write(org == null ? "Organization {0} not found" : "Organization {0}: " + org.Name, itemId.ToString());
        }
        return org;
    }

    public Organization GetOrganizationById(string organizationId)
    {
        int itemId = _dataProvider.GetItemIdByOrganizationId(organizationId);
        return itemId == 0 ? null : GetOrganization(itemId);
    }

    public Organization[] GetOrganizationsByIds(int[] itemIds)
    {
        return (itemIds ?? Array.Empty<int>()).Select(GetOrganization).Where(org => org != null).ToArray();
    }

    public bool OrganizationIdentifierExists(string organizationId)
    {
        return _dataProvider.ExchangeOrganizationExists(organizationId);
    }

    public string GetOrganizationName(int itemId)
    {
        return GetOrganization(itemId)?.Name;
    }

    public string GetOrganizationDisplayNameForReports(int itemId)
    {
        return GetOrganization(itemId)?.Name ?? string.Empty;
    }

    public List<Organization> GetOrganizations(int packageId, bool recursive)
    {
        return _packageController.Value.GetPackageItemsByType(packageId, typeof(Organization), recursive).OfType<Organization>().ToList();
    }

    public string GetMigrationSourceOrganizationName(int destinationOrgItemId)
    {
        // The source is the organization whose general settings name this one as the destination of
        // its tenant migration.
        var source = GetAllOrganizationSettingsWithOrgId<OrganizationGeneralSettings>(OrganizationSettings.GeneralSettings)
            .FirstOrDefault(s => s.Item2 != null && s.Item2.OrgMigrationModeEnabled == true && s.Item2.OrgMigrationModeDestinationOrgItemId == destinationOrgItemId);
        return source == null ? null : GetOrganizationName(source.Item1);
    }

    #endregion

    #region Organization settings

    public T GetOrganizationSettings<T>(int itemId, string settingsName)
    {
        var row = ReadSettingsRows(itemId, settingsName).FirstOrDefault();
        return row == null ? default : DeserializeSettings<T>(row.Xml);
    }

    public IEnumerable<Tuple<int, T>> GetOrganizationSettingsByIdsWithOrgId<T>(int[] itemIds, string settingsName)
    {
        return (itemIds ?? Array.Empty<int>()).Select(id => Tuple.Create(id, GetOrganizationSettings<T>(id, settingsName))).ToList();
    }

    public IEnumerable<T> GetAllOrganizationSettings<T>(string settingsName)
    {
        return GetAllOrganizationSettingsWithOrgId<T>(settingsName).Select(s => s.Item2).ToList();
    }

    public IEnumerable<Tuple<int, T>> GetAllOrganizationSettingsWithOrgId<T>(string settingsName)
    {
        return ReadSettingsRows(null, settingsName).Select(row => Tuple.Create(row.ItemId, DeserializeSettings<T>(row.Xml))).ToList();
    }

    private List<OrganizationSettingsEntity> ReadSettingsRows(int? itemId, string settingsName)
    {
        var reader = itemId.HasValue ? _dataProvider.GetOrganizationSettings(itemId.Value, settingsName) : _dataProvider.GetAllOrganizationSettings(settingsName);
        return ObjectUtils.CreateListFromDataReader<OrganizationSettingsEntity>(reader);
    }

    private static T DeserializeSettings<T>(string xml)
    {
        return string.IsNullOrEmpty(xml) ? default : ObjectUtils.Deserialize<T>(xml);
    }

    private static string O365SettingsCacheKey(int itemId) => "OrganizationO365Settings_" + itemId;

    public void UpdateOrganizationO365Settings(int itemId, OrganizationO365Settings settings)
    {
        // A masked or "use existing" secret keeps the stored one.
        SecretFields.KeepExisting(settings, () => GetOrganizationO365SettingsWithoutCache(itemId));
        _dataProvider.UpdateOrganizationSettings(itemId, OrganizationSettings.O365Settings, ObjectUtils.Serialize(settings));
        MemoryCache.Remove(O365SettingsCacheKey(itemId));
    }

    public OrganizationO365Settings GetOrganizationO365SettingsWithoutCache(int itemId)
    {
        return GetOrganizationSettings<OrganizationO365Settings>(itemId, OrganizationSettings.O365Settings) ?? new OrganizationO365Settings();
    }

    public OrganizationO365Settings GetOrganizationO365Settings(int itemId)
    {
        // The stored XML is cached, not the object, so a caller that changes its copy does not
        // change what the next caller reads.
        var xml = MemoryCache.GetOrCreate(O365SettingsCacheKey(itemId), entry =>
        {
            entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(5);
            return ReadSettingsRows(itemId, OrganizationSettings.O365Settings).FirstOrDefault()?.Xml;
        });
        return DeserializeSettings<OrganizationO365Settings>(xml) ?? new OrganizationO365Settings();
    }

    public Guid? GetOrganizationO365TenantId(int itemId)
    {
        return GetOrganizationO365Settings(itemId).TenantId;
    }

    public OrganizationO365TenantInfo GetOrganizationO365TenantInfo(int itemId)
    {
        var settings = GetOrganizationO365Settings(itemId);
        return new OrganizationO365TenantInfo
        {
            TenantId = settings.TenantId,
            AzurePlanId = settings.OrganizationAzureSettings?.AzurePlanId,
            TenantApplicationClientId = settings.TenantApplicationClientId,
            IsExternalTenantBool = settings.IsExternalTenantBool,
            AppPermissionsReadOnly = settings.AppPermissionsReadOnly,
            AppPermissionsAllowUserManagement = settings.AppPermissionsAllowUserManagement
        };
    }

    public OrganizationPasswordSettings GetOrganizationPasswordSettings(int itemId)
    {
        return GetOrganizationSettings<OrganizationPasswordSettings>(itemId, OrganizationSettings.PasswordSettings);
    }

    public EmailSignatureSettings GetOrganizationEmailSignatureSettings(int itemId)
    {
        return GetOrganizationSettings<EmailSignatureSettings>(itemId, OrganizationSettings.EmailSignatureSettings);
    }

    public OrganizationGeneralSettings GetOrganizationGeneralSettings(int itemId)
    {
        return GetOrganizationSettings<OrganizationGeneralSettings>(itemId, OrganizationSettings.GeneralSettings) ?? new OrganizationGeneralSettings();
    }

    public int UpdateOrganizationGeneralSettings(int itemId, OrganizationGeneralSettings settings)
    {
        _dataProvider.UpdateOrganizationSettings(itemId, OrganizationSettings.GeneralSettings, ObjectUtils.Serialize(settings));
        return 0;
    }

    public void UpdateOrganizationPasswordSettings(int itemId, OrganizationPasswordSettings settings)
    {
        using (_taskManager.StartTask(OrganizationTaskSource, "UPDATE_PASSWORD_SETTINGS", itemId))
        {
            try
            {
                var org = GetOrganization(itemId) ?? throw new ItemNotFoundException("Organization not found");
                // The directory applies the policy first; the stored copy follows only when it took.
                GetOrganizationProxy(org.ServiceId).ApplyPasswordSettings(org.OrganizationId, settings);
                _dataProvider.UpdateOrganizationSettings(itemId, OrganizationSettings.PasswordSettings, ObjectUtils.Serialize(settings));
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public string[] RepairOrganizationsPasswordSettings()
    {
        // Applies each organization's stored password policy to its directory again; the result
        // lists the organizations where that failed, with the reason.
        var errors = new List<string>();
        foreach (var stored in GetAllOrganizationSettingsWithOrgId<OrganizationPasswordSettings>(OrganizationSettings.PasswordSettings))
        {
            if (stored.Item2 == null)
                continue;
            var org = GetOrganization(stored.Item1);
            if (org == null)
                continue;
            try
            {
                GetOrganizationProxy(org.ServiceId).ApplyPasswordSettings(org.OrganizationId, stored.Item2);
            }
            catch (Exception ex)
            {
                errors.Add(org.Name + ": " + ex.Message);
            }
        }
        return errors.ToArray();
    }

    #endregion

    #region Accounts

    public OrganizationUser GetAccount(int itemId, int accountId, bool withLog = false)
    {
        var account = ObjectUtils.FillObjectFromDataReader<OrganizationUser>(_dataProvider.GetExchangeAccount(itemId, accountId));
        if (withLog)
        {
            _taskManager.Write(account == null ? "Account {0} not found" : "Account {0}: " + account.AccountName, accountId.ToString());
        }
        return account;
    }

    public OrganizationUser GetAccountByAccountName(int itemId, string AccountName)
    {
        return ObjectUtils.FillObjectFromDataReader<OrganizationUser>(_dataProvider.GetExchangeAccountByAccountName(itemId, AccountName));
    }

    public OrganizationUser GetAccountDeleted(int itemId, string accountName)
    {
        return ObjectUtils.FillObjectFromDataReader<OrganizationUser>(_dataProvider.GetExchangeAccountDeleted(itemId, accountName));
    }

    public OrganizationUser GetAccountByUserPrincipalName(string userPrincipalName)
    {
        return ObjectUtils.FillObjectFromDataReader<OrganizationUser>(_dataProvider.GetExchangeAccountByUserPrincipalName(userPrincipalName));
    }

    public int GetAccountIdByUserPrincipalName(int itemId, string userPrincipalName)
    {
        var account = ObjectUtils.FillObjectFromDataReader<OrganizationUser>(_dataProvider.GetExchangeAccountByUserPrincipalName(userPrincipalName, itemId));
        return account?.AccountId ?? 0;
    }

    public string GetExchangeAccountDisplayName(int itemId, int accountId)
    {
        return GetAccount(itemId, accountId)?.DisplayName;
    }

    public ExchangeAccount[] GetAllOrganizationAccounts(int orgItemId)
    {
        return GetOrganizationAccountsByTypes(orgItemId, Enum.GetValues<ExchangeAccountType>());
    }

    public ExchangeAccount[] GetOrganizationAccountsByType(int orgItemId, ExchangeAccountType accountType)
    {
        return ObjectUtils.CreateListFromDataReader<ExchangeAccount>(_dataProvider.GetExchangeAccounts(_securityContext.User.UserId, orgItemId, (int)accountType)).ToArray();
    }

    public ExchangeAccount[] GetOrganizationAccountsByTypes(int orgItemId, ExchangeAccountType[] accountTypes)
    {
        return ObjectUtils.CreateListFromDataReader<ExchangeAccount>(_dataProvider.SearchExchangeAccountsByTypes(_securityContext.User.UserId, orgItemId, ToAccountTypesParameter(accountTypes), null, null, null)).ToArray();
    }

    public List<OrganizationUser> GetOrganizationUsers(int itemId)
    {
        return SearchAccounts(itemId, null, null, null, true);
    }

    public List<OrganizationUser> GetOrganizationAccounts(int itemId)
    {
        return ObjectUtils.CreateListFromDataReader<OrganizationUser>(_dataProvider.SearchExchangeAccountsByTypes(_securityContext.User.UserId, itemId, ToAccountTypesParameter(Enum.GetValues<ExchangeAccountType>()), null, null, null));
    }

    public List<OrganizationUser> GetOrganizationAccounts(int itemId, ExchangeAccountType[] accountTypes)
    {
        return ObjectUtils.CreateListFromDataReader<OrganizationUser>(_dataProvider.SearchExchangeAccountsByTypes(_securityContext.User.UserId, itemId, ToAccountTypesParameter(accountTypes), null, null, null));
    }

    public List<OrganizationUser> SearchAccounts(int itemId, string filterColumn, string filterValue, string sortColumn, bool includeMailboxes)
    {
        return ObjectUtils.CreateListFromDataReader<OrganizationUser>(_dataProvider.SearchOrganizationAccounts(_securityContext.User.UserId, itemId, filterColumn, filterValue, sortColumn, includeMailboxes));
    }

    public ExchangeEmailAddress[] GetAccountEmailAddresses(int itemId, int accountId)
    {
        var account = GetAccount(itemId, accountId);
        var addresses = ObjectUtils.CreateListFromDataReader<ExchangeEmailAddress>(_dataProvider.GetExchangeAccountEmailAddresses(accountId));
        foreach (var address in addresses)
        {
            address.IsPrimary = string.Equals(address.EmailAddress, account?.PrimaryEmailAddress, StringComparison.OrdinalIgnoreCase);
            address.IsUserPrincipalName = string.Equals(address.EmailAddress, account?.UserPrincipalName, StringComparison.OrdinalIgnoreCase);
        }
        return addresses.ToArray();
    }

    #endregion

    #region Directory (server agent)

    private ApiEnviromentHelper ApiEnvironment => _serviceProvider.GetRequiredService<ApiEnviromentHelper>();

    public OrganizationsProxy GetOrganizationProxy(int serviceId)
    {
        return ServiceProviderHelper.Setup(new OrganizationsProxy(), ApiEnvironment, _serverController.Value, serviceId);
    }

    public OrganizationUser GetUserGeneralSettings(int itemId, int accountId)
    {
        var org = GetOrganization(itemId);
        var account = org == null ? null : GetAccount(itemId, accountId);
        if (account == null)
            return null;
        var user = GetOrganizationProxy(org.ServiceId).GetUserGeneralSettings(account.AccountName, org.OrganizationId);
        return FillFromDbAccount(user ?? new OrganizationUser(), account);
    }

    public List<OrganizationUser> GetUsersGeneralSettings(int itemId, List<int> accountIds)
    {
        var accounts = (accountIds ?? new List<int>()).Select(id => GetAccount(itemId, id)).Where(a => a != null).ToList();
        return GetUsersGeneralSettings(itemId, accounts);
    }

    public List<OrganizationUser> GetUsersGeneralSettings(int itemId, List<OrganizationUser> accounts, bool includeFailedUsers = true)
    {
        var org = GetOrganization(itemId);
        if (org == null || accounts == null || accounts.Count == 0)
            return new List<OrganizationUser>();
        var users = GetOrganizationProxy(org.ServiceId).GetUsersGeneralSettings(accounts.Select(a => a.AccountName).ToArray(), org.OrganizationId) ?? Array.Empty<OrganizationUser>();
        var result = new List<OrganizationUser>();
        foreach (var account in accounts)
        {
            var user = users.FirstOrDefault(u => u != null && string.Equals(u.AccountName, account.AccountName, StringComparison.OrdinalIgnoreCase));
            // An account the directory did not answer for is kept with its stored fields only
            // when the caller asks for failed users too.
            if (user != null)
                result.Add(FillFromDbAccount(user, account));
            else if (includeFailedUsers)
                result.Add(account);
        }
        return result;
    }

    public OrganizationUser GetUserGeneralSettingsWithExtraData(int itemId, int accountId, bool withLog = false)
    {
        var org = GetOrganization(itemId, withLog);
        var account = org == null ? null : GetAccount(itemId, accountId, withLog);
        return account == null ? null : GetUserGeneralSettingsWithExtraData(itemId, org.ServiceId, org.OrganizationId, account);
    }

    public OrganizationUser GetUserGeneralSettingsWithExtraDataOrThrow(int itemId, int accountId)
    {
        return GetUserGeneralSettingsWithExtraData(itemId, accountId) ?? throw new ItemNotFoundException("Account not found");
    }

    public OrganizationUser GetUserGeneralSettingsWithExtraData(int itemId, int organizationServiceId, string organizationId, OrganizationUser account)
    {
        var user = GetOrganizationProxy(organizationServiceId).GetOrganizationUserWithExtraData(account.AccountName, organizationId);
        return FillFromDbAccount(user ?? new OrganizationUser(), account);
    }

    public OrganizationUser[] GetAllUsersGeneralSettingsWithExtraData(int itemId)
    {
        var org = GetOrganization(itemId);
        if (org == null)
            return Array.Empty<OrganizationUser>();
        var accounts = GetOrganizationUsers(itemId);
        var users = GetOrganizationProxy(org.ServiceId).GetOrganizationUsersWithExtraData(accounts.Select(a => new UserWithOrganizationId { AccountName = a.AccountName, OrganizationId = org.OrganizationId }).ToArray()) ?? Array.Empty<OrganizationUser>();
        return accounts.Select(account =>
        {
            var user = users.FirstOrDefault(u => u != null && string.Equals(u.AccountName, account.AccountName, StringComparison.OrdinalIgnoreCase));
            return user == null ? account : FillFromDbAccount(user, account);
        }).ToArray();
    }

    public OrganizationUser[] GetUsersGeneralSettingsWithExtraData(int organizationServiceId, List<InitialUserData> initialUserDatas)
    {
        // One directory call for users of several organizations on the same service; each answer
        // is joined to its stored account by organization and account name.
        var datas = (initialUserDatas ?? new List<InitialUserData>()).Where(d => d?.User != null).ToList();
        if (datas.Count == 0)
            return Array.Empty<OrganizationUser>();
        var users = GetOrganizationProxy(organizationServiceId).GetOrganizationUsersWithExtraData(datas.Select(d => new UserWithOrganizationId { AccountName = d.User.AccountName, OrganizationId = d.OrganizationId }).ToArray()) ?? Array.Empty<OrganizationUser>();
        return datas.Select(d =>
        {
            var user = users.FirstOrDefault(u => u != null && u.ItemId == d.User.ItemId && string.Equals(u.AccountName, d.User.AccountName, StringComparison.OrdinalIgnoreCase))
                ?? users.FirstOrDefault(u => u != null && string.Equals(u.AccountName, d.User.AccountName, StringComparison.OrdinalIgnoreCase));
            return user == null ? d.User : FillFromDbAccount(user, d.User);
        }).ToArray();
    }

    public OrganizationUserWhenChanged[] GetOrganizationUsersWhenChanged(int itemId)
    {
        var org = GetOrganization(itemId);
        return org == null ? Array.Empty<OrganizationUserWhenChanged>() : GetOrganizationProxy(org.ServiceId).GetOrganizationUsersWhenChanged(org.DistinguishedName);
    }

    public PasswordPolicyResult GetPasswordPolicy(int itemId)
    {
        var org = GetOrganization(itemId) ?? throw new ItemNotFoundException("Organization not found");
        return GetOrganizationProxy(org.ServiceId).GetPasswordPolicy();
    }

    public bool CheckPhoneNumberIsInUse(int itemId, string phoneNumber, string userSamAccountName = null)
    {
        var org = GetOrganization(itemId) ?? throw new ItemNotFoundException("Organization not found");
        return GetOrganizationProxy(org.ServiceId).CheckPhoneNumberIsInUse(phoneNumber, userSamAccountName);
    }

    public void EnableUser(Organization org, ExchangeAccount account)
    {
        GetOrganizationProxy(org.ServiceId).EnableUser(account.AccountName, org.OrganizationId);
    }

    public void EnableUser(int itemId, string accountName)
    {
        var org = GetOrganization(itemId) ?? throw new ItemNotFoundException("Organization not found");
        GetOrganizationProxy(org.ServiceId).EnableUser(accountName, org.OrganizationId);
    }

    public void DisableUser(Organization org, ExchangeAccount account)
    {
        GetOrganizationProxy(org.ServiceId).DisableUser(account.AccountName, org.OrganizationId);
    }

    public void DisableUser(int itemId, string accountName)
    {
        var org = GetOrganization(itemId) ?? throw new ItemNotFoundException("Organization not found");
        GetOrganizationProxy(org.ServiceId).DisableUser(accountName, org.OrganizationId);
    }

    public int SetUserPasswordNeverExpires(int itemId, int accountId, bool passwordNeverExpires)
    {
        var org = GetOrganization(itemId);
        var account = org == null ? null : GetAccount(itemId, accountId);
        if (account == null)
            return -1;
        GetOrganizationProxy(org.ServiceId).SetUserPasswordNeverExpires(org.OrganizationId, account.AccountName, passwordNeverExpires);
        return 0;
    }

    private static OrganizationUser FillFromDbAccount(OrganizationUser user, OrganizationUser dbAccount)
    {
        // The directory answers for the person's details; the panel's own fields come from the
        // stored account.
        user.AccountId = dbAccount.AccountId;
        user.ItemId = dbAccount.ItemId;
        user.AccountType = dbAccount.AccountType;
        user.AccountName = dbAccount.AccountName;
        user.PrimaryEmailAddress = dbAccount.PrimaryEmailAddress;
        user.UserPrincipalName ??= dbAccount.UserPrincipalName;
        user.SamAccountName ??= dbAccount.SamAccountName;
        user.DisplayName ??= dbAccount.DisplayName;
        user.AzureObjectId = dbAccount.AzureObjectId;
        user.IsO365Account = dbAccount.IsO365Account;
        user.SubscriberNumber = dbAccount.SubscriberNumber;
        user.LevelId = dbAccount.LevelId;
        user.IsVIP = dbAccount.IsVIP;
        user.Color = dbAccount.Color;
        user.O365WrongAccount = dbAccount.O365WrongAccount;
        user.IsBotAdmin = dbAccount.IsBotAdmin;
        user.IsBotDebugEnabled = dbAccount.IsBotDebugEnabled;
        return user;
    }

    #endregion

    #region Domains

    public List<OrganizationDomainName> GetOrganizationDomains(int itemId, bool withLog = true)
    {
        var domains = ObjectUtils.CreateListFromDataReader<OrganizationDomainName>(_dataProvider.GetExchangeOrganizationDomains(itemId));
        if (withLog)
        {
            _taskManager.Write("Organization {0}: {1} domains", itemId.ToString(), domains.Count.ToString());
        }
        return domains;
    }

    public OrganizationDomainName GetOrganizationDomainByDomain(string domainName)
    {
        return ObjectUtils.FillObjectFromDataReader<OrganizationDomainName>(_dataProvider.GetExchangeOrganizationDomainByDomain(domainName));
    }

    public OrganizationDomainName GetOrganizationDomain(int itemId, int domainId)
    {
        return GetOrganizationDomains(itemId, false).FirstOrDefault(d => d.DomainId == domainId);
    }

    public List<OrganizationDomainName> GetOrganizationO365Domains(int itemId)
    {
        return GetOrganizationDomains(itemId, false).Where(d => d.MosDomainType != MosDomainTypes.None).ToList();
    }

    #endregion

    #region Deleted users

    public OrganizationDeletedUser GetDeletedUser(int accountId)
    {
        return ObjectUtils.FillObjectFromDataReader<OrganizationDeletedUser>(_dataProvider.GetOrganizationDeletedUser(accountId));
    }

    public void RemoveDeletedUser(int accountId)
    {
        _dataProvider.DeleteOrganizationDeletedUser(accountId);
    }

    public void RemoveRDSCollectonUsersByAccountId(int id)
    {
        _dataProvider.DeleteRDSCollectonUsersByAccount(id);
    }

    #endregion

    #region Access tokens

    public AccessToken GetAccessToken(Guid accessToken, AccessTokenTypes type)
    {
        return ObjectUtils.FillObjectFromDataReader<AccessToken>(_dataProvider.GetAccessTokenByAccessToken(accessToken, type));
    }

    public void DeleteAccessToken(Guid accessToken, AccessTokenTypes type)
    {
        _dataProvider.DeleteAccessToken(accessToken, type);
    }

    public void DeleteAllExpiredTokens()
    {
        _dataProvider.DeleteExpiredAccessTokens();
    }

    public void SetAccessTokenResponse(Guid accessToken, string response)
    {
        _dataProvider.SetAccessTokenResponseMessage(accessToken, response);
    }

    #endregion

    #region Additional groups

    public List<AdditionalGroup> GetAdditionalGroups(int userId)
    {
        var groups = new List<AdditionalGroup>();
        using (var reader = _dataProvider.GetAdditionalGroups(userId))
        {
            while (reader.Read())
            {
                groups.Add(new AdditionalGroup { GroupId = (int)reader["ID"], GroupName = (string)reader["GroupName"] });
            }
        }
        return groups;
    }

    public int AddAdditionalGroup(int userId, string groupName)
    {
        return _dataProvider.AddAdditionalGroup(userId, groupName);
    }

    public void UpdateAdditionalGroup(int groupId, string groupName)
    {
        _dataProvider.UpdateAdditionalGroup(groupId, groupName);
    }

    public void DeleteAdditionalGroup(int groupId)
    {
        _dataProvider.DeleteAdditionalGroup(groupId);
    }

    #endregion
}
