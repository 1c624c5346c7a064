using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Threading.Tasks;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.AutomationIntegration;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.CustomFields;
using TalleRex.EnterpriseServer.Base.EmailTriage;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution.ExchangeUsersReport;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Base.ObjectAuditLog;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.PendingActiveUserRequests;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Scheduling.Models;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteAd;
using TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteApps;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.FTP;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.HostedSolution.ACL;
using TalleRex.Providers.Base.HostedSolution.AutomationIntegration;
using TalleRex.Providers.Base.HostedSolution.Import;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.OS;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.Base.Web;
using Twilio.Rest.Api.V2010.Account;
using Organization = TalleRex.Providers.Base.HostedSolution.Organization;
using OrphanedAdUser = TalleRex.EnterpriseServer.Base.HostedSolution.OrphanedAdUser;
using OrganizationAzureSecuritySettings = TalleRex.EnterpriseServer.Base.HostedSolution.OrganizationAzureSecuritySettings;
using OrganizationO365Settings = TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings;
using OrganizationO365TenantInfo = TalleRex.Providers.Base.HostedSolution.OrganizationO365TenantInfo;
using OrganizationDomainName = TalleRex.Providers.Base.HostedSolution.OrganizationDomainName;
using OrganizationUser = TalleRex.Providers.Base.HostedSolution.OrganizationUser;
using OrganizationUsersPaged = TalleRex.Providers.Base.HostedSolution.OrganizationUsersPaged;
using OrganizationUserWhenChanged = TalleRex.Providers.HostedSolution.OrganizationUserWhenChanged;
using OrganizationUserProjectionsPaged = TalleRex.Providers.Base.HostedSolution.OrganizationUserProjectionsPaged;
using OrganizationUserIncludesPaged = TalleRex.Providers.Base.HostedSolution.OrganizationUserIncludesPaged;
using OrganizationUserSummariesPaged = TalleRex.Providers.Base.HostedSolution.OrganizationUserSummariesPaged;
using UserAdvancedCriteria = TalleRex.Providers.Base.HostedSolution.UserAdvancedCriteria;
using UserSearchResult = TalleRex.Providers.Base.HostedSolution.UserSearchResult;
using UserFieldInfo = TalleRex.Providers.Base.HostedSolution.UserFieldInfo;
using OrganizationUserSummary = TalleRex.Providers.Base.HostedSolution.OrganizationUserSummary;
using OrganizationUserFacets = TalleRex.Providers.Base.HostedSolution.OrganizationUserFacets;
using ExchangeAccount = TalleRex.Providers.Base.HostedSolution.ExchangeAccount;
using ExchangeAccountType = TalleRex.Providers.Base.HostedSolution.ExchangeAccountType;
using ExchangeAccountArchive = TalleRex.Providers.Base.HostedSolution.ExchangeAccountArchive;
using ExchangeAccountsPaged = TalleRex.Providers.Base.HostedSolution.ExchangeAccountsPaged;
using ExchangeAccountsPasswordChangeRequest = TalleRex.Providers.Base.HostedSolution.ExchangeAccountsPasswordChangeRequest;
using StorageSpaceFileItem = TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpaceFileItem;
using OrganizationDeletedUser = TalleRex.Providers.Base.HostedSolution.OrganizationDeletedUser;
using OrganizationDeletedUsersPaged = TalleRex.Providers.Base.HostedSolution.OrganizationDeletedUsersPaged;
using PasswordPolicyResult = TalleRex.Providers.ResultObjects.PasswordPolicyResult;
using DirectoryEntryForImportFilter = TalleRex.Providers.HostedSolution.DirectoryEntryForImportFilter;
using SyncGroupWithO365Result = TalleRex.Providers.Base.MicrosoftOnlineServices.SyncGroupWithO365Result;
using PasswordResetState = TalleRex.EnterpriseServer.Base.Users.PasswordResetState;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using OrganizationLocation = TalleRex.EnterpriseServer.Base.HostedSolution.OrganizationLocation;
using ServiceLevel = TalleRex.EnterpriseServer.Base.HostedSolution.ServiceLevel;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using ItemNotFoundException = System.Management.Automation.ItemNotFoundException;
using TalleRex.EnterpriseServer.Code.FtpServers;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.OrganizationTasks;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

// IOrganizationController (session 15): the paged user lists, searches and reports on the stored accounts, the
// create/delete user tasks, and the members whose store or service call exists nowhere (they refuse, as FinishA2 does).
public partial class OrganizationController
{
    // Rests on: IDataProvider.GetExchangeAccountsPaged (018 procedure: userStatus as @UserStatus) over the user account
    // types; organizationUserIds narrows the page to those account ids; the OneDrive flags and userStatusParam have no
    // store or call to reach.
    public Task<OrganizationUsersPaged> GetOrganizationUsersPaged(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int organizationLocationId = -1, bool isNeedGetOneDriveInfo = false, bool isNeedOneDriveItemsNumber = false, int userStatus = 0, string[] organizationUserIds = null, string userStatusParam = "")
    {
        var ds = _dataProvider.GetExchangeAccountsPaged(_securityContext.User.UserId, itemId, ToAccountTypesParameter(OrganizationUserAccountTypes),
            filterColumn, filterValue, sortColumn, startRow, maximumRows, false, organizationLocationId, userStatus);
        var users = new List<OrganizationUser>();
        ObjectUtils.FillCollectionFromDataView(users, ds.Tables[1].DefaultView);
        if (organizationUserIds != null && organizationUserIds.Length > 0)
            users = users.Where(u => organizationUserIds.Contains(u.AccountId.ToString(global::System.Globalization.CultureInfo.InvariantCulture))).ToList();
        return Task.FromResult(new OrganizationUsersPaged { RecordsCount = (int)ds.Tables[0].Rows[0][0], PageUsers = users.ToArray() });
    }

