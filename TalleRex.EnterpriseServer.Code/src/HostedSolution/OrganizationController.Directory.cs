using System.Collections.Generic;
using System.Data;
using TalleRex.EnterpriseServer.Base.AutomationIntegration;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.HostedSolution.ACL;
using TalleRex.Providers.Base.HostedSolution.Import;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using Organization = TalleRex.Providers.Base.HostedSolution.Organization;
using OrganizationUser = TalleRex.Providers.Base.HostedSolution.OrganizationUser;
using ExchangeAccount = TalleRex.Providers.Base.HostedSolution.ExchangeAccount;
using ExchangeAccountType = TalleRex.Providers.Base.HostedSolution.ExchangeAccountType;
using DirectoryEntryForImportFilter = TalleRex.Providers.HostedSolution.DirectoryEntryForImportFilter;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Tasks;
using OrganizationLocation = TalleRex.EnterpriseServer.Base.HostedSolution.OrganizationLocation;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

/// <summary>Directory ACL checks, directory import, account searches and the per-organization batch actions.</summary>
public partial class OrganizationController
{
    #region Directory ACL

    public AclTestResult[] GetServiceAclIssues(int serviceId)
    {
        return GetOrganizationProxy(serviceId).GetAdAclIssues();
    }

    public void FixServiceAclIssue(int serviceId, string ouPath)
    {
        GetOrganizationProxy(serviceId).FixAdAclIssue(ouPath);
    }

    /// <summary>The ACL state of the organization's directory container and of its remote desktop collections.</summary>
    public AclTestResult CheckAclIssues(int itemId)
    {
        var org = GetOrganization(itemId);
        if (org == null)
            return null;

        return GetOrganizationProxy(org.ServiceId).GetAclIssues(org.OrganizationId, GetRdsCollectionNames(itemId));
    }

