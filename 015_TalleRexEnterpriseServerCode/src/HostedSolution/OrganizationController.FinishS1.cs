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

// IOrganizationController (session 15): creating and deleting organizations, their statistics and domain checks.
public partial class OrganizationController
{
    // The resource group whose service holds the organizations (the portal's IP allocation and BotController name it).
    private const string HostedOrganizationsGroup = "Hosted Organizations";

    /// <summary>
    /// Creates the organization's unit through the space's Hosted Organizations service, records it as an item of the
    /// space and as an Exchange organization, adds its first domain and keeps the chosen service level. Returns the new
    /// item id or the negative code of a failed check.
    /// </summary>
    // Rests on: the agent's CreateOrganization (001), PackageController.AddPackageItem as FtpServerController adds its
    // items, IDataProvider.AddExchangeOrganization, AddOrganizationDomain and OrganizationGeneralSettings.OrganizationServiceLevelId.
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
    // Rests on: IMicrosoftOnlineServicesController.CleanUpO365 (whose doc names both flags), IExchangeServerController.
    // DeleteOrganization, the agent's DeleteOrganization, IDataProvider.DeleteExchangeAccount, PackageController.DeletePackageItem.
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
    /// The organization's counts (GetOrganizationStatistics procedure) and the whole space's, against the space's
    /// HostedSolution.Users / DeletedUsers quotas and its service-level quotas.
    /// </summary>
    // Rests on: 018 Migration 3017's GetOrganizationStatistics columns, the quota names the portal checks
    // ("HostedSolution.Users", "HostedSolution.DeletedUsers") and "ServiceLevel." + level name as Members2Locations reads
    // them. Counters no procedure returns (O365, journaling, RDS, storage) stay 0.
    public OrganizationStatistics GetOrganizationStatistics(int itemId, bool withLog = false)
    {
        var org = GetOrganization(itemId, withLog);
        if (org == null)
            return null;

        var stats = new OrganizationStatistics();
        var own = ReadOrganizationStatisticsRow(itemId);
        stats.CreatedUsersCurrentOrganization = own.users;
        stats.DeletedUsersCurrentOrganization = own.deleted;
        foreach (var other in GetOrganizations(org.PackageId, true) ?? new List<Organization>())
        {
            var row = other.Id == itemId ? own : ReadOrganizationStatisticsRow(other.Id);
            stats.CreatedUsers += row.users;
            stats.DeletedUsers += row.deleted;
        }

        var cntx = _packageController.Value.GetPackageContext(org.PackageId);
        stats.AllocatedUsers = QuotaAllocated(cntx, "HostedSolution.Users");
        stats.AllocatedDeletedUsers = QuotaAllocated(cntx, "HostedSolution.DeletedUsers");
        if (cntx?.Quotas != null)
        {
            foreach (var quota in cntx.Quotas.Where(q => q.Key.StartsWith("ServiceLevel.", StringComparison.Ordinal)))
                stats.ServiceLevels.Add(quota.Value);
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
    // Rests on: the GetOrganizationStatistics procedure's columns and the quota names above ("HostedSolution.SecurityGroups",
    // "HostedSolution.Devices" as the portal names them).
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

    private (int users, int deleted) ReadOrganizationStatisticsRow(int itemId)
    {
        var table = new DataTable();
        using (var reader = _dataProvider.GetOrganizationStatistics(itemId))
            table.Load(reader);
        if (table.Rows.Count == 0)
            return (0, 0);
        return (Convert.ToInt32(table.Rows[0]["CreatedUsers"]), Convert.ToInt32(table.Rows[0]["DeletedUsers"]));
    }

    // The quota's allocated value; 0 when the space's plan has no such quota.
    private static int QuotaAllocated(PackageContext cntx, string quotaName)
    {
        return cntx?.Quotas != null && cntx.Quotas.TryGetValue(quotaName, out var quota) ? quota.QuotaAllocatedValue : 0;
    }

    /// <summary>Puts the online domain type onto the stored domain where they differ.</summary>
    // Rests on: its name and ChangeOrganizationDomainType; the only field both sides carry that a write exists for.
    public void CompareWithOnlineValuesAndFix(int itemId, int domainId, OrganizationDomainName domain)
    {
        var stored = GetOrganizationDomain(itemId, domainId);
        if (stored == null || domain == null || stored.DomainType == domain.DomainType)
            return;
        ChangeOrganizationDomainType(itemId, domainId, domain.DomainType);
    }

    /// <summary>An account name made unique with the organization's id: name_organizationId, as BuildAccountNameEx cuts it.</summary>
    // Rests on: its name and BuildAccountNameEx; no caller shows where the id goes, the end is taken.
    public string BuildAccountNameWithOrgId(Organization org, string name, string knownObject = null)
    {
        return BuildAccountNameEx(org, string.IsNullOrEmpty(org?.OrganizationId) ? name : name + "_" + org.OrganizationId, knownObject);
    }
}
