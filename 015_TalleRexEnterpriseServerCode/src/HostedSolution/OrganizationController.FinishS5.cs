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
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using CultureInfo = global::System.Globalization.CultureInfo;
using static TalleRex.EnterpriseServer.Base.Scheduling.ScheduleTaskParamters;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

// IOrganizationController (session 15): the per-organization schedules the scheduled-tasks policy asks for.
// The policy is the space owner's ScheduledTasksParametersPolicy setting (UserSettings.SCHEDULED_TASKS_PARAMETERS_*),
// one value per task holding that task's parameter model (010 Scheduling/Models) as JSON; where none is stored no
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
    // be listed (RepairSharepointOnlineOneDriveShortcutsTaskParams' doc comment).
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

    /// <summary>The organization's user-sync schedule (MosO365UserSyncTask) from the AadUsersSyncTask policy, unless it has one.</summary>
    // Rests on: MosO365UsersSyncTaskParameters (no Enabled flag: a stored policy asks for the task) and the task's parameter names.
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
    /// Every policy schedule the organization lacks: user sync, managed devices sync, OneDrive shortcut repair and the
    /// active user roles compliance check. A failing one is added to result (when given) and the others still run.
    /// </summary>
    // Rests on: the scheduled-tasks policy keys whose task ids 010 names (the Intune sync key names no task, so it is left out).
    public void CreateScheduledTaskByPolicyForOrg(int userId, Organization org, ResultObject result, int packageId, List<ScheduleInfo> allschedules)
    {
        void Run(string name, Action action)
        {
            try { action(); }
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
        Run("OneDrive shortcuts repair schedule", () => ReconcileRepairOneDriveShortcutsTaskForOrg(org.Id));
        Run("Active user roles compliance schedule", () => ReconcileActiveUserRolesComplianceCheckTaskForOrg(org.Id));
    }

    /// <summary>Creates the organization's OneDrive shortcut repair schedule when the enabled policy covers it and none exists.</summary>
    // Rests on: RepairSharepointOnlineOneDriveShortcutsTaskParams and the task's parameter names; an existing schedule is
    // left as it is (as ActiveUserRolesComplianceScheduleRules.Decide leaves one).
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