    // Rests on: GetOrganizationUsersPaged; jobTitle and department (when given) keep the page's users whose directory
    // values match.
    public async Task<OrganizationUsersPaged> GetOrganizationUsersPagedSimple(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, string jobTitle, string department, int organizationLocationId = -1, bool isNeedGetOneDriveInfo = false, bool isNeedOneDriveItemsNumber = false, int userStatus = 0, string[] organizationUserIds = null, string userStatusParam = "")
    {
        var page = await GetOrganizationUsersPaged(itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows, organizationLocationId, isNeedGetOneDriveInfo, isNeedOneDriveItemsNumber, userStatus, organizationUserIds, userStatusParam);
        if (string.IsNullOrEmpty(jobTitle) && string.IsNullOrEmpty(department))
            return page;
        var org = GetOrganization(itemId);
        if (org == null || page.PageUsers.Length == 0)
            return page;
        var directory = (GetOrganizationProxy(org.ServiceId).GetUsersGeneralSettings(page.PageUsers.Select(u => u.AccountName).ToArray(), org.OrganizationId) ?? Array.Empty<OrganizationUser>())
            .Where(u => u != null && (string.IsNullOrEmpty(jobTitle) || string.Equals(u.JobTitle, jobTitle, StringComparison.OrdinalIgnoreCase))
                && (string.IsNullOrEmpty(department) || string.Equals(u.Department, department, StringComparison.OrdinalIgnoreCase)))
            .Select(u => u.AccountName).ToHashSet(StringComparer.OrdinalIgnoreCase);
        page.PageUsers = page.PageUsers.Where(u => directory.Contains(u.AccountName)).ToArray();
        return page;
    }

    // Rests on: GetOrganizationUsersPagedSimple; include names parts no model member carries.
    public Task<OrganizationUsersPaged> GetOrganizationUsersPagedUnified(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int organizationLocationId, int userStatus, string[] organizationUserIds, string userStatusParam, string jobTitle, string department, string[] include)
    {
        return GetOrganizationUsersPagedSimple(itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows, jobTitle, department, organizationLocationId, false, false, userStatus, organizationUserIds, userStatusParam);
    }

    // The summary, facet, projection and include models (013) hold no members any caller reads, so these members answer
    // the model itself once the organization is found; unknown organizations throw as GetUserGeneralSettingsWithErrors.
    private Organization OrganizationOrThrow(int itemId) => GetOrganization(itemId) ?? throw new ItemNotFoundException("Organization not found");

    public Task<OrganizationUserSummariesPaged> GetOrganizationUserSummariesPaged(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int organizationLocationId = -1, int userStatus = 0, string[] organizationUserIds = null, string userStatusParam = "")
    {
        OrganizationOrThrow(itemId);
        return Task.FromResult(new OrganizationUserSummariesPaged());
    }

    public Task<OrganizationUserFacets> GetUserFacets(int itemId, int organizationLocationId, string[] facets)
    {
        OrganizationOrThrow(itemId);
        return Task.FromResult(new OrganizationUserFacets());
    }

    public Task<OrganizationUserSummariesPaged> GetOrganizationUserSummariesByIds(int itemId, int[] accountIds)
    {
        OrganizationOrThrow(itemId);
        return Task.FromResult(new OrganizationUserSummariesPaged());
    }

    // Rests on: OrganizationUserSummary's one member (ItemId): one summary per stored account of those names.
    public OrganizationUserSummary[] GetOrganizationUserSummariesByUpns(string[] userPrincipalNames)
    {
        return (userPrincipalNames ?? Array.Empty<string>())
            .Select(GetAccountByUserPrincipalName)
            .Where(a => a != null)
            .Select(a => new OrganizationUserSummary { ItemId = a.ItemId })
            .ToArray();
    }

    public Task<OrganizationUserProjectionsPaged> GetOrganizationUserProjectionsPaged(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int organizationLocationId, string[] fields, bool expandManager)
    {
        OrganizationOrThrow(itemId);
        return Task.FromResult(new OrganizationUserProjectionsPaged());
    }

    public Task<OrganizationUserSummariesPaged> GetOrganizationUserSummariesByCriteria(int itemId, int organizationLocationId, UserAdvancedCriteria criteria, int startRow, int maximumRows)
    {
        OrganizationOrThrow(itemId);
        return Task.FromResult(new OrganizationUserSummariesPaged());
    }