    public void FixAclIssues(int itemId)
    {
        var org = GetOrganization(itemId);
        if (org == null)
            return;

        using (_taskManager.StartTask(OrganizationTaskSource, "FIX_ACL_ISSUES", org.Name, itemId))
        {
            try
            {
                GetOrganizationProxy(org.ServiceId).FixAclIssues(org.OrganizationId, GetRdsCollectionNames(itemId));
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    private string[] GetRdsCollectionNames(int itemId)
    {
        return (_remoteDesktopServicesController.Value.GetOrganizationRdsCollections(itemId) ?? new List<Providers.Base.RemoteDesktopServices.RdsCollection>())
            .Select(c => c.Name).ToArray();
    }

    #endregion

    #region Directory import

    /// <summary>The organization's directory entries (of the location's container when one is given) not yet in the panel.</summary>
    public DirectoryEntryForImport[] GetOrgDirectoryEntriesForImport(int itemId, int locationId, DirectoryEntryForImportFilter filter)
    {
        var org = GetOrganization(itemId);
        if (org == null)
            return Array.Empty<DirectoryEntryForImport>();

        var location = locationId > 0 ? GetOrganizationLocationFast(locationId) : null;
        var entries = GetOrganizationProxy(org.ServiceId).FindOrgEntriesForImport(org.OrganizationId, location?.LocationId, GetOrganizationAccountNames(itemId));
        return FilterDirectoryEntries(entries, filter);
    }

    /// <summary>Every directory entry of the organization's service not yet in the panel.</summary>
    public DirectoryEntryForImport[] GetAllDirectoryEntriesForImport(int itemId, DirectoryEntryForImportFilter filter)
    {
        var org = GetOrganization(itemId);
        if (org == null)
            return Array.Empty<DirectoryEntryForImport>();

        var entries = GetOrganizationProxy(org.ServiceId).FindAllEntriesForImport(org.OrganizationId, GetOrganizationAccountNames(itemId));
        return FilterDirectoryEntries(entries, filter);
    }

    /// <summary>
    /// Adds the selected directory entries as accounts of the organization, with the location and service level given
    /// (0: none); returns how many were imported, or a negative code.
    /// </summary>
    public int ImportDirectoryEntries(int itemId, List<DirectoryEntryForImport> entries, int locationId, int serviceLevelId)
    {
        int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive);
        if (accountCheck < 0)
            return accountCheck;

        var org = GetOrganization(itemId);
        if (org == null)
            return -1;

        using (_taskManager.StartTask(OrganizationTaskSource, "IMPORT_DIRECTORY_ENTRIES", org.Name, itemId))
        {
            int imported = 0;
            foreach (var entry in entries ?? new List<DirectoryEntryForImport>())
            {
                try
                {
                    var accountId = _dataProvider.AddExchangeAccount(itemId, (int)entry.Type, entry.AccountName, entry.DisplayName,
                        entry.PrimaryEmailAddress, null, false, null, entry.AccountName, 0, null, null, null, null);
                    if (entry.EmailAddresses != null)
                    {
                        foreach (var address in entry.EmailAddresses.Where(a => !string.IsNullOrEmpty(a)))
                            _dataProvider.AddExchangeAccountEmailAddress(accountId, address);
                    }
                    if (locationId > 0)
                        _dataProvider.SetExchangeAccountLocationId(accountId, locationId);
                    if (serviceLevelId > 0)
                        _dataProvider.UpdateExchangeAccountServiceLevelSettings(accountId, serviceLevelId);
                    imported++;
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex, $"'{entry.DisplayName}' was not imported");
                }
            }
            return imported;
        }
    }

    private string[] GetOrganizationAccountNames(int itemId)
    {
        return GetOrganizationAccounts(itemId).Select(a => a.AccountName).Where(n => !string.IsNullOrEmpty(n)).ToArray();
    }

    private static DirectoryEntryForImport[] FilterDirectoryEntries(IEnumerable<DirectoryEntryForImport> entries, DirectoryEntryForImportFilter filter)
    {
        return (entries ?? Enumerable.Empty<DirectoryEntryForImport>()).Where(e => filter switch
        {
            DirectoryEntryForImportFilter.UserAndMailboxes => e.Type == ExchangeAccountType.User || e.Type == ExchangeAccountType.Mailbox,
            DirectoryEntryForImportFilter.Mailboxes => e.Type == ExchangeAccountType.Mailbox,
            DirectoryEntryForImportFilter.Groups => e.Type == ExchangeAccountType.SecurityGroup,
            DirectoryEntryForImportFilter.DistributionLists => e.Type == ExchangeAccountType.DistributionList,
            DirectoryEntryForImportFilter.Contacts => e.Type == ExchangeAccountType.Contact,
            _ => e.Type != ExchangeAccountType.Contact
        }).ToArray();
    }

    #endregion

    #region Account searches and flags

    /// <summary>The organization's users and mailboxes, or only its security groups.</summary>
    public List<ExchangeAccount> SearchOrganizationAccounts(int itemId, string filterColumn, string filterValue, string sortColumn, bool includeOnlySecurityGroups)
    {
        var reader = includeOnlySecurityGroups
            ? _dataProvider.SearchExchangeAccountsByTypes(_securityContext.User.UserId, itemId,
                ToAccountTypesParameter(new[] { ExchangeAccountType.SecurityGroup, ExchangeAccountType.DefaultSecurityGroup }), filterColumn, filterValue, sortColumn)
            : _dataProvider.SearchOrganizationAccounts(_securityContext.User.UserId, itemId, filterColumn, filterValue, sortColumn, true);
        return ObjectUtils.CreateListFromDataReader<ExchangeAccount>(reader);
    }

    public ExchangeAccountType GetExchangeAccountTypeByEmail(int itemId, string emailAddress)
    {
        var account = ObjectUtils.FillObjectFromDataReader<ExchangeAccount>(_dataProvider.GetExchangeAccountByEmail(itemId, emailAddress));
        return account?.AccountType ?? ExchangeAccountType.Undefined;
    }

    /// <summary>Keeps the account's service level and sets its VIP flag.</summary>
    public Task SetOrganizationUserIsVip(int itemId, int accountId, bool isVip)
    {
        var account = GetAccountById(accountId);
        if (account == null || account.ItemId != itemId)
            return Task.CompletedTask;

        _dataProvider.UpdateExchangeAccountServiceLevelSettings(accountId, account.LevelId, isVip);
        return Task.CompletedTask;
    }

    public List<ArchiveWizardOrg> GetOrgsWithArchiving(int storageSpaceId, string filter, string sort)
    {
        return _dataProvider.GetArchiveWizardOrgs(storageSpaceId, filter, sort);
    }

    #endregion

    #region Batch actions

    /// <summary>Calls the action with (organization item id, owner user id, package id) for each organization in the user's spaces.</summary>
    public void ProcessActionForAllOrganizations(int userId, Action<int, int, int> action)
    {
        foreach (var package in _packageController.Value.GetMyPackages(userId))
        {
            foreach (var org in _exchangeServerController.Value.GetExchangeOrganizations(package.PackageId, true))
                action(org.Id, package.UserId, org.PackageId);
        }
    }

    public void SetLocationForMultipleAccountsBackground(int itemId, List<int> accountsIds, int locationId, int createdBy)
    {
        BackgroundController.Start<IOrganizationController>(x => x.SetLocationForMultipleAccountsBackgroundTask(itemId, accountsIds, locationId, createdBy));
    }

    /// <summary>Sets the location of each account; one account's failure is logged and the rest go on.</summary>
    public void SetLocationForMultipleAccountsBackgroundTask(int itemId, List<int> accountsIds, int locationId, int createdBy)
    {
        using (_taskManager.StartTask(OrganizationTaskSource, "SET_LOCATION_FOR_MULTIPLE_ACCOUNTS", itemId))
        {
            _taskManager.WriteParameter("CreatedBy", createdBy);
            _taskManager.WriteParameter("LocationId", locationId);
            foreach (var accountId in accountsIds ?? new List<int>())
            {
                try
                {
                    _dataProvider.SetExchangeAccountLocationId(accountId, locationId);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex, $"Location of account {accountId} was not set");
                }
            }
        }
    }

