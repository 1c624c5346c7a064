using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Data;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution.ExchangeUsersReport;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.PendingActiveUserRequests;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Scheduling.Models;
using IntuneAppsSyncTask = TalleRex.EnterpriseServer.Code.SchedulerTasks.IntuneAppsSyncTask;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteAd;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.FTP;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.HostedSolution.Import;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.OS;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.Base.Web;
using Twilio.Rest.Api.V2010.Account;
using Organization = TalleRex.Providers.Base.HostedSolution.Organization;
using OrphanedAdUser = TalleRex.EnterpriseServer.Base.HostedSolution.OrphanedAdUser;
using OrganizationDomainName = TalleRex.Providers.Base.HostedSolution.OrganizationDomainName;
using OrganizationUser = TalleRex.Providers.Base.HostedSolution.OrganizationUser;
using OrganizationUsersPaged = TalleRex.Providers.Base.HostedSolution.OrganizationUsersPaged;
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
using StorageSpaceFileItem = TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpaceFileItem;
using OrganizationDeletedUser = TalleRex.Providers.Base.HostedSolution.OrganizationDeletedUser;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using OrganizationLocation = TalleRex.EnterpriseServer.Base.HostedSolution.OrganizationLocation;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using ItemNotFoundException = System.Management.Automation.ItemNotFoundException;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using CultureInfo = global::System.Globalization.CultureInfo;
using static TalleRex.EnterpriseServer.Base.Scheduling.ScheduleTaskParamters;
using PendingActiveUserRequestsEntity = TalleRex.EnterpriseServer.Code.Data.Entity.Entities.PendingActiveUserRequestsEntity;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

// IOrganizationController: creating and deleting organizations, their statistics and domain checks.
public partial class OrganizationController
{
    // The resource group whose service holds the organizations (the portal's IP allocation and BotController name it).
    private const string HostedOrganizationsGroup = "Hosted Organizations";

    /// <summary>
    /// Creates the organization's unit through the space's Hosted Organizations service, records it as an item of the
    /// space and as an Exchange organization, adds its first domain and keeps the chosen service level. Returns the new
    /// item id or the negative code of a failed check.
    /// </summary>
    public int CreateOrganization(int packageId, string organizationId, string organizationName, string domainName, int? orgServiceLevelId)
    {
        int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive);
        if (accountCheck < 0)
            return accountCheck;
        int packageCheck = _securityContext.CheckPackage(packageId, DemandPackage.IsActive);
        if (packageCheck < 0)
            return packageCheck;
        if (OrganizationIdentifierExists(organizationId))
            return BusinessErrorCodes.ERROR_USER_ALREADY_EXISTS;

        int serviceId = _packageController.Value.GetPackageServiceId(packageId, HostedOrganizationsGroup);
        if (serviceId == 0)
            throw new InvalidOperationException($"Hosting space {packageId} has no {HostedOrganizationsGroup} service.");