    public Task<OrganizationUserSummariesPaged> GetOrganizationUserSummariesAcrossOrgs(int[] orgItemIds, UserAdvancedCriteria criteria, int startRow, int maximumRows)
    {
        foreach (var id in orgItemIds ?? Array.Empty<int>())
            OrganizationOrThrow(id);
        return Task.FromResult(new OrganizationUserSummariesPaged());
    }

    public Task<OrganizationUserIncludesPaged> GetOrganizationUserSummariesWithIncludes(int itemId, int organizationLocationId, string[] include, int startRow, int maximumRows)
    {
        OrganizationOrThrow(itemId);
        return Task.FromResult(new OrganizationUserIncludesPaged());
    }

    public UserFieldInfo[] GetUserFieldCatalog() => UserSearch.UserFieldCatalog.Describe();

    /// <summary>
    /// The stored users of the organizations as UserSearchEngine reports them: the directory's snapshot is read (agent
    /// GetUsersGeneralSettings) only when a field, criterion or the sort needs it, then filtered, sorted and paged by the
    /// opaque cursor, each row projected to the asked fields (UserFieldCatalog's defaults when none).
    /// </summary>
    // Rests on: the first-commit UserSearch engine and catalog; licence assignments are read by no call the layer has, so
    // rows carry none (a licence criterion then matches no row, as the engine says for rows without a licence set).
    public Task<UserSearchResult> SearchUsers(int[] orgItemIds, UserAdvancedCriteria criteria, string[] fields, string[] include, string sort, string cursor, int pageSize)
    {
        var watch = global::System.Diagnostics.Stopwatch.StartNew();
        var definitions = UserSearch.UserFieldCatalog.Resolve(fields, out var unknown);
        bool needDirectory = UserSearch.UserFieldCatalog.NeedsDirectory(definitions, criteria, sort);
        var readAt = DateTime.UtcNow;
        var rows = new List<UserSearch.UserSearchRow>();
        int withDirectory = 0;
        foreach (var itemId in (orgItemIds ?? Array.Empty<int>()).Distinct())
        {
            var org = GetOrganization(itemId);
            if (org == null)
                continue;
            var users = ReadOrganizationUsers<OrganizationUser>(itemId, null, -1);
            var byName = users.Where(u => !string.IsNullOrEmpty(u.AccountName)).GroupBy(u => u.AccountName, StringComparer.OrdinalIgnoreCase).ToDictionary(g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase);
            var directory = new Dictionary<string, OrganizationUser>(StringComparer.OrdinalIgnoreCase);
            if (needDirectory && byName.Count > 0)
            {
                foreach (var d in GetOrganizationProxy(org.ServiceId).GetUsersGeneralSettings(byName.Keys.ToArray(), org.OrganizationId) ?? Array.Empty<OrganizationUser>())
                    if (d?.AccountName != null)
                        directory[d.AccountName] = d;
            }
            foreach (var user in users)
            {
                var row = new UserSearch.UserSearchRow { User = user };
                if (user.AccountName != null && directory.TryGetValue(user.AccountName, out var d))
                {
                    if (d.Manager?.AccountName != null && byName.TryGetValue(d.Manager.AccountName, out var manager))
                    {
                        d.Manager = manager;
                        row.Manager = manager;
                    }
                    row.Directory = UserSearch.UserDirectoryData.FromUser(itemId, d, readAt);
                    withDirectory++;
                }
                rows.Add(row);
            }
        }

        var filtered = UserSearch.UserSearchEngine.Filter(rows, criteria).ToList();
        var page = UserSearch.UserSearchEngine.Page(filtered, sort, cursor, pageSize, out var nextCursor, out var error);
        if (error != null)
            throw new ArgumentException(error, nameof(cursor));
        return Task.FromResult(new UserSearchResult
        {
            TotalCount = filtered.Count,
            Rows = page.Select(r => UserSearch.UserSearchEngine.Project(r, definitions)).ToArray(),
            NextCursor = nextCursor,
            Meta = new UserQueryMeta
            {
                DataSource = needDirectory ? "directory" : "database",
                DirectoryDataAsOf = needDirectory ? readAt : null,
                UsersWithDirectoryData = withDirectory,
                UsersWithoutDirectoryData = needDirectory ? rows.Count - withDirectory : 0,
                ElapsedMs = watch.ElapsedMilliseconds,
                NotFound = unknown,
            },
        });
    }

    // Rests on: ToOrganizationUserExtra over the stored users (ReadOrganizationUsers).
    public OrganizationUserExtra[] GetOrganizationUsersExtra(int itemId)
    {
        return ReadOrganizationUsers<OrganizationUser>(itemId, null, -1).Select(ToOrganizationUserExtra).ToArray();
    }

    // Rests on: GetOrganizationUsersExtra; the Microsoft 365 parts (mailbox statistics/usage, OneDrive, strong
    // authentication, e-mail security, app usage, devices) are read by no call the layer has, so they stay empty.
    public Task<OrganizationUsersReportData> GetUsersListReportData(int itemId, List<InitialUserData> initialUsersData = null, ConcurrentDictionary<int, InitialOrganizationData> initialOrganizationsData = null, OrganizationUserExtra[] users = null, bool skipFolderStats = false, bool bypassFolderStatsCache = false)
    {
        return Task.FromResult(new OrganizationUsersReportData { Users = users ?? GetOrganizationUsersExtra(itemId) });
    }