    public void UpdateActiveUsersOrgLocationInfoBackgroundTask(int itemId, OrganizationLocation location, OrganizationLocation oldLocation)
    {
        BackgroundController.Start<IOrganizationController>(x => x.UpdateActiveUsersOrgLocationInfo(itemId, location, oldLocation, "UPDATE_USERS_LOCATION_INFO"));
    }

    #endregion

    #region Directory users

    /// <summary>The users with their last directory logon and password change (matched by account name, else user principal name).</summary>
    public OrganizationUserExtra[] PopulateOrganizationUsersByLastLoginDate(Organization organization, List<OrganizationUser> organizationUsers)
    {
        var lastLogons = GetOrganizationProxy(organization.ServiceId).GetOrganizationUserLastLogons(organization.OrganizationId) ?? new List<UserWithLastLogonDate>();

        return (organizationUsers ?? new List<OrganizationUser>()).Select(user =>
        {
            var extra = ToOrganizationUserExtra(user);
            var logon = lastLogons.FirstOrDefault(l => string.Equals(l.AccountName, user.AccountName, StringComparison.OrdinalIgnoreCase))
                ?? lastLogons.FirstOrDefault(l => !string.IsNullOrEmpty(user.UserPrincipalName) && string.Equals(l.UserPrincipalName, user.UserPrincipalName, StringComparison.OrdinalIgnoreCase));
            if (logon != null)
            {
                extra.LastLoginTime = logon.LastLogon;
                extra.PasswordLastSet = logon.PasswordLastSet;
            }
            return extra;
        }).ToArray();
    }

    /// <summary>Deletes the account from the directory container (organizational unit) given, on that organization service.</summary>
    public void DeleteUserInOU(int orgServiceId, string accountName, string ou)
    {
        GetOrganizationProxy(orgServiceId).DeleteUser(accountName, ou);
    }

    /// <summary>The user's values under the same names on the report's extended user.</summary>
    private static OrganizationUserExtra ToOrganizationUserExtra(OrganizationUser user)
    {
        var extra = new OrganizationUserExtra();
        var targetProperties = typeof(OrganizationUserExtra).GetProperties().Where(p => p.CanWrite).ToDictionary(p => p.Name);
        foreach (var source in typeof(OrganizationUser).GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0))
        {
            if (targetProperties.TryGetValue(source.Name, out var target) && target.PropertyType.IsAssignableFrom(source.PropertyType))
                target.SetValue(extra, source.GetValue(user));
        }
        return extra;
    }

    #endregion

    #region Lookups

    public List<LookupItem<int>> GetOrgUsersLookup(int orgId)
    {
        return GetOrganizationUsers(orgId).Select(u => new LookupItem<int> { Id = u.AccountId, Name = u.DisplayName }).ToList();
    }

    public List<LookupItem<string>> GetOrgDomainsLookup(int orgId)
    {
        return GetOrganizationDomains(orgId, false).Select(d => new LookupItem<string> { Id = d.DomainName, Name = d.DomainName }).ToList();
    }

    public List<LookupItem<int>> GetDisclaimersLookup(int orgId)
    {
        return _exchangeServerController.Value.GetExchangeDisclaimers(orgId).Select(d => new LookupItem<int> { Id = d.ExchangeDisclaimerId, Name = d.DisclaimerName }).ToList();
    }

    #endregion
}