        using (_taskManager.StartTask(OrganizationTaskSource, "CREATE_ORGANIZATION", organizationName))
        {
            try
            {
                var org = GetOrganizationProxy(serviceId).CreateOrganization(organizationId) ?? new Organization();
                org.OrganizationId = organizationId;
                org.Name = organizationName;
                org.PackageId = packageId;
                org.ServiceId = serviceId;
                org.DefaultDomain = domainName;
                int itemId = _packageController.Value.AddPackageItem(org);
                _taskManager.ItemId = itemId;
                _dataProvider.AddExchangeOrganization(itemId, organizationId);

                if (!string.IsNullOrEmpty(domainName))
                {
                    int domainResult = AddOrganizationDomain(itemId, domainName);
                    if (domainResult < 0)
                        _taskManager.Write("Domain {0} not added: {1}", domainName, domainResult.ToString());
                }
                if (orgServiceLevelId.HasValue)
                {
                    var settings = GetOrganizationGeneralSettings(itemId) ?? new OrganizationGeneralSettings();
                    settings.OrganizationServiceLevelId = orgServiceLevelId;
                    UpdateOrganizationGeneralSettings(itemId, settings);
                }
                return itemId;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// Deletes the organization: its Microsoft 365 part (users left or removed, partner relationship as asked), its
    /// Exchange organization where the space has Exchange, its stored accounts, its unit through the agent and its item.
    /// </summary>
    public int DeleteOrganization(int itemId, bool leaveUsersInO365 = false, bool removePartnerRelationship = false)
    {
        int check = CheckOrganizationDomainChange(itemId, out var org);
        if (check < 0)
            return check;

        using (_taskManager.StartTask(OrganizationTaskSource, "DELETE_ORGANIZATION", org.Name, itemId))
        {
            try
            {
                if (PackageHasGroup(org.PackageId, "MicrosoftOnlineServices"))
                {
                    var o365 = _microsoftOnlineServicesController.Value.CleanUpO365(itemId, leaveUsersInO365, removePartnerRelationship);
                    if (o365 != null && !o365.IsSuccess)
                        return -1;
                }
                if (PackageHasGroup(org.PackageId, ResourceGroups.Exchange))
                {
                    int exchangeResult = _exchangeServerController.Value.DeleteOrganization(itemId);
                    if (exchangeResult < 0)
                        return exchangeResult;
                }
                foreach (var account in GetAllOrganizationAccounts(itemId) ?? Array.Empty<ExchangeAccount>())
                    _dataProvider.DeleteExchangeAccount(itemId, account.AccountId);

                GetOrganizationProxy(org.ServiceId).DeleteOrganization(org.OrganizationId);
                using (var db = _dbContextFactory.Value.Create())
                    OrganizationDeleteCleanup.DeleteRowsBlockingOrganizationDelete(db, itemId);
                return _packageController.Value.DeletePackageItem(itemId);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public int DeleteOrganizationInDeleteCustomerScope(int itemId, bool leaveUsersInO365, bool removePartnerRelationship)
    {
        return DeleteOrganization(itemId, leaveUsersInO365, removePartnerRelationship);
    }

    /// <summary>
    /// The organization's counts and the whole space's (users and deleted users, mailboxes and journaling rules, Microsoft
    /// 365 users and domains, RDS users, servers and collections, cloud folders) against the space's quotas, its
    /// service-level quotas and its Microsoft 365 offers. No quota names the RDS collections, so their allocation stays 0.
    /// </summary>
    public OrganizationStatistics GetOrganizationStatistics(int itemId, bool withLog = false)
    {
        var org = GetOrganization(itemId, withLog);
        if (org == null)
            return null;

        var stats = _cynedexCloudFoldersController.Value.GetStatisticsByOrganization(itemId);
        AddOrganizationCounts(stats, itemId, true);
        foreach (var other in (GetOrganizations(org.PackageId, true) ?? new List<Organization>()).Where(o => o.Id != itemId))
            AddOrganizationCounts(stats, other.Id, false);

        var cntx = _packageController.Value.GetPackageContext(org.PackageId);
        stats.AllocatedUsers = QuotaAllocated(cntx, "HostedSolution.Users");
        stats.AllocatedDeletedUsers = QuotaAllocated(cntx, "HostedSolution.DeletedUsers");
        stats.AllocatedO365Users = QuotaAllocated(cntx, "Mos.Office365Users");
        stats.AllocatedO365Domains = QuotaAllocated(cntx, "Mos.Office365Domains");
        stats.AllocatedRdsUsers = QuotaAllocated(cntx, Quotas.RDS_USERS);
        stats.AllocatedRdsServers = QuotaAllocated(cntx, "RDS.Servers");
        stats.AllocatedEnterpriseStoragePersonalFoldersSpaces = QuotaAllocated(cntx, "EnterpriseStorage.PersonalFoldersDiskStorageSpace");
        stats.AllocatedMailboxes = QuotaAllocated(cntx, Quotas.EXCHANGE2007_MAILBOXES);
        stats.AllocatedDiskSpace = QuotaAllocated(cntx, "Exchange2007.DiskSpace");
        stats.AllocatedPublicFolders = QuotaAllocated(cntx, "Exchange2007.PublicFolders");
        stats.AllocatedSharedMailboxes = QuotaAllocated(cntx, "Exchange2013.SharedMailboxes");
        stats.AllocatedResourceMailboxes = QuotaAllocated(cntx, "Exchange2013.ResourceMailboxes");
        stats.AllocatedJournalingRules = QuotaAllocated(cntx, "Exchange2013.JournalingRulesUsers");
        if (cntx?.Quotas != null)
        {
            if (cntx.Quotas.TryGetValue("EnterpriseStorage.PersonalFoldersDiskStorageSpace", out var personalSpace))
                stats.UsedEnterpriseStoragePersonalFoldersSpaces = personalSpace.QuotaUsedValue;
            foreach (var quota in cntx.Quotas.Where(q => q.Key.StartsWith("ServiceLevel.", StringComparison.Ordinal)))
                stats.ServiceLevels.Add(quota.Value);
            stats.O365Offers = _microsoftOnlineServicesController.Value.GetO365OffersQuotas(cntx, itemId);
        }
        if (withLog)
            _taskManager.Write("Organization {0}: {1} users", itemId.ToString(), stats.CreatedUsersCurrentOrganization.ToString());
        return stats;
    }

    public OrganizationStatistics GetOrganizationStatisticsByOrganization(int itemId, bool withLog = false)
    {
        return GetOrganizationStatistics(itemId, withLog);
    }

    public OrganizationStatisticsByOrg[] GetOrganizationStatisticsByOrgs(int[] itemIds)
    {
        return (GetOrganizationsByIds(itemIds ?? Array.Empty<int>()) ?? Array.Empty<Organization>())
            .Where(o => o != null)
            .Select(o => new OrganizationStatisticsByOrg { ItemId = o.Id, OrganizationName = o.Name, Statistics = GetOrganizationStatistics(o.Id) })
            .ToArray();
    }

    /// <summary>The basic counts of the organization only (users, deleted users, groups, devices); the O365 parts are
    /// filled only from what GetOrganizationStatistics gives.</summary>
    public OrganizationStatisticsSelectively OrganizationStatisticsSelectively(int itemId, bool getO365BasicInfo = false, bool getO365OffersInfo = false, bool getBasicOrgStatistics = false)
    {
        var org = GetOrganization(itemId);
        if (org == null)
            return null;
        var result = new OrganizationStatisticsSelectively { O365Offers = new List<QuotaValueInfo>() };
        var cntx = _packageController.Value.GetPackageContext(org.PackageId);
        if (getBasicOrgStatistics)
        {
            var table = new DataTable();
            using (var reader = _dataProvider.GetOrganizationStatistics(itemId))
                table.Load(reader);
            if (table.Rows.Count > 0)
            {
                var row = table.Rows[0];
                result.CreatedUsers = Convert.ToInt32(row["CreatedUsers"]);
                result.DeletedUsers = Convert.ToInt32(row["DeletedUsers"]);
                result.CreatedGroups = Convert.ToInt32(row["CreatedGroups"]);
                result.CreatedDevices = Convert.ToInt32(row["CreatedDevices"]);
            }
            result.AllocatedUsers = QuotaAllocated(cntx, "HostedSolution.Users");
            result.AllocatedDeletedUsers = QuotaAllocated(cntx, "HostedSolution.DeletedUsers");
            result.AllocatedGroups = QuotaAllocated(cntx, "HostedSolution.SecurityGroups");
            result.AllocatedDevices = QuotaAllocated(cntx, "HostedSolution.Devices");
        }
        if (getO365BasicInfo || getO365OffersInfo)
        {
            var stats = GetOrganizationStatistics(itemId);
            result.AllocatedO365Users = stats.AllocatedO365Users;
            result.O365Users = stats.O365UsersCurrentOrganization;
            if (getO365OffersInfo)
                result.O365Offers = stats.O365Offers;
        }
        return result;
    }

    // The organization's own counts added to the space's, and kept as the current organization's where it is that one.
    private void AddOrganizationCounts(OrganizationStatistics stats, int itemId, bool current)
    {
        var users = FirstRow(_dataProvider.GetOrganizationStatistics(itemId));
        var exchange = FirstRow(_dataProvider.GetExchangeOrganizationStatistics(itemId));
        int created = Column(users, "CreatedUsers"), deleted = Column(users, "DeletedUsers"), journaling = Column(exchange, "CreatedJournalingRules");
        int o365Users = _microsoftOnlineServicesController.Value.GetOrganizationO365UsersCount(itemId);
        int o365Domains = _microsoftOnlineServicesController.Value.GetOrganizationO365DomainsCount(itemId);
        int rdsUsers = _remoteDesktopServicesController.Value.GetOrganizationRdsUsersCount(itemId);
        stats.CreatedUsers += created;
        stats.DeletedUsers += deleted;
        stats.O365Users += o365Users;
        stats.O365Domains += o365Domains;
        stats.CreatedRdsUsers += rdsUsers;
        stats.CreatedMailboxes += Column(exchange, "CreatedMailboxes");
        stats.CreatedSharedMailboxes += Column(exchange, "CreatedSharedMailboxes");
        stats.CreatedResourceMailboxes += Column(exchange, "CreatedResourceMailboxes");
        stats.CreatedJournalingRules += journaling;
        if (!current)
            return;
        stats.CreatedUsersCurrentOrganization = created;
        stats.DeletedUsersCurrentOrganization = deleted;
        stats.O365UsersCurrentOrganization = o365Users;
        stats.O365DomainsCurrentOrganization = o365Domains;
        stats.CreatedRdsUsersCurrentOrganization = rdsUsers;
        stats.CreatedRdsServersCurrentOrganization = _remoteDesktopServicesController.Value.GetOrganizationRdsServersCount(itemId);
        stats.CreatedRdsCollectionsCurrentOrganization = _remoteDesktopServicesController.Value.GetOrganizationRdsCollectionsCount(itemId);
        stats.CreatedJournalingRulesCurrentOrganization = journaling;
    }

    private static DataRow FirstRow(IDataReader reader)
    {
        var table = new DataTable();
        using (reader)
            table.Load(reader);
        return table.Rows.Count == 0 ? null : table.Rows[0];
    }

    // The row's column as a number; 0 without a row or for NULL (the procedures' sums over no rows).
    private static int Column(DataRow row, string column) => row == null || row.IsNull(column) ? 0 : Convert.ToInt32(row[column]);

    // The quota's allocated value; 0 when the space's plan has no such quota.
    private static int QuotaAllocated(PackageContext cntx, string quotaName)
    {
        return cntx?.Quotas != null && cntx.Quotas.TryGetValue(quotaName, out var quota) ? quota.QuotaAllocatedValue : 0;
    }

    /// <summary>Puts the online domain type onto the stored domain where they differ: of the fields both sides carry, only
    /// the type has a write (ChangeOrganizationDomainType).</summary>
    public void CompareWithOnlineValuesAndFix(int itemId, int domainId, OrganizationDomainName domain)
    {
        var stored = GetOrganizationDomain(itemId, domainId);
        if (stored == null || domain == null || stored.DomainType == domain.DomainType)
            return;
        ChangeOrganizationDomainType(itemId, domainId, domain.DomainType);
    }

    /// <summary>An account name made unique with the organization's id: name_organizationId, as BuildAccountNameEx cuts it.</summary>
    public string BuildAccountNameWithOrgId(Organization org, string name, string knownObject = null)
    {
        return BuildAccountNameEx(org, string.IsNullOrEmpty(org?.OrganizationId) ? name : name + "_" + org.OrganizationId, knownObject);
    }
}

// IOrganizationController: creating, deleting, moving and writing back organization users.
public partial class OrganizationController
{
    /// <summary>
    /// Creates the user in the organization's directory and as a panel account (name@domain as e-mail address and
    /// user principal name); returns the account id or the negative code of a failed check. With sendNotification the
    /// summary letter goes to "to"; importInfo is not read.
    /// </summary>
    public int CreateUser(int itemId, string displayName, string name, string domain, string password, string subscriberNumber, bool enabled, bool sendNotification, string to, ref string accountName, bool isO365Account, string twoFactorProvider, int? deviceProfileOverride, string alternateEmailAddress = null, ImportInfo importInfo = null, bool withLog = true, bool skipEmailExistsCheck = false)
    {
        int check = CheckOrganizationDomainChange(itemId, out var org);
        if (check < 0)
            return check;
        string upn = name + "@" + domain;
        if (!skipEmailExistsCheck && _dataProvider.ExchangeAccountEmailAddressExists(upn))
            return BusinessErrorCodes.ERROR_USER_ALREADY_EXISTS;

        using (withLog ? _taskManager.StartTask(OrganizationTaskSource, "CREATE_USER", displayName, itemId) : null)
        {
            try
            {
                accountName = BuildAccountNameEx(org, name);
                int created = GetOrganizationProxy(org.ServiceId).CreateUser(org.OrganizationId, accountName, displayName, upn, password, enabled);
                if (created < 0)
                    return created;

                int accountId = _dataProvider.AddExchangeAccount(itemId, (int)ExchangeAccountType.User, accountName, displayName, upn,
                    alternateEmailAddress, false, string.Empty, accountName, 0, subscriberNumber, twoFactorProvider, null, deviceProfileOverride);
                _dataProvider.UpdateExchangeAccountUserPrincipalName(accountId, upn);
                if (isO365Account)
                    _dataProvider.UpdateMosExchangeAccountSettings(itemId, accountId, true);
                if (sendNotification && !string.IsNullOrEmpty(to))
                    SendSummaryLetter(itemId, accountId, false, to, null);
                return accountId;
            }
            catch (Exception ex)
            {
                if (withLog)
                    throw _taskManager.WriteError(ex);
                throw;
            }
        }
    }

    public string CreateUserForWebsite(WebSite site, StringDictionary webSettings)
        => throw new NotSupportedException("A directory user for a web site cannot be created: no setting or agent call names it.");

    public void CreateUserForFtp(FtpAccount ftpAccount, StringDictionary ftpSettings)
        => throw new NotSupportedException("A directory user for an FTP account cannot be created: no setting or agent call names it.");

    /// <summary>
    /// Deletes the user from the organization's directory and its panel account (the mailbox first, where it has one),
    /// and from Microsoft 365 unless leaveUserInO365; DeleteUserAccountTypeGates.DeletesFromAdInDeleteUser says which
    /// account types lose their on-premises mailbox and their directory object.
    /// </summary>
    public int DeleteUser(int itemId, int accountId, bool leaveUserInO365, bool deleteFromRemoteAd)
        => DeleteUser(itemId, accountId, DeleteUserAccountTypeGates.DeletesFromAdInDeleteUser,
            new DeleteUserTaskExecuteDataModel { ItemId = itemId, AccountId = accountId, LeaveO365User = leaveUserInO365, DeleteFromRemoteAd = deleteFromRemoteAd });

    /// <summary>
    /// The deletion with its options, in this order: the mailbox archives (the on-premises mailbox through ExportMailbox,
    /// also for a user kept as deleted; the Exchange Online mailbox and its archive through ExportExchangeOnlineMailbox),
    /// the personal folder (deleted, or handed to another account with its drive letter; neither when
    /// IgnoreDeletePersonalFolderSettings), the OneDrive's new owner, the Exchange Online forwardings, the Microsoft 365
    /// user (Office365SyncController's unsync, which removes it unless LeaveO365User), the on-premises mailbox and its
    /// addresses' forwardings, the directory object, the remote AD users mapped to it (DeleteFromRemoteAd), its third-party
    /// licences and accounts on the connected systems, its documentation passwords and its bound peer user, then the
    /// panel account. An archive that fails stops the deletion. With keptAsDeleted the panel account stays as a deleted
    /// user (ExchangeAccountType.DeletedUser) with that record, instead of being removed.
    /// </summary>
    private int DeleteUser(int itemId, int accountId, Func<ExchangeAccountType, bool> deletesFromAd, DeleteUserTaskExecuteDataModel options,
        OrganizationDeletedUser keptAsDeleted = null, int? deletedBy = null)
    {
        int check = CheckOrganizationDomainChange(itemId, out var org);
        if (check < 0)
            return check;
        var account = GetAccount(itemId, accountId);
        if (account == null)
            return BusinessErrorCodes.ERROR_USER_NOT_FOUND;

        using (_taskManager.StartTask(OrganizationTaskSource, "DELETE_USER", account.DisplayName, itemId))
        {
            try
            {
                bool onPremisesMailbox = DeleteUserAccountTypeGates.DisablesOnPremisesMailbox(account.AccountType) && PackageHasGroup(org.PackageId, ResourceGroups.Exchange);
                var mailbox = onPremisesMailbox ? _exchangeServerController.Value.GetAccount(itemId, accountId) : null;
                StorageSpaceFileItem archive = null;
                if (onPremisesMailbox && (options.EnableExchangeOnpremiseMailboxArchive || keptAsDeleted != null))
                    archive = ExportMailbox(org, mailbox, itemId) ?? throw new InvalidOperationException("The mailbox of " + account.UserPrincipalName + " was not archived.");
                if (account.IsO365Account && options.EnableExchangeOnlineMailboxArchive)
                    ExportOnlineMailbox(itemId, account, ExchangeOnlineMailboxType.Main, options.MailboxArchivingFromScratch);
                if (account.IsO365Account && options.EnableExchangeOnlineArchiveMailboxArchive)
                    ExportOnlineMailbox(itemId, account, ExchangeOnlineMailboxType.Archive, options.ArchiveMailboxArchivingFromScratch);

                if (!options.IgnoreDeletePersonalFolderSettings && _cynedexCloudFoldersController.Value.GetPersonalFolder(itemId, accountId, false) is { } personalFolder)
                {
                    var folderResult = options.IsDeletePersonalFolder
                        ? _cynedexCloudFoldersController.Value.DeletePersonalFolder(itemId, accountId, personalFolder.Name)
                        : string.IsNullOrEmpty(options.PFReassignToNewAccountId) ? null
                        : _cynedexCloudFoldersController.Value.ReassignPersonalFolderPermissions(itemId, options.PFDriveLetter, personalFolder, accountId, options.PFReassignToNewAccountId);
                    if (folderResult?.IsSuccess == false)
                        _taskManager.WriteError("Personal folder " + personalFolder.Name + ": " + string.Join("; ", folderResult.ErrorCodes));
                }

                if (account.IsO365Account)
                {
                    if (!string.IsNullOrEmpty(options.OneDriveNewOwner))
                        _microsoftOnlineServicesController.Value.SetOneDriveNewOwner(itemId, account.UserPrincipalName, options.OneDriveNewOwner);
                    foreach (var forward in options.ForwardsOnline ?? new List<TalleRex.Providers.HostedSolution.ExchangeOnlineMailForwarding>())
                        _exchangeOnlineController.Value.SetForwardingAddress(itemId, forward.OldUserEmailAddress, true, forward.NewUserPrimaryEmailAddress, null, false);
                    var unsync = _serviceProvider.GetRequiredService<MicrosoftOnlineServices.IOffice365SyncController>()
                        .SetUserSynchronizationWithO365(itemId, accountId, false, options.LeaveO365User, true);
                    if (unsync?.IsSuccess != true)
                        throw new InvalidOperationException("The Microsoft 365 user " + account.UserPrincipalName + " was not removed: " + string.Join("; ", unsync?.ErrorCodes ?? new List<string>()));
                }

                if (onPremisesMailbox)
                {
                    int mailboxResult = _exchangeServerController.Value.DeleteMailbox(itemId, accountId);
                    if (mailboxResult < 0)
                        return mailboxResult;
                    _exchangeServerController.Value.SetEmailForwardings(itemId, options.Forwards, mailbox, org);
                }
                if (deletesFromAd(account.AccountType))
                    GetOrganizationProxy(org.ServiceId).DeleteUser(account.AccountName, org.OrganizationId);
                if (options.DeleteFromRemoteAd)
                    _serviceProvider.GetRequiredService<WindowsAgent.IRemoteAdController>().DeleteUserFromRemoteAd(accountId);
                if (options.ReleaseThirdPartyLicenses || options.DeleteThirdPartyAccounts)
                    _serviceProvider.GetRequiredService<Connectors.IConnectorLifecycleService>()
                        .OffboardDeletedUserAsync(itemId, accountId, options.ReleaseThirdPartyLicenses, options.DeleteThirdPartyAccounts).GetAwaiter().GetResult();
                if (options.DeleteUserPasswords)
                    _serviceProvider.GetRequiredService<Documentation.Passwords.IPasswordsController>().DeleteOrganizationUserPasswords(accountId);
                if (options.DeleteBoundPeerUser && account.PeerId > 0)
                    _userController.Value.DeleteUser(account.PeerId.Value);
                if (keptAsDeleted == null)
                    _dataProvider.DeleteExchangeAccount(itemId, accountId);
                else
                {
                    _dataProvider.SetExchangeAccountType(accountId, (int)ExchangeAccountType.DeletedUser);
                    AddDeletedUser(keptAsDeleted, false, deletedBy);
                    if (archive != null)
                        _dataProvider.UpdateOrganizationDeletedUser(accountId, (int)keptAsDeleted.OriginAT, archive.StoragePath, archive.FolderName, archive.FileName, DateTime.MaxValue, false);
                }
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>Exports the account's Exchange Online mailbox (or its archive) to a new PST; a failed export throws.</summary>
    private void ExportOnlineMailbox(int itemId, OrganizationUser account, ExchangeOnlineMailboxType mailboxType, bool fromScratch)
    {
        var result = _microsoftOnlineServicesController.Value.ExportExchangeOnlineMailbox(itemId, account.PrimaryEmailAddress ?? account.UserPrincipalName, out _,
            (line, severity) => _taskManager.Write(line), mailboxType, string.Empty, fromScratch);
        if (result?.IsSuccess != true)
            throw new InvalidOperationException("The Exchange Online " + mailboxType + " of " + account.UserPrincipalName + " was not archived: " + string.Join("; ", result?.ErrorCodes ?? new List<string>()));
    }

    /// <summary>
    /// Records the deleted user with what its deletion took away (AddOrganizationDeletedUser); with archivingRequired the
    /// record is marked so. The archive's storage path, folder and file stay empty and the expiry open (DateTime.MaxValue)
    /// until the archive is written.
    /// </summary>
    public int AddDeletedUser(OrganizationDeletedUser deletedUser, bool archivingRequired, int? deletedById = null)
    {
        var deletedOn = deletedUser.DeletedOn == default ? DateTime.Now : deletedUser.DeletedOn;
        deletedUser.DeletedOn = deletedOn;
        int id = _dataProvider.AddOrganizationDeletedUser(deletedUser, deletedById ?? _securityContext.User.UserId);
        if (archivingRequired)
            _dataProvider.UpdateOrganizationDeletedUser(deletedUser.AccountId, (int)deletedUser.OriginAT, string.Empty, string.Empty, string.Empty, DateTime.MaxValue, true);
        return id;
    }

    /// <summary>
    /// Moves the account to another organization: a new directory user there (name@domain), the old one deleted, and the
    /// stored account moved (MoveExchangeAccountAnotherOrganization) with its new name and user principal name. The new
    /// account name is the one given (BuildAccountNameEx when taken).
    /// </summary>
    public int MoveUserAnotherOrganization(int oldItemId, int destinationItemID, int accountId, string displayName, string accountName, string domainName, string password)
    {
        int check = CheckOrganizationDomainChange(oldItemId, out var oldOrg);
        if (check < 0)
            return check;
        check = CheckOrganizationDomainChange(destinationItemID, out var newOrg);
        if (check < 0)
            return check;
        var account = GetAccount(oldItemId, accountId);
        if (account == null)
            return BusinessErrorCodes.ERROR_USER_NOT_FOUND;

        using (_taskManager.StartTask(OrganizationTaskSource, "MOVE_USER", displayName, destinationItemID))
        {
            try
            {
                string upn = accountName + "@" + domainName;
                string newAccountName = BuildAccountNameEx(newOrg, accountName, account.AccountName);
                int created = GetOrganizationProxy(newOrg.ServiceId).CreateUser(newOrg.OrganizationId, newAccountName, displayName, upn, password, !account.Disabled);
                if (created < 0)
                    return created;
                GetOrganizationProxy(oldOrg.ServiceId).DeleteUser(account.AccountName, oldOrg.OrganizationId);
                _dataProvider.MoveExchangeAccountAnotherOrganization(destinationItemID, accountId);
                _dataProvider.UpdateExchangeAccountUserPrincipalName(accountId, upn);
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>The auto-renewed password of the account with that user principal name, set as SetUserPassword does.</summary>
    public void SetUserPasswordAutorenewed(int itemId, string upn, string password)
    {
        int accountId = GetAccountIdByUserPrincipalName(itemId, upn);
        if (accountId <= 0)
            throw new ItemNotFoundException("Account not found");
        SetUserPassword(itemId, accountId, password);
    }

    /// <summary>
    /// Writes the user's directory attributes through the agent and the panel's own fields (name, level, VIP, flags,
    /// location, sign-in options, the MFA, legacy-authentication and oversized-mailbox exclusions) to the stored account.
    /// The MFA-compliance exclusion is written only when it or its reason changes, as its procedure stamps the date;
    /// extension1, directPhone and extension2 reach no directory attribute or column.
    /// </summary>
    public int SetUserGeneralSettings(int itemId, int accountId, string displayName, string alternateEmailAddress, string password, bool hideAddressBook, bool disabled, bool locked, bool excludedFromIUReport, string firstName, string initials, string lastName, string address, string city, string state, string zip, string country, string jobTitle, string company, string department, string office, string managerAccountName, string businessPhone, string fax, string homePhone, string mobilePhone, string extension1, string directPhone, string extension2, string pager, string webPage, string notes, string externalEmail, string subscriberNumber, int levelId, bool isVIP, bool userMustChangePassword, bool passwordNeverExpires, int? locationId, string twoFactorProvider, bool excludeFromMailchimpSync, int? deviceProfileOverride, bool autoRenewPassword, bool savePasswordToVault, bool excludeFromUsersWithoutManagerReport, bool excludeFromMFACompliance, string exclusionReasonMFACompliance, int? exclusionReasonMFAComplianceUpdatedBy, bool excludeFromMFAEnforcement, bool excludeFromBlockLegacyAuthentication, bool ignoreOversizedMailboxCondition)
    {
        int check = CheckOrganizationDomainChange(itemId, out var org);
        if (check < 0)
            return check;
        var account = _exchangeServerController.Value.GetAccount(itemId, accountId);
        if (account == null)
            return BusinessErrorCodes.ERROR_USER_NOT_FOUND;

        using (_taskManager.StartTask(OrganizationTaskSource, "UPDATE_USER_GENERAL", account.DisplayName, itemId))
        {
            try
            {
                GetOrganizationProxy(org.ServiceId).SetUserGeneralSettings(org.OrganizationId, account.AccountName, displayName,
                    password ?? string.Empty, hideAddressBook, disabled, locked, firstName, initials, lastName, address, city, state,
                    zip, country, jobTitle, company, department, office, managerAccountName ?? string.Empty, businessPhone, fax,
                    homePhone, mobilePhone, pager, webPage, notes, externalEmail, userMustChangePassword, passwordNeverExpires);

                account.DisplayName = displayName;
                account.AlternateEmailAddress = alternateEmailAddress;
                account.Disabled = disabled;
                account.Locked = locked;
                account.ExcludedFromIUReport = excludedFromIUReport;
                account.FirstName = firstName;
                account.LastName = lastName;
                account.Country = country;
                account.Notes = notes;
                account.SubscriberNumber = subscriberNumber;
                account.LevelId = levelId;
                account.IsVIP = isVIP;
                if (locationId.HasValue)
                    account.OrganizationLocationId = locationId.Value;
                account.TwoFactorProvider = twoFactorProvider;
                account.ExcludeFromMailchimpSync = excludeFromMailchimpSync;
                account.DeviceProfileOverride = deviceProfileOverride;
                account.AutoRenewPassword = autoRenewPassword;
                account.SavePasswordToVault = savePasswordToVault;
                account.ExcludeFromUsersWithoutManagerReport = excludeFromUsersWithoutManagerReport;
                _exchangeServerController.Value.UpdateAccount(account);
                // UpdateAccount stores none of the service level, VIP flag and location: their procedures do.
                _dataProvider.UpdateExchangeAccountServiceLevelSettings(accountId, levelId, isVIP);
                if (locationId.HasValue)
                    _dataProvider.SetExchangeAccountLocationId(accountId, locationId.Value);
                var exclusions = GetAccount(itemId, accountId);
                if (exclusions.ExcludeFromMFACompliance != excludeFromMFACompliance
                    || exclusions.ExclusionReasonMFACompliance != exclusionReasonMFACompliance)
                    _dataProvider.UpdateExchangeAccountExclusionReasonData(accountId, excludeFromMFACompliance, exclusionReasonMFACompliance,
                        exclusionReasonMFAComplianceUpdatedBy);
                _dataProvider.UpdateExchangeAccountExcludeFromMFAEnforcement(accountId, excludeFromMFAEnforcement);
                _dataProvider.UpdateExchangeAccountExcludeFromBlockLegacyAuthentication(accountId, excludeFromBlockLegacyAuthentication);
                _dataProvider.UpdateExchangeAccountIgnoreOversizedMailboxCondition(accountId, ignoreOversizedMailboxCondition);
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>SetUserGeneralSettings with the account's stored location, sign-in options and exclusions kept.</summary>
    public int SetUserGeneralSettingsSimple(int itemId, int accountId, string displayName, string alternateEmailAddress, string password, bool hideAddressBook, bool disabled, bool locked, bool excludedFromIuReport, string firstName, string initials, string lastName, string address, string city, string state, string zip, string country, string jobTitle, string company, string department, string office, string managerAccountName, string businessPhone, string fax, string homePhone, string mobilePhone, string extension1, string directPhone, string extension2, string pager, string webPage, string notes, string externalEmail, string subscriberNumber, int levelId, bool isVip, bool userMustChangePassword, bool passwordNeverExpires)
    {
        var stored = GetAccount(itemId, accountId);
        if (stored == null)
            return BusinessErrorCodes.ERROR_USER_NOT_FOUND;
        return SetUserGeneralSettings(itemId, accountId, displayName, alternateEmailAddress, password, hideAddressBook, disabled, locked,
            excludedFromIuReport, firstName, initials, lastName, address, city, state, zip, country, jobTitle, company, department, office,
            managerAccountName, businessPhone, fax, homePhone, mobilePhone, extension1, directPhone, extension2, pager, webPage, notes,
            externalEmail, subscriberNumber, levelId, isVip, userMustChangePassword, passwordNeverExpires, null, stored.TwoFactorProvider,
            stored.ExcludeFromMailchimpSync, stored.DeviceProfileOverride, stored.AutoRenewPassword,
            stored.SavePasswordToVault, stored.ExcludeFromUsersWithoutManagerReport, stored.ExcludeFromMFACompliance,
            stored.ExclusionReasonMFACompliance, stored.ExclusionReasonMFAComplianceUpdatedBy, stored.ExcludeFromMFAEnforcement,
            stored.ExcludeFromBlockLegacyAuthentication, stored.IgnoreOversizedMailboxCondition);
    }

    /// <summary>
    /// Writes the user's Entra ID (Azure) attributes through the agent (extension has no attribute there and is not
    /// written); in test mode nothing is written and the result says what would be.
    /// </summary>
    public int SetUserAzureSettings(int itemId, int accountId, string displayName, string firstName, string lastName, string address, string city, string state, string zip, string country, string jobTitle, string department, string office, string managerAccountName, string businessPhone, string extension, string fax, string mobilePhone, bool isTestMode, out ResultObject result)
    {
        result = new ResultObject { IsSuccess = true };
        var account = LoadOrgAndAccount(itemId, accountId, out var org);
        if (account == null)
        {
            result.AddError("Account not found");
            result.IsSuccess = false;
            return BusinessErrorCodes.ERROR_USER_NOT_FOUND;
        }
        if (isTestMode)
        {
            result.InfoMessages.Add("Test mode: the Azure attributes of " + account.AccountName + " are not written.");
            return 0;
        }
        var written = GetOrganizationProxy(org.ServiceId).SetUserAzureAttributesSettings(org.OrganizationId, account.AccountName, displayName,
            firstName, lastName, address, city, state, zip, country, jobTitle, department, office, managerAccountName, businessPhone,
            fax, mobilePhone);
        if (written != null)
        {
            result.IsSuccess = written.IsSuccess;
            result.ErrorCodes.AddRange(written.ErrorCodes ?? new List<string>());
            result.InfoMessages.AddRange(written.InfoMessages ?? new List<string>());
        }
        return result.IsSuccess ? 0 : -1;
    }

    /// <summary>The user's external e-mail attribute, written as SetUserCountry writes the country.</summary>
    public int SetUserExternalEmail(int itemId, int accountId, string externalEmail)
    {
        var account = LoadOrgAndAccount(itemId, accountId, out var org);
        if (account == null)
            return -1;
        var user = GetOrganizationProxy(org.ServiceId).GetUserGeneralSettings(account.AccountName, org.OrganizationId);
        if (user == null)
            return -1;
        user.ExternalEmail = externalEmail;
        WriteDirectoryUser(org, account.AccountName, user);
        return 0;
    }

    /// <summary>Every user of the organization whose office is oldOffice gets office (a renamed office).</summary>
    public void SetUsersOffice(int itemId, string office, string oldOffice)
    {
        var org = GetOrganization(itemId);
        if (org == null)
            return;
        var proxy = GetOrganizationProxy(org.ServiceId);
        var names = ReadOrganizationUsers<OrganizationUser>(itemId, null, -1).Select(u => u.AccountName).Where(n => !string.IsNullOrEmpty(n)).ToArray();
        foreach (var user in proxy.GetUsersGeneralSettings(names, org.OrganizationId) ?? Array.Empty<OrganizationUser>())
        {
            if (user == null || !string.Equals(user.Office ?? string.Empty, oldOffice ?? string.Empty, StringComparison.OrdinalIgnoreCase))
                continue;
            user.Office = office;
            WriteDirectoryUser(org, user.AccountName, user);
        }
    }

    /// <summary>
    /// When the location asks for it (UpdateAddressOfAllAssociatedLocationUsers), its users get the location's address
    /// (street, city, state, zip and country), its name as their office (where it was the old location's name or empty)
    /// and its manager where the location names one.
    /// </summary>
    public void UpdateActiveUsersOrgLocationInfo(int itemId, OrganizationLocation location, OrganizationLocation oldLocation, string taskName = null)
    {
        if (location == null || !location.UpdateAddressOfAllAssociatedLocationUsers)
            return;
        var org = GetOrganization(itemId);
        if (org == null)
            return;
        var manager = location.ManagerAccountId > 0 && !location.ExcludeFromManagerRequirement ? GetAccount(itemId, location.ManagerAccountId) : null;
        var proxy = GetOrganizationProxy(org.ServiceId);
        var users = ReadOrganizationUsers<OrganizationUser>(itemId, null, location.Id).Where(u => !u.Disabled && !string.IsNullOrEmpty(u.AccountName)).ToArray();
        using (taskName == null ? null : _taskManager.StartTask(OrganizationTaskSource, taskName, location.LocationName, itemId))
        {
            foreach (var user in proxy.GetUsersGeneralSettings(users.Select(u => u.AccountName).ToArray(), org.OrganizationId) ?? Array.Empty<OrganizationUser>())
            {
                if (user == null)
                    continue;
                user.Address = location.Address;
                user.City = location.City;
                user.State = location.State;
                user.Zip = location.Zip;
                user.Country = location.Country;
                if (string.IsNullOrEmpty(user.Office) || string.Equals(user.Office, oldLocation?.LocationName, StringComparison.OrdinalIgnoreCase))
                    user.Office = location.LocationName;
                if (manager != null && manager.AccountName != user.AccountName)
                    user.Manager = new OrganizationUser { AccountName = manager.AccountName };
                WriteDirectoryUser(org, user.AccountName, user);
            }
        }
    }

    /// <summary>Disables the account with that user principal name with the options' default (disable only).</summary>
    public void DisableOrganizationUserAccount(int orgItemId, string userPrincipalName)
    {
        int accountId = GetAccountIdByUserPrincipalName(orgItemId, userPrincipalName);
        if (accountId <= 0)
            throw new ItemNotFoundException("Account not found");
        DisableOrganizationUserAccountExt(orgItemId, accountId, new DisableUserOptions { DisableUser = true }).GetAwaiter().GetResult();
    }

    public Task DisableOrganizationUserAccountForCaller(int orgItemId, int accountId, DisableUserOptions options)
    {
        return DisableOrganizationUserAccountExt(orgItemId, accountId, options);
    }

    /// <summary>
    /// Carries out the disable options for the account (ImplementAllDisableUserOptions); the errors collected are thrown
    /// together at the end. fireActivationNotifications changes nothing: no notification member serves it.
    /// </summary>
    public async Task DisableOrganizationUserAccountExt(int orgItemId, int accountId, DisableUserOptions options, bool fireActivationNotifications = true)
    {
        var account = GetAccount(orgItemId, accountId) ?? throw new ItemNotFoundException("Account not found");
        var errors = new List<BusinessError>();
        await ImplementAllDisableUserOptions(orgItemId, accountId, options ?? new DisableUserOptions { DisableUser = true }, errors, account);
        if (errors.Count > 0)
            throw new InvalidOperationException(string.Join("; ", errors.Select(e => e.Code + ": " + e.Message)));
    }

    /// <summary>
    /// The disable options one by one, each failure added to errors: disable (directory and stored flag), new password,
    /// removal from all groups, sign-in sessions, mobile devices, mailbox rules, the address-list flag, OneDrive sharing,
    /// Microsoft 365 licences and third-party licences. A Microsoft 365 account without an on-premises mailbox has its
    /// Exchange Online mailbox's rules removed.
    /// </summary>
    public Task ImplementAllDisableUserOptions(int orgItemId, int accountId, DisableUserOptions options, List<BusinessError> errors, OrganizationUser account)
    {
        var org = GetOrganization(orgItemId);
        if (org == null || account == null)
        {
            errors.Add(new BusinessError { Code = "NotFound", Message = "Organization or account not found" });
            return Task.CompletedTask;
        }
        void Run(string code, Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                errors.Add(new BusinessError { Code = code, Message = ex.Message });
            }
        }
        if (options.DisableUser)
        {
            Run("DisableUser", () =>
            {
                GetOrganizationProxy(org.ServiceId).DisableUser(account.AccountName, org.OrganizationId);
                var stored = _exchangeServerController.Value.GetAccount(orgItemId, accountId);
                if (stored != null)
                {
                    stored.Disabled = true;
                    _exchangeServerController.Value.UpdateAccount(stored);
                }
            });
        }
        if (options.ResetPassword == true)
            Run("ResetPassword", () => SetUserPassword(orgItemId, accountId,
                string.IsNullOrEmpty(options.Password) ? NewPolicyPassword(GetOrganizationPasswordSettings(orgItemId)) : options.Password));
        if (options.RemoveFromAllGroups == true)
            Run("RemoveFromAllGroups", () => RemoveFromAllGroups(orgItemId, accountId));
        if (options.RevokeAllSessions == true)
            Run("RevokeAllSessions", () => RevokeAllUserSessions(orgItemId, accountId));

        bool onPremisesMailbox = DeleteUserAccountTypeGates.DisablesOnPremisesMailbox(account.AccountType)
            && PackageHasGroup(org.PackageId, ResourceGroups.Exchange);
        var exchange = _exchangeServerController.Value;
        if (options.RemoveAllMobileDevices == true)
            Run("RemoveAllMobileDevices", () =>
            {
                if (onPremisesMailbox)
                    foreach (var device in exchange.GetMobileDevices(orgItemId, accountId) ?? Array.Empty<ExchangeMobileDevice>())
                        exchange.RemoveDevice(orgItemId, device.Id);
                if (account.IsO365Account)
                    foreach (var device in _exchangeOnlineController.Value.GetMobileDevices(orgItemId, account.UserPrincipalName)
                        ?? Array.Empty<Providers.Base.ExchangeOnlineServices.ExchangeOnlineMobileDevice>())
                        _exchangeOnlineController.Value.RemoveDevice(orgItemId, device.Id);
            });
        if (options.RemoveAllRules == true && onPremisesMailbox)
            Run("RemoveAllRules", () => ThrowIfFailed(exchange.DissociateExchangeMailboxRules(accountId,
                exchange.GetExchangeMailboxAssociatedRules(accountId).Select(r => r.Identity).ToArray()), "The mailbox rules were not removed"));
        else if (options.RemoveAllRules == true && account.IsO365Account)
            Run("RemoveAllRules", () => ThrowIfFailed(_exchangeOnlineController.Value.DissociateExchangeOnlineMailboxRules(accountId,
                _exchangeOnlineController.Value.GetExchangeOnlineMailboxAssociatedRules(accountId).Select(r => r.Identity).ToArray()),
                "The mailbox rules were not removed"));
        if (options.HideFromGlobalAddressList == true)
            Run("HideFromGlobalAddressList", () =>
            {
                if (onPremisesMailbox)
                    ThrowIfFailed(exchange.SetMailboxGeneralSettings(orgItemId, accountId, true, options.DisableUser || account.Disabled),
                        "The mailbox was not hidden");
                if (account.IsO365Account)
                    _exchangeOnlineController.Value.HideMailboxFromAddressLists(orgItemId, account.UserPrincipalName).GetAwaiter().GetResult();
            });
        if (options.DisableOneDriveSharing == true && account.IsO365Account)
            Run("DisableOneDriveSharing", () =>
                _microsoftOnlineServicesController.Value.RemoveOneDriveSharedLinks(orgItemId, account.UserPrincipalName));
        if (options.RemoveLicenses == true && account.IsO365Account)
            Run("RemoveLicenses", () => ThrowIfFailed(_microsoftOnlineServicesController.Value.DeleteAllUserO365Licenses(orgItemId, accountId),
                "The licences were not removed"));
        if (options.SuspendThirdPartyLicenses == true)
            Run("SuspendThirdPartyLicenses", () => _serviceProvider.GetRequiredService<Connectors.IConnectorLifecycleService>()
                .SuspendUserLicensesAsync(orgItemId, accountId).GetAwaiter().GetResult());
        return Task.CompletedTask;
    }
}

// IOrganizationController: the user summary and verification letters, and the user lists built on the
// stored accounts.
public partial class OrganizationController
{
    /// <summary>
    /// The organization owner's OrganizationUserSummaryLetter template evaluated for the account: the HTML body in
    /// e-mail mode, else the text body. pmm and signup change nothing.
    /// </summary>
    public UserSummaryLetter GetOrganizationUserSummuryLetter(int itemId, int accountId, bool pmm, bool emailMode, bool signup)
    {
        var template = EvaluateUserSummaryLetter(itemId, accountId, out var table, out _);
        if (template == null)
            return null;
        return new UserSummaryLetter { Letter = _packageController.Value.EvaluateTemplate(emailMode ? template.HtmlBody : template.TextBody ?? template.HtmlBody, table) };
    }

    /// <summary>Sends the account's summary letter (the owner's template) to "to"; returns the mail helper's code.</summary>
    public int SendSummaryLetter(int itemId, int accountId, bool signup, string to, string cc)
    {
        var template = EvaluateUserSummaryLetter(itemId, accountId, out var table, out var owner);
        if (template == null || string.IsNullOrEmpty(to))
            return -1;
        var body = _packageController.Value.EvaluateTemplate(template.HtmlBody, table);
        var subject = _packageController.Value.EvaluateTemplate(template.Subject, table);
        return _mailHelper.Value.SendMessage(template.From, to, cc ?? template.CC, subject, body, _userController.Value.GetUserGlobalMailCSSSettings(owner.UserId), template.Priority, true);
    }

    private TalleRex.EnterpriseServer.Base.MailTemplate.MailTemplateItem EvaluateUserSummaryLetter(int itemId, int accountId, out global::System.Collections.Hashtable table, out UserInfo owner)
    {
        table = null;
        var org = GetOrganization(itemId);
        owner = GetOrganizationOwner(itemId);
        var account = GetAccount(itemId, accountId);
        if (org == null || owner == null || account == null)
            return null;
        table = new OrganizationUserSummaryLetter { Organization = org, User = owner, Account = account }.GetTemplateHashtable(_userController.Value, (IOrganizationController)this);
        return _userController.Value.GetMailTemplate(owner.UserId, MailTemplates.ORGANIZATION_USER_SUMMARY_LETTER);
    }

    // A user-verification token for the account and its link (WebDav portal URL + token, as GenerateUserPasswordResetLink).
    // sendTo is where SendUserVerificationPinCodeSms later sends the PIN (a phone number) or the letter's address.
    private string CreateUserVerificationLink(int itemId, int accountId, string sendTo)
    {
        int lifeSpanHours = GetWebDavSystemSettings()?.GetValueOrDefault(SystemSettings.WEBDAV_PASSWORD_RESET_LINK_LIFE_SPAN, 0) ?? 0;
        var tokenGuid = Guid.NewGuid();
        _dataProvider.AddAccessToken(tokenGuid, accountId, itemId, DateTime.Now.AddHours(lifeSpanHours > 0 ? lifeSpanHours : DefaultPasswordResetLinkLifeSpanHours), AccessTokenTypes.UserVerification, sendTo);
        var baseUrl = GetWebDavSystemSettings()?.GetValueOrDefault(SystemSettings.WEBDAV_PORTAL_URL, string.Empty)?.Trim().TrimEnd('/') + "/";
        return baseUrl + Uri.EscapeDataString(tokenGuid.ToString());
    }

    /// <summary>
    /// Sends the user-verification letter (owner's UserVerificationLetter template) with a new verification link to
    /// mailTo; with SMS verification the token keeps the account's mobile phone for the PIN. allowVerifiedId needs nothing
    /// stored: IsVerifiedIdAllowedForToken decides from the organization's configuration.
    /// </summary>
    public void SendUserVerificationEmail(int itemId, int accountId, string reason, string mailTo, bool enableSmsVerification, bool allowVerifiedId = false)
    {
        var owner = GetOrganizationOwner(itemId) ?? throw new ItemNotFoundException("Organization not found");
        var account = GetAccount(itemId, accountId) ?? throw new ItemNotFoundException("Account not found");
        using (_taskManager.StartTask(OrganizationTaskSource, "SEND_USER_VERIFICATION_EMAIL", account.DisplayName, itemId))
        {
            _taskManager.WriteParameter("Reason", reason);
            var link = CreateUserVerificationLink(itemId, accountId, enableSmsVerification ? account.MobilePhone : mailTo);
            var table = new UserVerificationLetter { User = account, Reason = reason, UserVerificationLink = link }.GetTemplateHashtable(_userController.Value, (IOrganizationController)this);
            table["user"] = account;
            _mailHelper.Value.SendMessageBasedOnTemplate(owner, MailTemplates.USER_VERIFICATION_LETTER, mailTo, table);
        }
    }

    /// <summary>The verification link by SMS (the UserVerificationLetter template's SMS body) to phoneTo, else the account's mobile phone.</summary>
    public ResultObject SendUserVerificationSms(int itemId, int accountId, string reason, string phoneTo, bool enableSmsVerification, bool allowVerifiedId = false)
    {
        var result = new ResultObject { IsSuccess = true };
        try
        {
            var owner = GetOrganizationOwner(itemId) ?? throw new ItemNotFoundException("Organization not found");
            var account = GetAccount(itemId, accountId) ?? throw new ItemNotFoundException("Account not found");
            var to = !string.IsNullOrEmpty(phoneTo) ? phoneTo : account.MobilePhone;
            if (string.IsNullOrEmpty(to))
                throw new ArgumentException("The account has no mobile phone number.", nameof(phoneTo));
            var link = CreateUserVerificationLink(itemId, accountId, to);
            var table = new UserVerificationLetter { User = account, Reason = reason, UserVerificationLink = link }.GetTemplateHashtable(_userController.Value, (IOrganizationController)this);
            table["user"] = account;
            var template = _userController.Value.GetMailTemplate(owner.UserId, MailTemplates.USER_VERIFICATION_LETTER);
            var message = SendSms(to, _packageController.Value.EvaluateTemplate(template.SmsBody, table), account.Country);
            if (message.Status == MessageResource.StatusEnum.Failed || message.Status == MessageResource.StatusEnum.Undelivered)
                result.AddError("", new Exception(string.IsNullOrEmpty(message.ErrorMessage) ? $"SMS not delivered. Status - {message.Status}." : message.ErrorMessage));
        }
        catch (Exception ex)
        {
            result.AddError("", ex);
        }
        return result;
    }

    /// <summary>Tells the organization owner whether the token's user passed the verification.</summary>
    public void SendUSerVerificationNotificationEmail(Guid accessTokenId, bool isSuccess)
    {
        var token = GetVerificationAccessToken(accessTokenId) ?? throw new ArgumentException("Invalid or expired verification token.", nameof(accessTokenId));
        var owner = GetOrganizationOwner(token.ItemId);
        var account = GetAccount(token.ItemId, token.AccountId);
        SendUserNotificationEmail(owner, account, isSuccess ? "User verification succeeded" : "User verification failed", owner?.Email,
            MailTemplates.USER_VERIFICATION_LETTER, "SEND_USER_VERIFICATION_NOTIFICATION", null, false);
    }
}

// IOrganizationController: the paged user lists, searches and reports on the stored accounts, the
// create/delete user tasks, and the members that no store or service call serves (they throw NotSupportedException).
public partial class OrganizationController
{
    // IDataProvider.GetExchangeAccountsPaged (TalleRex.EnterpriseServer.DataBase procedure: userStatus as @UserStatus) over the user account
    // types; organizationUserIds narrows the page to those account ids; with isNeedGetOneDriveInfo the page's Microsoft 365
    // users get their OneDrive (IMicrosoftOnlineServicesController.GetO365OneDrivesInfo, or its WithItemsNumber form with
    // isNeedOneDriveItemsNumber; matched by its owner). userStatusParam has no store or call to reach.
    public async Task<OrganizationUsersPaged> GetOrganizationUsersPaged(int itemId, string filterColumn, string filterValue, string sortColumn,
        int startRow, int maximumRows, int organizationLocationId = -1, bool isNeedGetOneDriveInfo = false, bool isNeedOneDriveItemsNumber = false,
        int userStatus = 0, string[] organizationUserIds = null, string userStatusParam = "")
    {
        var ds = _dataProvider.GetExchangeAccountsPaged(_securityContext.User.UserId, itemId, ToAccountTypesParameter(OrganizationUserAccountTypes),
            filterColumn, filterValue, sortColumn, startRow, maximumRows, false, organizationLocationId, userStatus);
        var users = new List<OrganizationUser>();
        ObjectUtils.FillCollectionFromDataView(users, ds.Tables[1].DefaultView);
        if (organizationUserIds != null && organizationUserIds.Length > 0)
            users = users.Where(u => organizationUserIds.Contains(u.AccountId.ToString(global::System.Globalization.CultureInfo.InvariantCulture))).ToList();
        var upns = users.Where(u => u.IsO365Account && !string.IsNullOrEmpty(u.UserPrincipalName)).Select(u => u.UserPrincipalName).ToArray();
        if (isNeedGetOneDriveInfo && upns.Length > 0)
        {
            var oneDrives = isNeedOneDriveItemsNumber
                ? _microsoftOnlineServicesController.Value.GetO365OneDrivesInfoWithItemsNumber(itemId, upns)
                : await _microsoftOnlineServicesController.Value.GetO365OneDrivesInfo(itemId, upns);
            foreach (var user in users)
                user.O365OneDriveInfo = oneDrives?.FirstOrDefault(d =>
                    string.Equals(d.Owner, user.UserPrincipalName, StringComparison.OrdinalIgnoreCase));
        }
        return new OrganizationUsersPaged { RecordsCount = (int)ds.Tables[0].Rows[0][0], PageUsers = users.ToArray() };
    }

    // Reads GetOrganizationUsersPaged's page; jobTitle and department (when given) keep the page's users whose directory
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

    // Answers GetOrganizationUsersPagedSimple's page; include names parts no model member carries.
    public Task<OrganizationUsersPaged> GetOrganizationUsersPagedUnified(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int organizationLocationId, int userStatus, string[] organizationUserIds, string userStatusParam, string jobTitle, string department, string[] include)
    {
        return GetOrganizationUsersPagedSimple(itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows, jobTitle, department, organizationLocationId, false, false, userStatus, organizationUserIds, userStatusParam);
    }

    // The summary, facet, projection and include models (TalleRex.Providers.Base) hold no members any caller reads, so these members answer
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

    // One summary (its one member, ItemId) per stored account of those names.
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
    /// opaque cursor, each row projected to the asked fields (UserFieldCatalog's defaults when none). Where the fields,
    /// include or a licence criterion ask for them, each row carries the user's stored licences
    /// (IDataProvider.GetO365UserLicenses) and their SKUs.
    /// </summary>
    public Task<UserSearchResult> SearchUsers(int[] orgItemIds, UserAdvancedCriteria criteria, string[] fields, string[] include, string sort, string cursor, int pageSize)
    {
        var watch = global::System.Diagnostics.Stopwatch.StartNew();
        var definitions = UserSearch.UserFieldCatalog.Resolve(fields, out var unknown);
        bool needDirectory = UserSearch.UserFieldCatalog.NeedsDirectory(definitions, criteria, sort);
        bool needLicenses = definitions.Any(d => d.Name == UserSearch.UserFieldCatalog.Licenses) || criteria?.LicenseSkuIds?.Length > 0
            || (include ?? Array.Empty<string>()).Contains(UserSearch.UserFieldCatalog.Licenses, StringComparer.OrdinalIgnoreCase);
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
                if (needLicenses)
                {
                    var licenses = ObjectUtils.CreateListFromDataReader<Providers.Base.MicrosoftOnlineServices.Office365.O365UserLicense>(
                        _dataProvider.GetO365UserLicenses(user.AccountId));
                    row.Licenses = licenses
                        .Select(l => new UserSearchLicense { SkuId = l.SkuId, OfferId = l.OfferId, Name = l.Name, IsExternal = l.IsExternal })
                        .ToArray();
                    row.LicenseSkuIds = licenses.Select(l => UserSearch.UserSearchEngine.NormalizeSkuId(l.SkuId.ToString()))
                        .ToHashSet(StringComparer.OrdinalIgnoreCase);
                }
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

    // Maps the stored users (ReadOrganizationUsers) through ToOrganizationUserExtra.
    public OrganizationUserExtra[] GetOrganizationUsersExtra(int itemId)
    {
        return ReadOrganizationUsers<OrganizationUser>(itemId, null, -1).Select(ToOrganizationUserExtra).ToArray();
    }

    // GetOrganizationUsersExtra with the directory's last logons (the agent's GetOrganizationUserLastLogons, by account
    // name) and, for the Microsoft 365 users (keyed by user principal name), their Exchange Online mailbox statistics and
    // usage (IExchangeOnlineController.GetMailboxStatistics/GetMailboxUsage, user by user), their OneDrives
    // (GetO365OneDrivesInfo, by owner) and the tenant's strong-authentication data; a part that fails is left out with a
    // warning. E-mail security, app usage and devices are read by no call here, so they stay empty.
    public async Task<OrganizationUsersReportData> GetUsersListReportData(int itemId, List<InitialUserData> initialUsersData = null,
        ConcurrentDictionary<int, InitialOrganizationData> initialOrganizationsData = null, OrganizationUserExtra[] users = null,
        bool skipFolderStats = false, bool bypassFolderStatsCache = false)
    {
        users ??= GetOrganizationUsersExtra(itemId);
        var report = new OrganizationUsersReportData
        {
            Users = users,
            OnlineMailboxStatistics = new Dictionary<string, Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxStatistics>(
                StringComparer.OrdinalIgnoreCase),
            OnlineMailboxUsages = new Dictionary<string, Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxUsage>(
                StringComparer.OrdinalIgnoreCase),
            OneDrivesInfo = new Dictionary<string, Providers.Base.MicrosoftOnlineServices.Office365.O365OneDriveInfo>(
                StringComparer.OrdinalIgnoreCase),
        };
        var org = GetOrganization(itemId);
        if (org == null)
            return report;
        void Read(string part, Action read)
        {
            try
            {
                read();
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning(ex, "{0} of organization {1} not read", part, org.Name);
            }
        }
        Read("Last logons", () =>
        {
            var logons = (GetOrganizationProxy(org.ServiceId).GetOrganizationUserLastLogons(org.OrganizationId) ?? new List<UserWithLastLogonDate>())
                .Where(l => l?.AccountName != null)
                .GroupBy(l => l.AccountName, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(g => g.Key, g => g.First().LastLogon, StringComparer.OrdinalIgnoreCase);
            report.UsersWithLastLoginTimeAD = users.Where(u => u.AccountName != null && logons.ContainsKey(u.AccountName))
                .Select(u => new OrganizationUserExtra { AccountId = u.AccountId, LastLoginTime = logons[u.AccountName] }).ToArray();
        });
        var upns = users.Where(u => u.IsO365Account && !string.IsNullOrEmpty(u.UserPrincipalName)).Select(u => u.UserPrincipalName)
            .Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
        if (upns.Length == 0)
            return report;
        foreach (var upn in upns)
            Read("The mailbox of " + upn, () =>
            {
                report.OnlineMailboxStatistics[upn] = _exchangeOnlineController.Value.GetMailboxStatistics(itemId, upn);
                report.OnlineMailboxUsages[upn] = _exchangeOnlineController.Value.GetMailboxUsage(itemId, upn);
            });
        foreach (var oneDrive in await _microsoftOnlineServicesController.Value.GetO365OneDrivesInfo(itemId, upns)
            ?? new List<Providers.Base.MicrosoftOnlineServices.Office365.O365OneDriveInfo>())
            if (!string.IsNullOrEmpty(oneDrive?.Owner))
                report.OneDrivesInfo[oneDrive.Owner] = oneDrive;
        report.ExtraOnlinePropertiesExists = report.OneDrivesInfo.Count > 0;
        Read("Strong authentication", () =>
            report.UserStrongAuthentications = _microsoftOnlineServicesController.Value.GetAADUsersStrongAuthenticationData(itemId, true));
        return report;
    }

    // Writes GetUsersListFile's workbook through IFilesController.UpdateFileBinaryContent (the file in the space's folder).
    public async Task GenerateUsersListReport(int itemId, int packageId, string directory, string file)
    {
        var content = await GetUsersListFile(itemId) ?? throw new InvalidOperationException("The users list could not be built.");
        var path = string.IsNullOrEmpty(directory) ? file : directory.TrimEnd('\\', '/') + "\\" + file;
        _filesController.Value.CreateFile(packageId, false, path);
        _filesController.Value.UpdateFileBinaryContent(packageId, false, path, content);
    }

    // The one-sheet layout UsersListFile gives the other user lists (here name, account, path, last logon, created).
    public byte[] GenerateOrphanedAdUsersExcelReport(IEnumerable<OrphanedAdUser> orphanedAdUsers)
    {
        var columns = new[] { "Display Name", "Account", "User Principal Name", "Path", "Last Logon", "Created" }
            .Select(n => new Reports.ExcelSheetColumn { Name = n, Width = 40 }).ToList();
        foreach (var user in (orphanedAdUsers ?? Enumerable.Empty<OrphanedAdUser>()).OrderBy(u => u.DisplayName, StringComparer.OrdinalIgnoreCase))
            AddReportRow(columns, user.DisplayName, user.AccountName, user.UserPrincipalName, user.Path, user.LastLogonStr, user.CreatedDateTimeStr);
        var generator = new Reports.ExcelReportGenerator(new[] { new Reports.ExcelSheetReportData { Name = "Orphaned AD users", Columns = columns } });
        return generator.Generate().ToArray();
    }

    /// <summary>
    /// Carries out what the portal's create-user form chose, after the account exists: the mailbox
    /// (IExchangeServerController.CreateMailboxTask), the details and password flags, the service level, VIP flag and
    /// location, the groups, the Microsoft 365 licence and groups, the personal folder, the RDS collections, the
    /// e-mail signature and e-mail security, the remote AD side, the password request, then the welcome letter. A part
    /// that fails throws, and the task marks the account Error. The Skype for Business plan (SkypeFBUserChecked,
    /// LyncUserPlanId) stays undone: no Lync logic holds it.
    /// </summary>
    public async Task CreateUserTaskExecute(CreateUserTaskExecuteDataModel data)
    {
        int itemId = data.ItemId, accountId = data.AccountId;
        if (data.IsMailboxUser)
            ThrowIfFailed(_exchangeServerController.Value.CreateMailboxTask(data), "The mailbox was not created");

        // As the user pages call it: what the form does not edit is passed back as stored.
        var stored = GetAccount(itemId, accountId) ?? throw new ItemNotFoundException("Account not found");
        ThrowIfFailed(SetUserGeneralSettings(itemId, accountId, data.DisplayName, data.AlternateEmail, null, false, stored.Disabled, stored.Locked,
            stored.ExcludedFromIUReport, data.FirstName, data.Initials, data.LastName, data.Address, data.City, data.State, data.Zip, data.Country,
            data.JobTitle, data.Company, data.Department, data.Office, data.Manager, data.BusinessPhone, data.FaxPhone, data.HomePhone,
            data.MobilePhone, stored.Extension1, stored.DirectPhone, stored.Extension2, data.Pager, data.WebPage, stored.Notes, stored.ExternalEmail,
            data.SubscruberNumber, data.ServiceLevel, data.Vip, data.IsUserMustChangePassword, data.IsPasswordNeverExpire, data.Location,
            data.TwoFactorProvider, stored.ExcludeFromMailchimpSync, stored.DeviceProfileOverride, stored.AutoRenewPassword, stored.SavePasswordToVault,
            data.IsExcludeFromUsersWithoutManagerReport, stored.ExcludeFromMFACompliance, stored.ExclusionReasonMFACompliance,
            stored.ExclusionReasonMFAComplianceUpdatedBy, stored.ExcludeFromMFAEnforcement, stored.ExcludeFromBlockLegacyAuthentication,
            stored.IgnoreOversizedMailboxCondition), "The user's details were not set");
        if (data.IsPasswordNeverExpire)
            ThrowIfFailed(SetUserPasswordNeverExpires(itemId, accountId, true), "The password was not set never to expire");

        // Exchange Online's distribution lists are not in the directory.
        foreach (var group in (data.Groups ?? new List<CreateUserTaskGroupsDataModel>())
            .Where(g => g.AccountType != ExchangeAccountType.DistributionListOnline))
            ThrowIfFailed(AddObjectToSecurityGroup(itemId, accountId, group.GroupName),
                "The user was not added to the group " + group.GroupName);

        if (data.IsO365User)
        {
            var licenses = _serviceProvider.GetRequiredService<MicrosoftOnlineServices.IOffice365LicensesController>();
            foreach (var offerId in (data.OfferIds ?? Array.Empty<string>()).Where(o => !string.IsNullOrEmpty(o)))
                ThrowIfFailed(licenses.AddO365LicenseToUser(new Providers.Base.MicrosoftOnlineServices.Office365.O365UserLicense
                    { ItemId = itemId, AccountId = accountId, OfferId = offerId }),
                    "The licence " + offerId + " was not assigned");
            // The form hands every chosen group here too; one that is no Microsoft 365 group is only reported, as
            // AddObjectToSecurityGroup reports its Entra ID side.
            foreach (var group in data.OnlineGroups ?? new List<CreateUserTaskGroupsDataModel>())
            {
                var added = _microsoftOnlineServicesController.Value.AddUserToGroup(itemId, group.GroupName, accountId);
                if (added != null && !added.IsSuccess)
                    _taskManager.WriteWarning(
                        $"The user was not added to the Microsoft 365 group '{group.GroupName}': {string.Join(", ", added.ErrorCodes)}");
            }
        }

        if (data.IsNeedSetPersonalFolder)
            ThrowIfFailed(_cynedexCloudFoldersController.Value.CreatePersonalFolder(itemId, accountId, data.PersonalFolderName,
                (int)(data.PersonalFolderSize * 1024), data.CreateQuotaSoft ? QuotaType.Soft : QuotaType.Hard, data.DriverLetter ?? string.Empty),
                "The personal folder was not created");

        foreach (var collection in data.RdsCollections ?? new List<Providers.Base.RemoteDesktopServices.RdsCollection>())
            ThrowIfFailed(_remoteDesktopServicesController.Value.AddNewRdsCollectionUsers(data.PackageId, collection.Id,
                new List<OrganizationUser> { stored }), "The user was not added to the RDS collection " + collection.Name);

        if (data.EmailSignatureId > 0)
            await _exchangeServerController.Value.SetExchangeAccountSignaturesAsync(accountId, data.EmailSignatureId, data.ReplySignatureId, itemId);
        if (data.EnableEmailSecurity)
            ThrowIfFailed(_exchangeServerController.Value.SetEmailSecurity(itemId, accountId, true), "E-mail security was not enabled");
        if (data.EnableDailyJournalEmail)
            ThrowIfFailed(_exchangeServerController.Value.EnableDailyJournalEmail(itemId, accountId, data.EmailProtectionReportFrequency),
                "The daily journal e-mail was not enabled");

        SetupRemoteAdMapping(data.CreateInRemoteAdDeviceId, itemId, accountId, data.PasswordString, data.NewRemoteAdMappedUsers,
            data.IsRemoteAdAllowed);

        if (data.IsSendPasswordRequestEmail)
            SendUserPasswordRequestEmail(itemId, accountId, "User creation", data.SendPasswordRequestEmail);
        else if (data.IsSendPasswordRequestMobile)
            ThrowIfFailed(SendUserPasswordRequestSms(itemId, accountId, "User creation", data.SendPasswordRequestMobile),
                "The password request was not sent");

        if (data.IsSendWelcomeUserLetter && !string.IsNullOrEmpty(data.SendWelcomeUserEmail))
            SendSummaryLetter(data.ItemId, data.AccountId, false, data.SendWelcomeUserEmail, null);
    }

    private static void ThrowIfFailed(int result, string message)
    {
        if (result < 0)
            throw new InvalidOperationException(message + ": " + result);
    }

    private static void ThrowIfFailed(ResultObject result, string message)
    {
        if (result != null && !result.IsSuccess)
            throw new InvalidOperationException(message + ": " + string.Join("; ", result.ErrorCodes ?? new List<string>()));
    }

    // Runs DeleteUser with the deletion task's directory gate (DeleteUserAccountTypeGates.DeletesFromAdInDeletionTask)
    // and the task's options. An archived user (IsArchiveUser, the portal's choice under the HostedSolution.DeletedUsers
    // quota) stays as a deleted user, recorded with what the deletion takes away (its type, licences, service level,
    // aliases, groups, RDS collections, cloud folder access, the OneDrive options) and its mailbox archive, which the
    // restore reads.
    // The organization owner's delete-account letter then tells the one who deleted it the outcome (with DeletedAccountLink).
    public Task DeleteUserTaskExecute(DeleteUserTaskExecuteDataModel data)
    {
        var org = GetOrganization(data.ItemId);
        var account = GetAccount(data.ItemId, data.AccountId);
        int ownerId = org == null ? 0 : _packageController.Value.GetPackage(org.PackageId)?.UserId ?? 0;
        try
        {
            var keptAsDeleted = data.IsArchiveUser ? DeletedUserRecord(data, account ?? throw new ItemNotFoundException("Account not found")) : null;
            int result = DeleteUser(data.ItemId, data.AccountId, DeleteUserAccountTypeGates.DeletesFromAdInDeletionTask, data, keptAsDeleted, data.DeletedBy > 0 ? data.DeletedBy : null);
            if (result < 0)
                throw new InvalidOperationException("The user was not deleted: " + result);
        }
        catch (Exception ex)
        {
            SendDeleteAccountFailMessage(ownerId, data.DeletedBy, org?.Name, account?.DisplayName, ex.Message);
            throw;
        }
        SendDeleteAccountSuccessMessage(data.ItemId, data.AccountId, ownerId, data.DeletedBy, org?.Name, account?.DisplayName, data.DeletedAccountLink);
        return Task.CompletedTask;
    }

    private OrganizationDeletedUser DeletedUserRecord(DeleteUserTaskExecuteDataModel data, OrganizationUser account)
    {
        var rdsCollectionIds = _remoteDesktopServicesController.Value.GetRDSCollectionIdsByAccountId(data.AccountId) ?? new List<int>();
        return new OrganizationDeletedUser
        {
            AccountId = data.AccountId,
            OriginAT = account.AccountType,
            IsAzureADUser = account.IsO365Account,
            KindOfLicenses = account.IsO365Account
                ? string.Join(",", (_microsoftOnlineServicesController.Value.GetUserO365Licenses(data.ItemId, data.AccountId, false) ?? new List<Providers.Base.MicrosoftOnlineServices.Office365.O365UserLicense>()).Select(l => l.OfferId).Distinct())
                : null,
            ServiceLevelId = account.LevelId > 0 ? account.LevelId : null,
            EmailAliases = string.Join(",", (_exchangeServerController.Value.GetAccountEmailAddresses(data.ItemId, data.AccountId) ?? Array.Empty<TalleRex.EnterpriseServer.Base.ExchangeServer.ExchangeEmailAddress>())
                .Where(a => !a.IsPrimary).Select(a => a.EmailAddress)),
            GroupsAndDistributionLists = string.Join(",", GetSecurityGroupsByMember(data.ItemId, data.AccountId, false).Select(g => g.AccountId)),
            AccessToRDS = rdsCollectionIds.Count > 0,
            RDSCollectionIds = string.Join(",", rdsCollectionIds),
            AccessToCloudFolder = string.Join(",", _cynedexCloudFoldersController.Value.GetEnterpriseFoldersFast(data.ItemId, Providers.Base.HostedSolution.CynedexStorageSpaces.FolderType.System)
                .SelectMany(f => (_cynedexCloudFoldersController.Value.GetFolderPermissions(data.ItemId, f.Name, true)?.Permissions ?? Array.Empty<ESPermission>())
                    .Where(p => !p.IsGroup && p.UserAccointId == data.AccountId).Select(p => f.Name + ":" + p.Access))),
            IsOneDriveExists = account.IsO365Account && !string.IsNullOrEmpty(data.OneDriveNewOwner),
            OneDriveRetentionDays = data.OneDriveRetentionDays,
            OneDriveNewOwner = data.OneDriveNewOwner
        };
    }

    // Answers as GetExchangeAccountArchives does.
    public List<ExchangeAccountArchive> GetExchangeAccountArchivesWithAdditionalChecking(int itemId, int accountId)
    {
        return GetExchangeAccountArchives(itemId, accountId);
    }

    // Runs UpdateSecurityComplianceMfaStateForUserInternal after the caller's checks, as GetExchangeAccountDisplayName checks.
    public void UpdateSecurityComplianceMfaStateForUser(int itemId, int accountId)
    {
        if (CheckOrganizationDomainChange(itemId, out _) < 0)
            throw new UnauthorizedAccessException("Access denied");
        UpdateSecurityComplianceMfaStateForUserInternal(itemId, accountId);
    }

    /// <summary>The two-factor code delivered by the chosen (else the account's own) provider: by e-mail or by SMS. The login
    /// is the account's user principal name; the e-mail is a plain message (the owner's PeerTwoFactorCodeLetter template is
    /// for panel users).</summary>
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
    /// name, user principal name or account id; a group counts as itself). ExchangeAccount carries no permission field, so
    /// "with permissions" narrows the list (the portal's user selector in permission mode).
    /// </summary>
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
    /// GetOrganizationUsersWithExtraData), their stored panel fields kept (FillFromDbAccount). organizationServiceId, when
    /// given, limits the batch to that service. addFolderStatsInfo gives each user its personal folder ("yes"/"no", its quota
    /// and size in GB) from ICynedexCloudFoldersController.GetCloudFoldersReport of the organization's personal folders; no
    /// shared state is written, so lockingOperations is not needed.
    /// </summary>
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
        foreach (var organization in addFolderStatsInfo
            ? result.GroupBy(u => u.ItemId)
            : Enumerable.Empty<IGrouping<int, OrganizationUserExtra>>())
        {
            var personal = Providers.Base.HostedSolution.CynedexStorageSpaces.FolderType.HomeFolder;
            var folders = _cynedexCloudFoldersController.Value.GetEnterpriseFoldersFast(organization.Key, personal)
                ?? new List<Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpaceFolder>();
            var rows = (_cynedexCloudFoldersController.Value.GetCloudFoldersReport(0, organization.Key, false, true)
                    ?? new List<CloudFoldersReport>())
                .SelectMany(r => r.Organizations ?? new List<CloudFoldersReportItemOrganization>())
                .SelectMany(o => o.CloudFolders ?? new List<CloudFoldersReportItemFolder>())
                .ToList();
            foreach (var user in organization)
            {
                var name = folders.FirstOrDefault(f => f.AccountID == user.AccountId)?.Name;
                var row = name == null ? null : rows.FirstOrDefault(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
                user.PersonalFolder = row == null ? "no" : "yes";
                user.PersonalFolderAllocatedSpace = row?.Quota.ToString(CultureInfo.InvariantCulture);
                user.PersonalFolderUsedSpace = row?.Size.ToString(CultureInfo.InvariantCulture);
            }
        }
        return result.ToArray();
    }

    /// <summary>
    /// The directory users of the organization (every organization of the user's spaces when itemId is 0) that no panel
    /// account holds, with their last logon and creation time where the directory gives them.
    /// </summary>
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

    #region No store, model field, agent or Microsoft Online call serves these

    public bool IsUserRestorableFromAzureRecycleBin(int itemId, int accountId) => throw new NotSupportedException("Whether a deleted user is in the Azure recycle bin cannot be read: no Microsoft Online call reads a deleted user.");

    public void UpdateSecurityComplianceMfaStateForUserInternal(int itemId, int accountId) => throw new NotSupportedException("The MFA compliance state of a user cannot be recomputed: nothing stores it.");
    /// <summary>
    /// Removes the admin user from the organization's Microsoft 365 tenant (the agent's RemoveO365User, found by principal
    /// name); nothing without a Microsoft Online service.
    /// </summary>
    public void DeleteTenantAdmin(int itemId, string adminPrincipalName)
    {
        var mos = _serviceProvider.GetRequiredService<MicrosoftOnlineServices.IMicrosoftOnlineServiceUtils>().GetMicrosoftOnlineService(out var settings, itemId);
        if (mos == null)
            return;
        var result = mos.RemoveO365User(settings, adminPrincipalName, null);
        if (result?.IsSuccess != true)
            throw new InvalidOperationException("The tenant admin " + adminPrincipalName + " was not removed: " + string.Join("; ", result?.ErrorCodes ?? new List<string>()));
    }
    /// <summary>
    /// The account's remote AD side as the user pages set it: created in the device's directory (with the password) when a
    /// device is given; when remote AD is allowed, mapped to exactly the given remote users (those no longer given are unmapped).
    /// </summary>
    public void SetupRemoteAdMapping(int? createInRemoteAdDeviceId, int itemId, int accountId, string passwordString, List<RemoteAdUser> newRemoteAdMappedUsers, bool isRemoteAdAllowed)
    {
        var remoteAd = _serviceProvider.GetRequiredService<WindowsAgent.IRemoteAdController>();
        if (createInRemoteAdDeviceId.HasValue)
            remoteAd.CreateUserInRemoteAd(itemId, accountId, createInRemoteAdDeviceId.Value, passwordString);
        if (!isRemoteAdAllowed)
            return;
        var mapped = newRemoteAdMappedUsers ?? new List<RemoteAdUser>();
        foreach (var user in (remoteAd.GetOrgUserRemoteUsers(itemId, accountId) ?? new List<RemoteAdUser>()).Where(old => mapped.All(m => m.Id != old.Id)))
            remoteAd.UnmapRemoteAdUsers(user.DeviceId, user.Id);
        foreach (var user in mapped)
            remoteAd.MapRemoteAdUsers(user.DeviceId, user.Id, accountId);
    }

    #endregion
}

public partial class OrganizationController
{
    /// <summary>Whether the active user requests queue is on: the system setting PendingActiveUserRequestsSettings/PendingActiveUserRequestsEnabled (off when unset).</summary>
    public bool IsPendingActiveUserRequestsEnabled() =>
        _systemController.Value.GetSystemSettings(SystemSettings.PENDING_ACTIVE_USER_REQUESTS_SETTINGS)?
            .GetValueOrDefault(SystemSettings.PENDING_ACTIVE_USER_REQUESTS_ENABLED, false) ?? false;
}

// IOrganizationController: the per-organization schedules the scheduled-tasks policy asks for.
// The policy is the space owner's ScheduledTasksParametersPolicy setting (UserSettings.SCHEDULED_TASKS_PARAMETERS_*),
// one value per task holding that task's parameter model (TalleRex.EnterpriseServer.Base Scheduling/Models) as JSON; where none is stored no
// schedule is created or removed.
public partial class OrganizationController
{
    private T ReadScheduledTaskPolicy<T>(int packageId, string taskKey) where T : class
    {
        var package = _packageController.Value.GetPackage(packageId);
        if (package == null)
            return null;
        var value = _userController.Value.GetUserSettings(package.UserId, UserSettings.SCHEDULED_TASKS_PARAMETERS_POLICY)?[taskKey];
        return string.IsNullOrWhiteSpace(value) ? null : JsonConvert.DeserializeObject<T>(value);
    }

    // The policy's ServiceLevelIds: null or empty covers every organization, else the organization's service level must
    // be listed (as RepairSharepointOnlineOneDriveShortcutsTaskParams says).
    private bool IsServiceLevelEligible(int itemId, int[] serviceLevelIds)
    {
        if (serviceLevelIds == null || serviceLevelIds.Length == 0)
            return true;
        var levelId = GetOrganizationGeneralSettings(itemId)?.OrganizationServiceLevelId;
        return levelId.HasValue && serviceLevelIds.Contains(levelId.Value);
    }

    private bool HasOrganizationSchedule(List<ScheduleInfo> known, string taskId, string organizationParameter, int itemId)
    {
        var id = itemId.ToString(CultureInfo.InvariantCulture);
        if (known != null && known.Any(s => string.Equals(s.TaskId, taskId, StringComparison.OrdinalIgnoreCase)
            && (s.Parameters ?? Array.Empty<ScheduleTaskParameterInfo>()).Any(p => p.ParameterId == organizationParameter && p.ParameterValue == id)))
            return true;
        return _schedulerController.Value.GetSchedulersByTask(taskId, organizationParameter, id).Any();
    }

    // A schedule of the policy's settings (the scheduler's defaults where the policy has none) named as
    // ActiveUserRolesComplianceScheduleRules.GetScheduleName names its schedules; added and appended to known.
    private void AddPolicySchedule(Organization org, int packageId, List<ScheduleInfo> known, ResultObject result, ScheduleInfo policySchedule, string title, string taskId, params ScheduleTaskParameterInfo[] parameters)
    {
        var source = ActiveUserRolesComplianceScheduleRules.NormalizePolicySchedule(policySchedule);
        var schedule = new ScheduleInfo
        {
            ScheduleName = $"{title} for '{org.Name}'",
            TaskId = taskId,
            PackageId = packageId,
            ScheduleTypeId = source.ScheduleTypeId,
            PriorityId = source.PriorityId,
            StartTime = source.StartTime,
            FromTime = source.FromTime,
            ToTime = source.ToTime,
            Interval = source.Interval,
            MonthDay = source.MonthDay,
            WeekDays = source.WeekDays,
            WeekMonthDay = source.WeekMonthDay,
            MaxExecutionTime = source.MaxExecutionTime,
            Enabled = source.Enabled,
            Parameters = parameters,
        };
        foreach (var parameter in parameters)
            parameter.TaskId = taskId;
        schedule.ScheduleId = _schedulerController.Value.AddScheduleInternal(schedule);
        known?.Add(schedule);
        result?.InfoMessages.Add($"Schedule '{schedule.ScheduleName}' created.");
    }

    /// <summary>The organization's user-sync schedule (MosO365UserSyncTask) from the AadUsersSyncTask policy, unless it has one;
    /// a stored policy asks for the task (MosO365UsersSyncTaskParameters has no Enabled flag).</summary>
    public void CreateUserSyncTaskByPolicyForOrg(int userId, Organization org, ResultObject result, int packageId, List<ScheduleInfo> allschedules)
    {
        var policy = ReadScheduledTaskPolicy<MosO365UsersSyncTaskParameters>(packageId, UserSettings.SCHEDULED_TASKS_PARAMETERS_AAD_USERS_SYNC_TASK);
        if (policy == null || HasOrganizationSchedule(allschedules, MosO365UserSyncTask.TaskId, MosO365UserSyncTask.OrganizationItemId, org.Id))
            return;
        AddPolicySchedule(org, packageId, allschedules, result, policy.ScheduleInfo, policy.TaskNameTitle ?? MosO365UsersSyncTaskParameters.OfficeUserAccountSynchronization, MosO365UserSyncTask.TaskId,
            ScheduleParameter(MosO365UserSyncTask.OrganizationItemId, org.Id.ToString(CultureInfo.InvariantCulture)),
            ScheduleParameter(MosO365UserSyncTask.EmailAddressesParameter, policy.EmailAddressToNotify ?? string.Empty),
            ScheduleParameter(MosO365UserSyncTask.SyncUsersParameter, policy.SyncUsers),
            ScheduleParameter(MosO365UserSyncTask.SyncGroupsParameter, policy.SyncGroups),
            ScheduleParameter(MosO365UserSyncTask.GroupAdMasterSyncModeParameter, policy.GroupAdMasterSyncMode),
            ScheduleParameter(MosO365UserSyncTask.SyncLicensesParameter, policy.SyncLicenses),
            ScheduleParameter(MosO365UserSyncTask.SyncAttributesAndRolesParameter, policy.SyncUsersAttributesAndRoles),
            ScheduleParameter(MosO365UserSyncTask.IsAttributeSyncTestModeParameter, policy.IsSyncUsersAttributesTestMode),
            ScheduleParameter(MosO365UserSyncTask.AadUserSyncPriorityParameter, policy.AadUserSyncPriority),
            ScheduleParameter(MosO365UserSyncTask.SyncEmailAddressesParameter, policy.SyncEmailAddresses),
            ScheduleParameter(MosO365UserSyncTask.SyncUnmatchedPrimaryEmailsParameter, policy.IsSyncUnmatchedPrimaryEmails),
            ScheduleParameter(MosO365UserSyncTask.SyncDomainsParameter, policy.SyncDomains),
            ScheduleParameter(MosO365UserSyncTask.FixSubscriptionsQuantityParameter, policy.FixSubscriptionsQuantity),
            ScheduleParameter(MosO365UserSyncTask.SyncAzureBudgets, policy.SyncAzureBudgets),
            ScheduleParameter(MosO365UserSyncTask.SyncAdministrativeUnits, policy.SyncAdministrativeUnits),
            ScheduleParameter(MosO365UserSyncTask.RemoveOrphanedDListsParameter, policy.RemoveOrphanedDLists),
            ScheduleParameter(MosO365UserSyncTask.DeleteUnmatchedUsersParameter, policy.DeleteUnmatchedUsers),
            ScheduleParameter(MosO365UserSyncTask.DeleteUnmatchedGroupsParameter, policy.DeleteUnmatchedGroups));
    }

    /// <summary>
    /// Every policy schedule the organization lacks: user sync, managed devices sync, Intune sync, OneDrive shortcut repair
    /// and the active user roles compliance check. A failing one is added to result (when given) and the others still run.
    /// </summary>
    public void CreateScheduledTaskByPolicyForOrg(int userId, Organization org, ResultObject result, int packageId, List<ScheduleInfo> allschedules)
    {
        void Run(string name, Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                if (result == null)
                    _taskManager.WriteError(ex, name);
                else
                    result.AddError(name, ex);
            }
        }
        Run("User sync schedule", () => CreateUserSyncTaskByPolicyForOrg(userId, org, result, packageId, allschedules));
        Run("Managed devices sync schedule", () =>
        {
            var policy = ReadScheduledTaskPolicy<ManagedDevicesSyncTaskParameters>(packageId, UserSettings.SCHEDULED_TASKS_PARAMETERS_MANAGED_DEVICES_SYNC_TASK);
            if (policy == null || !policy.Enabled || !IsServiceLevelEligible(org.Id, policy.ServiceLevelIds)
                || HasOrganizationSchedule(allschedules, AzureManagedDevicesSyncTask.ScheduleTaskId, AzureManagedDevicesSyncTask.OrganizationID, org.Id))
                return;
            AddPolicySchedule(org, packageId, allschedules, result, policy.ScheduleInfo, policy.TaskNameTitle ?? ManagedDevicesSyncTaskParameters.AzureManagedDevicesSync, AzureManagedDevicesSyncTask.ScheduleTaskId,
                ScheduleParameter(AzureManagedDevicesSyncTask.OrganizationID, org.Id.ToString(CultureInfo.InvariantCulture)));
        });
        Run("Intune sync schedule", () =>
        {
            var policy = ReadScheduledTaskPolicy<IntuneSyncTaskParameters>(packageId, UserSettings.SCHEDULED_TASKS_PARAMETERS_INTUNE_SYNC_TASK);
            if (policy == null || !policy.Enabled || !IsServiceLevelEligible(org.Id, policy.ServiceLevelIds)
                || HasOrganizationSchedule(allschedules, IntuneAppsSyncTask.ScheduleTaskId, IntuneAppsSyncTask.OrgItemIdParam, org.Id))
                return;
            AddPolicySchedule(org, packageId, allschedules, result, policy.ScheduleInfo,
                string.IsNullOrEmpty(policy.TaskName) ? IntuneSyncTaskParameters.DefaultTaskName : policy.TaskName,
                IntuneAppsSyncTask.ScheduleTaskId,
                ScheduleParameter(IntuneAppsSyncTask.OrgItemIdParam, org.Id.ToString(CultureInfo.InvariantCulture)));
        });
        Run("OneDrive shortcuts repair schedule", () => ReconcileRepairOneDriveShortcutsTaskForOrg(org.Id));
        Run("Active user roles compliance schedule", () => ReconcileActiveUserRolesComplianceCheckTaskForOrg(org.Id));
    }

    /// <summary>Creates the organization's OneDrive shortcut repair schedule when the enabled policy covers it and none exists.</summary>
    public void ReconcileRepairOneDriveShortcutsTaskForOrg(int orgItemId)
    {
        var org = GetOrganization(orgItemId);
        if (org == null)
            return;
        var policy = ReadScheduledTaskPolicy<RepairSharepointOnlineOneDriveShortcutsTaskParams>(org.PackageId, UserSettings.SCHEDULED_TASKS_PARAMETERS_REPAIR_ONEDRIVE_SHORTCUTS_TASK);
        if (policy == null || !policy.Enabled || !IsServiceLevelEligible(orgItemId, policy.ServiceLevelIds)
            || HasOrganizationSchedule(null, RepairSharepointOnlineOneDriveShortcutsTask.ScheduleTaskId, RepairSharepointOnlineOneDriveShortcutsTask.OrganizationIdParameter, orgItemId))
            return;
        AddPolicySchedule(org, org.PackageId, null, null, policy.ScheduleInfo, string.IsNullOrEmpty(policy.TaskNameTitle) ? "Repair OneDrive Shortcuts" : policy.TaskNameTitle,
            RepairSharepointOnlineOneDriveShortcutsTask.ScheduleTaskId,
            ScheduleParameter(RepairSharepointOnlineOneDriveShortcutsTask.OrganizationIdParameter, orgItemId.ToString(CultureInfo.InvariantCulture)),
            ScheduleParameter(RepairSharepointOnlineOneDriveShortcutsTask.EmailParameter, policy.Email ?? string.Empty),
            ScheduleParameter(RepairSharepointOnlineOneDriveShortcutsTask.FindErrorsOnlyParameter, policy.FindErrorsOnly));
    }

    /// <summary>
    /// Creates, removes or keeps the organization's active user roles compliance schedule as
    /// ActiveUserRolesComplianceScheduleRules.Decide says for the policy, the organization's eligibility, its existing
    /// schedule (removed only when it still looks auto-created) and any all-organizations schedule of its space chain.
    /// </summary>
    public void ReconcileActiveUserRolesComplianceCheckTaskForOrg(int orgItemId)
    {
        var org = GetOrganization(orgItemId);
        if (org == null)
            return;
        var policy = ReadScheduledTaskPolicy<ActiveUserRolesComplianceCheckTaskParams>(org.PackageId, UserSettings.SCHEDULED_TASKS_PARAMETERS_ACTIVE_USER_ROLES_COMPLIANCE_CHECK_TASK)
            ?? new ActiveUserRolesComplianceCheckTaskParams();
        var taskId = ActiveUserRolesComplianceCheckTask.ScheduleTaskId;
        var all = _schedulerController.Value.GetSchedulersByTask(taskId) ?? new List<ScheduleInfo>();
        foreach (var schedule in all)
            schedule.Parameters ??= _schedulerController.Value.GetScheduleParameters(taskId, schedule.ScheduleId)?.ToArray();
        var id = orgItemId.ToString(CultureInfo.InvariantCulture);
        var existing = all.FirstOrDefault(s => s.PackageId == org.PackageId && (s.Parameters ?? Array.Empty<ScheduleTaskParameterInfo>())
            .Any(p => p.ParameterId == ActiveUserRolesComplianceCheckTask.OrganizationIdParameter && p.ParameterValue?.Trim() == id));
        var expected = ActiveUserRolesComplianceScheduleRules.BuildSchedule(orgItemId, org.Name, org.PackageId, policy);

        var action = ActiveUserRolesComplianceScheduleRules.Decide(policy.Enabled, IsServiceLevelEligible(orgItemId, policy.ServiceLevelIds), existing != null,
            () => ActiveUserRolesComplianceScheduleRules.IsAutoCreated(existing, expected,
                (_schedulerController.Value.GetScheduleNotificationGroups(existing.ScheduleId).GetAwaiter().GetResult() ?? Array.Empty<int>()).Length > 0),
            () => ActiveUserRolesComplianceScheduleRules.FindCoveringAllOrganizationsSchedule(all, PackageChain(org.PackageId)) != null);

        if (action == ActiveUserRolesComplianceScheduleAction.Create)
            _schedulerController.Value.AddScheduleInternal(expected);
        else if (action == ActiveUserRolesComplianceScheduleAction.Delete)
            _schedulerController.Value.DeleteSchedule(existing.ScheduleId);
    }

    /// <summary>
    /// Puts the Intune sync schedule (IntuneAppsSyncTask, the Intune sync that takes an organization) of each Microsoft
    /// 365 organization of the user in line with the owner's IntuneSyncTask policy: an organization the enabled policy
    /// covers gets its schedule, or has its schedule's timing set to the policy's; a schedule of an organization the
    /// policy no longer covers is removed.
    /// </summary>
    public void UpdateIntuneScheduleForAllOrgs(int userId)
    {
        foreach (var org in GetOrganizationsWithO365Settings(userId))
        {
            try
            {
                var policy = ReadScheduledTaskPolicy<IntuneSyncTaskParameters>(org.PackageId, UserSettings.SCHEDULED_TASKS_PARAMETERS_INTUNE_SYNC_TASK);
                var existing = _schedulerController.Value.GetSchedulersByTask(IntuneAppsSyncTask.ScheduleTaskId, IntuneAppsSyncTask.OrgItemIdParam,
                    org.Id.ToString(CultureInfo.InvariantCulture)).FirstOrDefault();
                if (policy == null || !policy.Enabled || !IsServiceLevelEligible(org.Id, policy.ServiceLevelIds))
                {
                    if (existing != null)
                        _schedulerController.Value.DeleteSchedule(existing.ScheduleId);
                }
                else if (existing == null)
                    AddPolicySchedule(org, org.PackageId, null, null, policy.ScheduleInfo, string.IsNullOrEmpty(policy.TaskName) ? IntuneSyncTaskParameters.DefaultTaskName : policy.TaskName,
                        IntuneAppsSyncTask.ScheduleTaskId, ScheduleParameter(IntuneAppsSyncTask.OrgItemIdParam, org.Id.ToString(CultureInfo.InvariantCulture)));
                else
                {
                    var schedule = _schedulerController.Value.GetScheduleInternal(existing.ScheduleId) ?? existing;
                    var source = ActiveUserRolesComplianceScheduleRules.NormalizePolicySchedule(policy.ScheduleInfo);
                    schedule.ScheduleTypeId = source.ScheduleTypeId;
                    schedule.StartTime = source.StartTime;
                    schedule.FromTime = source.FromTime;
                    schedule.ToTime = source.ToTime;
                    schedule.Interval = source.Interval;
                    schedule.MonthDay = source.MonthDay;
                    schedule.WeekDays = source.WeekDays;
                    schedule.WeekMonthDay = source.WeekMonthDay;
                    schedule.Enabled = source.Enabled;
                    schedule.Parameters ??= _schedulerController.Value.GetScheduleParameters(IntuneAppsSyncTask.ScheduleTaskId, schedule.ScheduleId)?.ToArray();
                    _schedulerController.Value.UpdateSchedule(schedule);
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Intune sync schedule of " + org.Name);
            }
        }
    }

    // The space and its parent spaces, nearest first.
    private List<int> PackageChain(int packageId)
    {
        var chain = new List<int>();
        for (var package = _packageController.Value.GetPackage(packageId); package != null && !chain.Contains(package.PackageId);
             package = package.ParentPackageId > 0 ? _packageController.Value.GetPackage(package.ParentPackageId) : null)
            chain.Add(package.PackageId);
        return chain;
    }
}

// IOrganizationController: approving or rejecting a pending active user request, and the account's state
// after a cancelled deletion.
public partial class OrganizationController
{
    /// <summary>
    /// Rejects the pending request (with its reason) or approves it: a create request creates the user (a new policy
    /// password), writes its attributes and carries out the rest of the request, an update request writes the changed
    /// attributes, service level and device profile, a disable request disables the account of the request's user name.
    /// The row is then marked processed.
    /// The country is written as the code of CountryId; the activation date does not defer the approval (no task reads it),
    /// and the birth and hire dates have no member to keep them.
    /// </summary>
    public async Task ProcessActiveUserRequest(int requestId, bool isApproved, string rejectionReason)
    {
        PendingActiveUserRequestsEntity row;
        using (var db = _dbContextFactory.Value.Create())
            row = db.PendingActiveUserRequests.FirstOrDefault(r => r.Id == requestId);
        if (row == null)
            throw new ItemNotFoundException("Active user request not found");
        if (row.Status != (int)ActiveUserRequestStatus.Pending)
            throw new InvalidOperationException("The active user request was processed already.");

        if (isApproved)
        {
            switch ((ActiveUserRequestType)row.Type)
            {
                case ActiveUserRequestType.CreateUser:
                    ApproveCreateUserRequest(JsonConvert.DeserializeObject<CreateActiveUserRequestData>(row.Payload));
                    break;
                case ActiveUserRequestType.UpdateUser:
                    ApproveUpdateUserRequest(JsonConvert.DeserializeObject<UpdateActiveUserRequestData>(row.Payload));
                    break;
                default:
                    await DisableOrganizationUserAccountExt(row.OrganizationId, GetAccountIdByUserPrincipalName(row.OrganizationId, row.Username) is var id && id > 0 ? id : throw new ItemNotFoundException("Account not found"),
                        new DisableUserOptions { DisableUser = true });
                    break;
            }
        }

        using (var db = _dbContextFactory.Value.Create())
        {
            var stored = db.PendingActiveUserRequests.First(r => r.Id == requestId);
            stored.Status = (int)(isApproved ? ActiveUserRequestStatus.Approved : ActiveUserRequestStatus.Rejected);
            stored.RejectionReason = isApproved ? null : rejectionReason;
            stored.ProcessedDate = DateTimeOffset.UtcNow;
            stored.ProcessedByUserId = _securityContext.User.UserId;
            await db.SaveChangesAsync();
        }
    }

    // The country is the code of the request's CountryId (GetAllCountries). After the user's settings: the password request
    // (e-mail to the alternate address, SMS), the mailbox logon blocking exclusion, the disclaimer, the signatures, the
    // personal folder (named after the user, size in GB), access to the shared folders (comma-separated, with the access
    // type) and, for a Microsoft 365 user, a licence of each offer; those that fail are thrown together at the end.
    private void ApproveCreateUserRequest(CreateActiveUserRequestData data)
    {
        var itemId = data.OrganizationId;
        var password = NewPolicyPassword(GetOrganizationPasswordSettings(itemId));
        string accountName = null;
        var twoFactor = data.TwoFactorProvider == TwoFactorProvider.None || data.TwoFactorProvider == TwoFactorProvider.Undefined ? null : data.TwoFactorProvider.ToString();
        int accountId = CreateUser(itemId, data.DisplayName, data.AccountName, data.DomainName, password, null, true, false, null, ref accountName,
            data.IsO365User, twoFactor, data.DeviceProfileOverride, data.AlternateEmail);
        if (accountId < 0)
            throw new InvalidOperationException("The user was not created: " + accountId);

        var manager = data.ManagerAccountId.HasValue ? GetAccount(itemId, data.ManagerAccountId.Value) : null;
        var country = data.CountryId.HasValue
            ? ObjectUtils.CreateListFromDataReader<TalleRex.EnterpriseServer.Base.RegionalData.Country>(_dataProvider.GetAllCountries())
                .FirstOrDefault(c => c.Id == data.CountryId.Value)?.Code
            : null;
        int result = SetUserGeneralSettings(itemId, accountId, data.DisplayName, data.AlternateEmail, null, false, false, false, false,
            data.FirstName, data.Initials, data.LastName, data.Address, data.City, data.State, data.Zip, country, data.JobTitle, data.Company,
            data.Department, data.Office, manager?.AccountName, data.BusinessPhone, data.FaxPhone, data.HomePhone, data.MobilePhone,
            data.Extension1, data.DirectPhone, data.Extension2, data.Pager, data.WebPage, null, data.ExternalEmail, null, data.ServiceLevel,
            data.Vip, false, false, data.Location > 0 ? data.Location : null, twoFactor, false, data.DeviceProfileOverride, false, false, false,
            data.ExcludeFromMFACompliance, data.ExclusionReasonMFACompliance, null, false, false, false);
        if (result < 0)
            throw new InvalidOperationException("The new user's settings were not written: " + result);

        var failures = new List<string>();
        void Run(string part, Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                failures.Add(part + ": " + ex.Message);
            }
        }
        if (data.IsSendPasswordRequestEmail)
            Run("Password request e-mail", () => SendUserPasswordRequestEmail(itemId, accountId, "User creation", data.AlternateEmail));
        if (data.IsSendPasswordRequestMobile)
            Run("Password request SMS", () => ThrowIfFailed(
                SendUserPasswordRequestSms(itemId, accountId, "User creation", data.SendPasswordRequestMobile), "not sent"));
        if (data.BlockingExclude)
            Run("Mailbox logon blocking exclusion", () => SetAccountBlockingExcluding(accountId, true));
        if (data.DisclaimerId > 0)
            Run("Disclaimer", () => _exchangeServerController.Value.SetExchangeAccountDisclaimerId(itemId, accountId, data.DisclaimerId.Value));
        if (data.EmailSignatureId.HasValue || data.ReplySignatureId.HasValue)
            Run("Signatures", () => _exchangeServerController.Value
                .SetExchangeAccountSignaturesAsync(accountId, data.EmailSignatureId, data.ReplySignatureId, itemId).GetAwaiter().GetResult());
        if (data.BlockLocalSignatures)
            Run("Local signatures", () => _exchangeServerController.Value.SetSignatureBlockLocal(itemId, accountId, true));
        if (data.IsNeedSetPersonalFolder)
            Run("Personal folder", () => ThrowIfFailed(_cynedexCloudFoldersController.Value.CreatePersonalFolder(itemId, accountId, data.DisplayName,
                (int)(data.PersonalFolderSize * 1024), data.CreateQuotaSoft ? QuotaType.Soft : QuotaType.Hard, data.DriverLetter), "not created"));
        foreach (var folder in (data.AssignToSharedFolder ?? string.Empty)
            .Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries))
            Run("Shared folder " + folder, () =>
            {
                var permissions = _cynedexCloudFoldersController.Value.GetFolderPermissions(itemId, folder)
                    ?? throw new InvalidOperationException("Its permissions were not read.");
                ThrowIfFailed(_cynedexCloudFoldersController.Value.SetFolderPermission(itemId, folder, permissions.Permissions.Append(new ESPermission
                    { Account = accountName, Access = data.SharedFolderAccessType, UserAccointId = accountId }).ToArray()),
                    "its permissions were not set");
            });
        foreach (var offerId in data.IsO365User
            ? (data.OfferIds ?? Array.Empty<string>()).Where(o => !string.IsNullOrEmpty(o))
            : Enumerable.Empty<string>())
            Run("Licence " + offerId, () => ThrowIfFailed(_serviceProvider.GetRequiredService<MicrosoftOnlineServices.IOffice365LicensesController>()
                .AddO365LicenseToUser(new Providers.Base.MicrosoftOnlineServices.Office365.O365UserLicense
                    { ItemId = itemId, AccountId = accountId, OfferId = offerId }, true), "not assigned"));
        if (failures.Count > 0)
            throw new InvalidOperationException("The user " + accountName + " was created, but not all of the request was carried out: "
                + string.Join("; ", failures));
    }

    private void ApproveUpdateUserRequest(UpdateActiveUserRequestData data)
    {
        var account = LoadOrgAndAccount(data.OrganizationId, data.AccountId, out var org) ?? throw new ItemNotFoundException("Account not found");
        var user = GetOrganizationProxy(org.ServiceId).GetUserGeneralSettings(account.AccountName, org.OrganizationId) ?? throw new ItemNotFoundException("Account not found");
        if (!string.IsNullOrEmpty(data.DisplayName))
            user.DisplayName = data.DisplayName;
        if (data.Initials != null)
            user.Initials = data.Initials;
        if (data.ExternalEmail != null)
            user.ExternalEmail = data.ExternalEmail;
        if (data.ManagerAccountId > 0 && GetAccount(data.OrganizationId, data.ManagerAccountId) is { } manager)
            user.Manager = new OrganizationUser { AccountName = manager.AccountName };
        WriteDirectoryUser(org, account.AccountName, user);

        if (data.LevelId > 0)
            SetUserServiceLevel(data.OrganizationId, data.AccountId, data.LevelId);
        var stored = _exchangeServerController.Value.GetAccount(data.OrganizationId, data.AccountId);
        if (stored != null)
        {
            if (!string.IsNullOrEmpty(data.DisplayName))
                stored.DisplayName = data.DisplayName;
            if (data.DeviceProfileOverride > 0)
                stored.DeviceProfileOverride = data.DeviceProfileOverride;
            _exchangeServerController.Value.UpdateAccount(stored);
        }
    }

    /// <summary>
    /// After a cancelled or failed background deletion: the stored account, where it still stands, is active again. A
    /// deleted directory user is not recreated.
    /// </summary>
    public void RestoreUserStateAfterCancelDeleting(int itemId, int accountId)
    {
        var account = _exchangeServerController.Value.GetAccount(itemId, accountId);
        if (account == null)
        {
            _taskManager.WriteWarning("Account " + accountId + " no longer exists; nothing to restore.");
            return;
        }
        if (account.AccountStatus != ExchangeAccountStatus.Active)
            _exchangeServerController.Value.UpdateAccountStatus(account, ExchangeAccountStatus.Active);
    }
}