    // Rests on: GetUsersListFile and IFilesController.UpdateFileBinaryContent (the file in the space's folder).
    public async Task GenerateUsersListReport(int itemId, int packageId, string directory, string file)
    {
        var content = await GetUsersListFile(itemId) ?? throw new InvalidOperationException("The users list could not be built.");
        var path = string.IsNullOrEmpty(directory) ? file : directory.TrimEnd('\\', '/') + "\\" + file;
        _filesController.Value.CreateFile(packageId, false, path);
        _filesController.Value.UpdateFileBinaryContent(packageId, false, path, content);
    }

    // Rests on: the one-sheet layout UsersListFile gives the other user lists (here name, account, path, last logon, created).
    public byte[] GenerateOrphanedAdUsersExcelReport(IEnumerable<OrphanedAdUser> orphanedAdUsers)
    {
        var columns = new[] { "Display Name", "Account", "User Principal Name", "Path", "Last Logon", "Created" }
            .Select(n => new Reports.ExcelSheetColumn { Name = n, Width = 40 }).ToList();
        foreach (var user in (orphanedAdUsers ?? Enumerable.Empty<OrphanedAdUser>()).OrderBy(u => u.DisplayName, StringComparer.OrdinalIgnoreCase))
            AddReportRow(columns, user.DisplayName, user.AccountName, user.UserPrincipalName, user.Path, user.LastLogonStr, user.CreatedDateTimeStr);
        var generator = new Reports.ExcelReportGenerator(new[] { new Reports.ExcelSheetReportData { Name = "Orphaned AD users", Columns = columns } });
        return generator.Generate().ToArray();
    }

    /// <summary>Runs the create-user task's mailbox part (IExchangeServerController.CreateMailboxTask) and sends the welcome letter.</summary>
    // Rests on: the portal's CreateUserTaskExecuteDataModel (IsMailboxUser, IsSendWelcomeUserLetter, SendWelcomeUserEmail)
    // and SendSummaryLetter; the other parts of the model have no member here to carry them out.
    public Task CreateUserTaskExecute(CreateUserTaskExecuteDataModel data)
    {
        if (data.IsMailboxUser)
        {
            int result = _exchangeServerController.Value.CreateMailboxTask(data);
            if (result < 0)
                throw new InvalidOperationException("The mailbox was not created: " + result);
        }
        if (data.IsSendWelcomeUserLetter && !string.IsNullOrEmpty(data.SendWelcomeUserEmail))
            SendSummaryLetter(data.ItemId, data.AccountId, false, data.SendWelcomeUserEmail, null);
        return Task.CompletedTask;
    }

    // Rests on: DeleteUser with the model's LeaveO365User and DeleteFromRemoteAd; archives, forwards, personal folder and
    // OneDrive options have no member here to carry them out.
    public Task DeleteUserTaskExecute(DeleteUserTaskExecuteDataModel data)
    {
        int result = DeleteUser(data.ItemId, data.AccountId, data.LeaveO365User, data.DeleteFromRemoteAd);
        if (result < 0)
            throw new InvalidOperationException("The user was not deleted: " + result);
        return Task.CompletedTask;
    }

    // Rests on: GetExchangeAccountArchives; no line gives the "additional checking".
    public List<ExchangeAccountArchive> GetExchangeAccountArchivesWithAdditionalChecking(int itemId, int accountId)
    {
        return GetExchangeAccountArchives(itemId, accountId);
    }

    // Rests on: as GetExchangeAccountDisplayName, UpdateSecurityComplianceMfaStateForUserInternal with the caller's checks.
    public void UpdateSecurityComplianceMfaStateForUser(int itemId, int accountId)
    {
        if (CheckOrganizationDomainChange(itemId, out _) < 0)
            throw new UnauthorizedAccessException("Access denied");
        UpdateSecurityComplianceMfaStateForUserInternal(itemId, accountId);
    }

    /// <summary>The two-factor code delivered by the chosen (else the account's own) provider: by e-mail or by SMS.</summary>
    // Rests on: TwoFactorProvider's EmailCode/SmsCode, the account found by user principal name, SendSms and the mail
    // helper (the owner's PeerTwoFactorCodeLetter template is for panel users; a plain message carries the code).
    public TwoFactorSendingResult SendTwoFactorCode(string login, string code, TwoFactorProvider selectedProvider = TwoFactorProvider.Undefined)
    {
        var account = GetAccountByUserPrincipalName(login) ?? throw new ItemNotFoundException("Account not found");
        var provider = selectedProvider != TwoFactorProvider.Undefined ? selectedProvider
            : Enum.TryParse<TwoFactorProvider>(account.TwoFactorProvider, true, out var own) ? own : TwoFactorProvider.EmailCode;
        var user = GetUserGeneralSettings(account.ItemId, account.AccountId) ?? account;
        switch (provider)
        {
            case TwoFactorProvider.SmsCode:
                if (string.IsNullOrEmpty(user.MobilePhone))
                    throw new ArgumentException("The account has no mobile phone number.", nameof(login));
                SendSms(user.MobilePhone, code, user.Country);
                break;
            case TwoFactorProvider.EmailCode:
                var to = !string.IsNullOrEmpty(user.ExternalEmail) ? user.ExternalEmail : account.PrimaryEmailAddress;
                var owner = GetOrganizationOwner(account.ItemId) ?? throw new ItemNotFoundException("Organization not found");
                _mailHelper.Value.SendMessage(owner.Email, to, null, "Verification code", code, null, global::System.Net.Mail.MailPriority.Normal, false);
                break;
            default:
                throw new NotSupportedException("The two-factor provider " + provider + " receives no code.");
        }
        return new TwoFactorSendingResult { OrgItemId = account.ItemId, AccountId = account.AccountId, Provider = provider, Code = code };
    }

    /// <summary>
    /// The accounts among tmpAccounts that a permission of one of the organization's cloud folders names (by account
    /// name, user principal name or account id; a group counts as itself).
    /// </summary>
    // Rests on: ICynedexCloudFoldersController.GetEnterpriseFolders/GetFolderPermissions; ExchangeAccount carries no
    // permission field, so "with permissions" narrows the list (the portal's user selector in permission mode).
    public List<ExchangeAccount> GetAccountsWithPermissions(List<ExchangeAccount> tmpAccounts, int itemId)
    {
        var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        var ids = new HashSet<int>();
        foreach (var folder in _cynedexCloudFoldersController.Value.GetEnterpriseFolders(itemId) ?? Array.Empty<TalleRex.Providers.Base.OS.SystemFile>())
        {
            foreach (var permission in _cynedexCloudFoldersController.Value.GetFolderPermissions(itemId, folder.Name, true)?.Permissions ?? Array.Empty<ESPermission>())
            {
                if (!string.IsNullOrEmpty(permission.Account))
                    names.Add(GetAccountName(permission.Account));
                if (!string.IsNullOrEmpty(permission.UserPrincipalName))
                    names.Add(permission.UserPrincipalName);
                if (permission.UserAccointId.HasValue)
                    ids.Add(permission.UserAccointId.Value);
                if (permission.GroupAccountId.HasValue)
                    ids.Add(permission.GroupAccountId.Value);
            }
        }
        return (tmpAccounts ?? new List<ExchangeAccount>())
            .Where(a => ids.Contains(a.AccountId) || (a.AccountName != null && names.Contains(a.AccountName)) || (a.UserPrincipalName != null && names.Contains(a.UserPrincipalName)))
            .ToList();
    }

    public List<ExchangeAccount> SearchOrganizationAccountsWithFoldersPermissions(int itemId, string filterColumn, string filterValue, string sortColumn, bool includeOnlySecurityGroups)
    {
        return GetAccountsWithPermissions(SearchOrganizationAccounts(itemId, filterColumn, filterValue, sortColumn, includeOnlySecurityGroups), itemId);
    }

    /// <summary>
    /// The given users with the directory's extra data (one batch call per organization service: the agent's
    /// GetOrganizationUsersWithExtraData), their stored panel fields kept (FillFromDbAccount).
    /// </summary>
    // Rests on: InitialUserData (user, organization id, service ids) as BotController.9 builds it; organizationServiceId,
    // when given, limits the batch to that service. The folder statistics have no call to read them, so
    // addFolderStatsInfo adds nothing; no shared state is written, so lockingOperations is not needed.
    public OrganizationUserExtra[] GetOrganizationUsersExtraOptimized(int exchangeServiceId, int organizationServiceId, List<InitialUserData> initialUsersData, ConcurrentDictionary<int, InitialOrganizationData> initialOrganizationsData, LockingOperations lockingOperations, bool addFolderStatsInfo = true)
    {
        var result = new List<OrganizationUserExtra>();
        var users = (initialUsersData ?? new List<InitialUserData>())
            .Where(u => u?.User != null && (organizationServiceId <= 0 || u.OrganizationServiceId == organizationServiceId));
        foreach (var service in users.GroupBy(u => u.OrganizationServiceId))
        {
            var request = service.Select(u => new UserWithOrganizationId { AccountName = u.User.AccountName, OrganizationId = u.OrganizationId }).ToArray();
            var directory = (GetOrganizationProxy(service.Key).GetOrganizationUsersWithExtraData(request) ?? Array.Empty<OrganizationUser>())
                .Where(d => d?.AccountName != null)
                .GroupBy(d => d.AccountName, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase);
            foreach (var u in service)
                result.Add(ToOrganizationUserExtra(u.User.AccountName != null && directory.TryGetValue(u.User.AccountName, out var d) ? FillFromDbAccount(d, u.User) : u.User));
        }
        return result.ToArray();
    }

    /// <summary>
    /// The directory users of the organization (every organization of the user's spaces when itemId is 0) that no panel
    /// account holds, with their last logon and creation time where the directory gives them.
    /// </summary>
    // Rests on: the agent's FindOrgEntriesForImport (entries not among the excluded panel account names, as the import
    // screens use it) of type User, and GetOrganizationUserLastLogons for the times.
    public OrphanedAdUser[] GetOrphanedAdUsers(int itemId, int userId)
    {
        var orgs = itemId > 0
            ? new[] { GetOrganization(itemId) }.Where(o => o != null).ToList()
            : (_packageController.Value.GetPackages(userId) ?? new List<PackageInfo>()).SelectMany(p => GetOrganizations(p.PackageId, false) ?? new List<Organization>()).ToList();
        var result = new List<OrphanedAdUser>();
        foreach (var org in orgs.GroupBy(o => o.Id).Select(g => g.First()))
        {
            var proxy = GetOrganizationProxy(org.ServiceId);
            var logons = (proxy.GetOrganizationUserLastLogons(org.OrganizationId) ?? new List<UserWithLastLogonDate>())
                .Where(l => l?.AccountName != null).GroupBy(l => l.AccountName, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase);
            foreach (var entry in proxy.FindOrgEntriesForImport(org.OrganizationId, null, GetOrganizationAccountNames(org.Id)) ?? new List<DirectoryEntryForImport>())
            {
                if (entry == null || entry.Type != ExchangeAccountType.User)
                    continue;
                logons.TryGetValue(entry.AccountName ?? string.Empty, out var logon);
                result.Add(new OrphanedAdUser
                {
                    DisplayName = entry.DisplayName,
                    AccountName = entry.AccountName,
                    UserPrincipalName = entry.UserPrincipalName,
                    Path = entry.Path,
                    PathOrigin = entry.Path,
                    LastLogon = logon == null || logon.LastLogon == default ? null : new DateTimeOffset(DateTime.SpecifyKind(logon.LastLogon, DateTimeKind.Utc)),
                    CreatedDateTime = logon == null || logon.WhenCreated == default ? null : new DateTimeOffset(DateTime.SpecifyKind(logon.WhenCreated, DateTimeKind.Utc)),
                });
            }
        }
        return result.ToArray();
    }

    /// <summary>The OrphanedAdUsersLetter (the signed-in user's template) with the Excel report attached, to email.</summary>
    public Task SendOrphanedUsersReport(IEnumerable<OrphanedAdUser> orphanedAdUsers, byte[] reportData, string email)
    {
        var owner = _userController.Value.GetUserInternally(_securityContext.User.UserId) ?? throw new ItemNotFoundException("User not found");
        var attachments = new List<global::System.Net.Mail.Attachment>();
        if (reportData != null)
            _mailHelper.Value.AddExcelAttachment(attachments, "OrphanedAdUsers.xlsx", reportData);
        var letter = new TalleRex.EnterpriseServer.Base.MailTemplate.Models.OrphanedAdUsersLetter { OrphanedAdUsers = (orphanedAdUsers ?? Enumerable.Empty<OrphanedAdUser>()).ToList() };
        var table = TalleRex.EnterpriseServer.Code.MailTemplate.Extensions.StatementModelExtension.GetTemplateHashtable(letter, _userController.Value, (IOrganizationController)this);
        _mailHelper.Value.SendMessageWithAttachedReport(owner, TalleRex.EnterpriseServer.Base.MailTemplate.MailTemplates.ORPHANED_AD_USERS_LETTER, email, attachments, table);
        return Task.CompletedTask;
    }

    /// <summary>
    /// An Excel list of the signed-in user's organizations whose password settings pass every given condition: a number
    /// above 0 is compared by its "IsMore" operator ("&gt;" more, "&lt;" less, as the task's options '&lt;=&lt;;&gt;=&gt;' offer
    /// them; anything else equal), a switch set to true needs the organization's switch on.
    /// </summary>
    // Rests on: 018 Migration 2132's parameter options and GetOrganizationPasswordSettings; no line says whether the
    // conditions combine, so all must hold (a filter, as the report's thresholds read).
    public byte[] GetOrganizationsListFile(int minimumlength, int maximumlength, int enforcePasswordHistory, int notificationDays, int maxPasswordAge, int minPasswordAge, bool sendPasswordChangeNotification, bool enableLockoutSettings, int accountLockoutDuration, int accountLockoutThresholdParameter, int resetAccountLockoutCounterAfter, bool enablePasswordComplexity, int uppercaseLetters, int numbers, int nonAlphanumericSymbols, string minimumlengthIsMore, string maximumlengthIsMore, string enforcePasswordHistoryIsMore, string notificationDaysIsMore, string maxPasswordAgeIsMore, string minPasswordAgeIsMore, string accountLockoutDurationIsMore, string accountLockoutThresholdIsMore, string resetAccountLockoutCounterAfterIsMore, string uppercaseLettersIsMore, string numbersIsMore, string nonAlphanumericSymbolsIsMore)
    {
        static bool Passes(int value, int threshold, string op) => threshold <= 0
            || ((op ?? string.Empty).Trim() switch { ">" => value > threshold, "<" => value < threshold, _ => value == threshold });

        var orgs = (_packageController.Value.GetPackages(_securityContext.User.UserId) ?? new List<PackageInfo>())
            .SelectMany(p => GetOrganizations(p.PackageId, false) ?? new List<Organization>())
            .GroupBy(o => o.Id).Select(g => g.First());
        var columns = new[] { "Organization", "Min length", "Max length", "History", "Max age", "Min age", "Notification days", "Lockout", "Lockout duration", "Lockout threshold", "Reset lockout after", "Complexity", "Uppercase", "Numbers", "Symbols" }
            .Select(n => new Reports.ExcelSheetColumn { Name = n, Width = 20 }).ToList();
        foreach (var org in orgs.OrderBy(o => o.Name, StringComparer.OrdinalIgnoreCase))
        {
            var s = GetOrganizationPasswordSettings(org.Id);
            if (s == null
                || !Passes(s.MinimumLength, minimumlength, minimumlengthIsMore) || !Passes(s.MaximumLength, maximumlength, maximumlengthIsMore)
                || !Passes(s.EnforcePasswordHistory, enforcePasswordHistory, enforcePasswordHistoryIsMore) || !Passes(s.NotificationDays, notificationDays, notificationDaysIsMore)
                || !Passes(s.MaxPasswordAge, maxPasswordAge, maxPasswordAgeIsMore) || !Passes(s.MinPasswordAge, minPasswordAge, minPasswordAgeIsMore)
                || !Passes(s.AccountLockoutDuration, accountLockoutDuration, accountLockoutDurationIsMore) || !Passes(s.AccountLockoutThreshold, accountLockoutThresholdParameter, accountLockoutThresholdIsMore)
                || !Passes(s.ResetAccountLockoutCounterAfter, resetAccountLockoutCounterAfter, resetAccountLockoutCounterAfterIsMore)
                || !Passes(s.UppercaseLettersCount, uppercaseLetters, uppercaseLettersIsMore) || !Passes(s.NumbersCount, numbers, numbersIsMore)
                || !Passes(s.SymbolsCount, nonAlphanumericSymbols, nonAlphanumericSymbolsIsMore)
                || (sendPasswordChangeNotification && !s.SendPasswordChangeNotification) || (enableLockoutSettings && !s.LockoutSettingsEnabled)
                || (enablePasswordComplexity && !s.PasswordComplexityEnabled))
                continue;
            string N(int v) => v.ToString(global::System.Globalization.CultureInfo.InvariantCulture);
            AddReportRow(columns, org.Name, N(s.MinimumLength), N(s.MaximumLength), N(s.EnforcePasswordHistory), N(s.MaxPasswordAge), N(s.MinPasswordAge),
                N(s.NotificationDays), s.LockoutSettingsEnabled ? "Yes" : "No", N(s.AccountLockoutDuration), N(s.AccountLockoutThreshold),
                N(s.ResetAccountLockoutCounterAfter), s.PasswordComplexityEnabled ? "Yes" : "No", N(s.UppercaseLettersCount), N(s.NumbersCount), N(s.SymbolsCount));
        }
        var generator = new Reports.ExcelReportGenerator(new[] { new Reports.ExcelSheetReportData { Name = "Organizations", Columns = columns } });
        return generator.Generate().ToArray();
    }

    /// <summary>
    /// The organization's storage-space folder of that type (in the given space, when one is given); when it has none, one
    /// is created (named after the type, no quota) in the given space or the best space of the cloud-folders group, shared
    /// with the additional accounts.
    /// </summary>
    // Rests on: CynedexCloudFoldersController.GetEnterpriseFoldersFast and ICynedexStorageSpacesController's
    // FindBestStorageSpaceService/CreateStorageSpaceFolder as CreateFolder uses them; no line names the folder or its quota.
    public Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpaceFolder GetOrCreateSpaceFolder(Organization org, int? spaceId, Providers.Base.HostedSolution.CynedexStorageSpaces.FolderType spaceFolderType, Providers.Base.HostedSolution.CynedexStorageSpaces.SharePermission[] grantAdditionalAccounts)
    {
        var existing = (_cynedexCloudFoldersController.Value.GetEnterpriseFoldersFast(org.Id, spaceFolderType) ?? new List<Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpaceFolder>())
            .FirstOrDefault(f => spaceId == null || f.StorageSpaceId == spaceId.Value);
        if (existing != null)
            return existing;

        var spaces = _serviceProvider.GetRequiredService<CynedexStorageSpaces.ICynedexStorageSpacesController>();
        int storageSpaceId;
        if (spaceId.HasValue)
            storageSpaceId = spaceId.Value;
        else
        {
            var best = spaces.FindBestStorageSpaceService(org.PackageId, ResourceGroups.EnterpriseStorage, 0, QuotaType.Soft);
            if (!best.IsSuccess)
                throw new InvalidOperationException("No storage space can hold the organization's " + spaceFolderType + " folder: " + string.Join("; ", best.ErrorCodes ?? new List<string>()));
            storageSpaceId = best.Value;
        }
        var created = spaces.CreateStorageSpaceFolder(storageSpaceId, org.OrganizationId, spaceFolderType.ToString(), 0, QuotaType.Soft,
            grantAdditionalAccounts ?? Array.Empty<Providers.Base.HostedSolution.CynedexStorageSpaces.SharePermission>(), null, org.Id, null, spaceFolderType);
        if (!created.IsSuccess)
            throw new InvalidOperationException("The organization's " + spaceFolderType + " folder was not created: " + string.Join("; ", created.ErrorCodes ?? new List<string>()));
        return spaces.GetStorageSpaceFolderById(created.Value);
    }

    /// <summary>Each organization gets its archive folder in the storage space (GetOrCreateSpaceFolder).</summary>
    public void CreateNewArchiveFolders(int spaceId, int[] orgIds)
    {
        foreach (var org in (orgIds ?? Array.Empty<int>()).Select(GetOrganization).Where(o => o != null))
            GetOrCreateSpaceFolder(org, spaceId, Providers.Base.HostedSolution.CynedexStorageSpaces.FolderType.Archive, null);
    }

    #region Refusals: no store, model field, agent or Microsoft Online call serves these

    private const string RestoreStepsMissing = "The deleted user cannot be restored step by step: OrganizationDeletedUser models none of ExchangeDeletedAccounts' saved state, and no Azure recycle-bin, OneDrive or licence-restore call exists.";
    private const string SpaceFoldersMissing = "Mailboxes cannot be exported and archive paths cannot be rewritten: no agent call exports a mailbox to a PST and no stored procedure updates an archive row.";
    private const string SchedulePolicyMissing = "The Intune sync schedule cannot be updated: no line names the task that IntuneSyncTaskParameters schedules.";

    public bool IsUserRestorableFromAzureRecycleBin(int itemId, int accountId) => throw new NotSupportedException(RestoreStepsMissing);
    public List<string> RestoreAccountRecord(int itemId, int accountId, int restoredBy) => throw new NotSupportedException(RestoreStepsMissing);
    public List<string> RestoreAdLogin(int itemId, int accountId, int restoredBy) => throw new NotSupportedException(RestoreStepsMissing);
    public List<string> RestoreGroupsRolesRdsAndFolderAccess(int itemId, int accountId, int restoredBy) => throw new NotSupportedException(RestoreStepsMissing);
    public List<string> RestoreSettingsFlagsAndOneDriveOwnership(int itemId, int accountId, int restoredBy) => throw new NotSupportedException(RestoreStepsMissing);
    public List<LicenseRestoreMatch> MatchLicensesForRestore(int itemId, int accountId) => throw new NotSupportedException(RestoreStepsMissing);
    public List<string> RestoreLicenses(int itemId, int accountId, int restoredBy, string[] selectedOfferIds, bool confirmBillableSeats) => throw new NotSupportedException(RestoreStepsMissing);
    public void RestoreUserTaskExecute(RestoreUserTaskExecuteDataModel data) => throw new NotSupportedException(RestoreStepsMissing);

    public StorageSpaceFileItem ExportMailbox(Organization organization, ExchangeAccount account, int itemId) => throw new NotSupportedException(SpaceFoldersMissing);
    public StorageSpaceFileItem ExportMailboxAsync(int itemId, string batchName, Organization org, ExchangeAccount account) => throw new NotSupportedException(SpaceFoldersMissing);
    public void RewriteArchiveFolderPaths(int spaceId, int[] orgIds) => throw new NotSupportedException(SpaceFoldersMissing);
    public void ArchiveMaintenance(ArchiveMaintenanceOptions archiveMaintenanceOptions, bool isTestMode, int organizationId) => throw new NotSupportedException(ArchiveIdMissing);
    public long? GetLocalArchiveFileSize(int itemId, string archivePath) => throw new NotSupportedException("An archive file's size cannot be read: no agent call reads files on the storage-space server.");
    public void CleanupExpiredEDiscoverySearchResults() => throw new NotSupportedException("eDiscovery search results cannot be cleaned up: no store keeps their location or expiry.");

    public void UpdateIntuneScheduleForAllOrgs(int userId) => throw new NotSupportedException(SchedulePolicyMissing);

    public void UpdateSecurityComplianceMfaStateForUserInternal(int itemId, int accountId) => throw new NotSupportedException("The MFA compliance state of a user cannot be recomputed: no Microsoft Online call reads the user's MFA registration.");
    public void DeleteTenantAdmin(int itemId, string adminPrincipalName) => throw new NotSupportedException("A tenant admin cannot be deleted: the Microsoft Online proxy has no call that deletes a user by principal name.");
    public void SetupRemoteAdMapping(int? createInRemoteAdDeviceId, int itemId, int accountId, string passwordString, List<RemoteAdUser> newRemoteAdMappedUsers, bool isRemoteAdAllowed) => throw new NotSupportedException("Remote AD mapping cannot be set up: no Windows-agent call creates or maps a remote AD user.");
    public Task<MailboxAccountsMaintenanceResult> MailboxAccountsMaintenanceAsync(DisableMailboxesOptions options) => throw new NotSupportedException("Mailbox maintenance cannot run: DisableMailboxesOptions and its report item hold no fields.");
    public ServiceLevelMissingLicense[] GetUserServiceLevelMissingLicenses(int itemId, int accountId, int levelId) => throw new NotSupportedException("A service level's missing licences cannot be found: no file maps service levels to Microsoft 365 offers.");
    public bool IsPendingActiveUserRequestsEnabled() => throw new NotSupportedException("No setting names whether pending active user requests are on.");

    #endregion
}
