/*
 * Serves scheduler operations over HTTP POST, passing most calls straight to the injected
 * scheduler controller and adding caller checks before writes and some reads. Creating or updating
 * a schedule runs private checks in a fixed order: first the task's role level against the
 * caller's account type, then every organization ID found among the task parameters, and, for the
 * add actions only, the notification groups. GetScheduleStatus and the per-schedule
 * notification-group calls first confirm that the scheduler controller returns the requested
 * schedule. A failed check throws UnauthorizedAccessException before the scheduler controller is
 * asked to change anything.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base.Users;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.Base.MvcWebApi.Attributes;
using System.Linq;

namespace TalleRex.EnterpriseServer.Controllers
{
    [Authorize]
    [Route("[controller]/[action]")]
    public class esSchedulerController : ControllerBase
    {
        /// <summary>
        /// Source of all schedule data, and of the lookups the access checks rely on: the schedule
        /// itself, the task role level and the notification groups.
        /// </summary>
        private readonly ISchedulerController _schedulerController;
        /// <summary>
        /// Supplies the caller's account type and answers the organization and notification-group
        /// access questions used by the checks.
        /// </summary>
        private readonly SecurityContext _securityContext;

        /// <summary>
        /// Task parameter IDs whose values CheckScheduleOrganizations treats as organization IDs.
        /// They are matched ignoring case.
        /// </summary>
        internal static readonly string[] OrganizationParameterIds = new[]
        {
            "ORGANIZATION_ID",
            "ORGANIZATION_ITEM_ID",
            "ORG_ITEM_ID",
            "ITEM_ID",
            "SELECTED_ITEM_ID"
        };

        /// <summary>
        /// Tasks that a caller below the task's role level may still add or update through the
        /// NoRestrictions actions, which pass pageFlow as true. A null task ID never matches.
        /// </summary>
        internal static readonly string[] AccountFlowTaskIds = new[]
        {
            "SCHEDULE_TASK_CLOUD_FILES_CHECKUP_REPORT",
            "SCHEDULE_TASK_USERS_MFA_REPORT",
            "SCHEDULE_TASK_AZURE_IOT_MESSAGES",
            ScheduleTaskParamters.CustomerSnapshotReportTask.ScheduleTaskId,
            "SCHEDULE_TASK_CUSTOMERS_QUOTAS_REPORT",
            ScheduleTaskParamters.ReapplyGlobalSpamFilteringTask.ScheduleTaskId,
            ScheduleTaskParamters.AzureManagedDevicesSyncTask.ScheduleTaskId,
            "SCHEDULE_TASK_WINDOWS_AGENT_POLICY_REPORT"
        };

        public esSchedulerController(
            ISchedulerController schedulerController,
            SecurityContext securityContext)
        {
            _schedulerController = schedulerController;
            _securityContext = securityContext;
        }

        /// <summary>
        /// Throws unless the scheduler controller returns a schedule for this ID. A null result and
        /// a result carrying a different ScheduleId both count as denial.
        /// </summary>
        private void CheckScheduleAccess(int scheduleId)
        {
            var schedule = _schedulerController.GetSchedule(scheduleId);

            if (schedule is null || schedule.ScheduleId != scheduleId)
            {
                throw new UnauthorizedAccessException("Access to the schedule is denied.");
            }
        }

        /// <summary>
        /// Checks every task parameter that names an organization. A null schedule, a null
        /// parameter list or null entries leave nothing to check, so the method returns without
        /// throwing.
        /// </summary>
        private void CheckScheduleOrganizations(ScheduleInfo schedule)
        {
            foreach (var parameter in schedule?.Parameters ?? Array.Empty<ScheduleTaskParameterInfo>())
            {
                // Skips parameters with no ID, with an ID outside OrganizationParameterIds, or
                // with a value that is not a positive integer. For example, ORG_ITEM_ID = "42" is
                // checked as organization 42, while ITEM_ID = "0" or ITEM_ID = "abc" is passed
                // over.
                if (parameter?.ParameterId == null
                    || !OrganizationParameterIds.Contains(parameter.ParameterId, StringComparer.OrdinalIgnoreCase)
                    || !int.TryParse(parameter.ParameterValue, out var organizationId)
                    || organizationId <= 0)
                {
                    continue;
                }

                // The first organization the caller cannot reach ends the loop with an exception,
                // so later parameters are never examined.
                if (!_securityContext.HasAccessToOrganization(organizationId))
                {
                    throw new UnauthorizedAccessException("Access to the organization is denied.");
                }
            }
        }

        /// <summary>
        /// Compares the caller's level with the level stored for the task, where a lower number is
        /// a higher level. Admin passes outright, a reseller counts as 2 and any other account
        /// counts as 3.
        /// </summary>
        private void CheckScheduleTask(ScheduleInfo schedule, bool pageFlow)
        {
            var callerRole = _securityContext.AccountType;

            if (callerRole.HasFlag(PeerPermContext.Admin))
            {
                return;
            }

            int callerRoleId = callerRole.HasFlag(PeerPermContext.Reseller) ? 2 : 3;
            var taskId = schedule?.TaskId;
            // When no role level comes back, the code falls through to the exception at the end.
            int? taskRoleId = _schedulerController.GetScheduleTaskRoleId(taskId);

            if (taskRoleId.HasValue)
            {
                var roleId = taskRoleId.Value;

                // A task level of 0 is open to everyone. Otherwise the caller passes when its
                // number is not above the task's: a reseller (2) passes a level 3 task but not a
                // level 1 task. A plain account (3) passes only tasks at level 3 or above, unless
                // pageFlow is set and the task is in AccountFlowTaskIds.
                if (roleId == 0
                    || callerRoleId <= roleId
                    || (pageFlow && AccountFlowTaskIds.Contains(taskId)))
                {
                    return;
                }
            }

            throw new UnauthorizedAccessException("Access to the task is denied.");
        }

        /// <summary>
        /// Called only by the add actions. A null schedule, a null list or an empty list skips the
        /// group check.
        /// </summary>
        private void CheckNewScheduleNotificationGroups(ScheduleInfo schedule)
        {
            var notificationGroupIds = schedule?.NotificationGroupIds;

            if (notificationGroupIds is not null && notificationGroupIds.Length > 0)
            {
                // Blocks on the async check because the calling actions are synchronous.
                // GetAwaiter().GetResult() rethrows the UnauthorizedAccessException itself rather
                // than wrapping it in an AggregateException.
                CheckNotificationGroupsAccess(notificationGroupIds).GetAwaiter().GetResult();
            }
        }

        private async Task CheckNotificationGroupsAccess(int[] notificationGroupIds)
        {
            // A null array is replaced with an empty one before the security context is asked. The
            // whole set gets a single yes-or-no answer.
            var hasAccess = await _securityContext.HasAccessToNotificationGroups(notificationGroupIds ?? Array.Empty<int>());

            if (!hasAccess)
            {
                throw new UnauthorizedAccessException("Access to the notification group is denied.");
            }
        }

        [AiExposed]
        [HttpPost]
        [PeerRolesSecurity.Access(
            PeerPerm.Scheduler,
            PeerRoles.RoleAccessType.Read
        )]
        public DateTime GetSchedulerTime()
        {
            return _schedulerController.GetSchedulerTime();
        }

        [AiExposed]
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Scheduler, PeerRoles.RoleAccessType.Read)]
        public List<ScheduleTaskInfo> GetScheduleTasks(
            [ParameterAttributes.UserId] int userId)
        {
            return _schedulerController.GetScheduleTasks(userId);
        }

        [AiExposed]
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Scheduler, PeerRoles.RoleAccessType.Read)]
        public ScheduleInfo GetScheduleByTask(string taskId)
        {
            return _schedulerController.GetSchedulerByTask(taskId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Scheduler, PeerRoles.RoleAccessType.Read)]
        public DataSet GetSchedules(
            [ParameterAttributes.PackageId(false)] int packageId)
        {
            return _schedulerController.GetSchedules(packageId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Scheduler, PeerRoles.RoleAccessType.Read)]
        public DataSet GetSchedulesPaged(
            [ParameterAttributes.PackageId(false)] int packageId, bool recursive,
            string filterColumn, string filterValue, string sortColumn,
            int startRow, int maximumRows, int enabledFilter, int lastResultFilter = -1)
        {
            // lastResultFilter defaults to -1 when the request omits it. All paging and filter
            // values are passed through unchanged.
            return _schedulerController.GetSchedulesPaged(
                packageId, recursive,
                filterColumn, filterValue, sortColumn,
                startRow, maximumRows, enabledFilter, lastResultFilter);
        }

        [AiExposed]
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Scheduler, PeerRoles.RoleAccessType.Read)]
        public ScheduleInfo GetSchedule(int scheduleId)
        {
            return _schedulerController.GetSchedule(scheduleId);
        }

        [AiExposed]
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Scheduler, PeerRoles.RoleAccessType.Read)]
        public List<ScheduleTaskParameterInfo> GetScheduleParameters(string taskId, int scheduleId)
        {
            // If the lookup for an existing schedule throws and the caller is not an
            // administrator, the exception filter retries with schedule ID 0. Administrators, and
            // calls with scheduleId 0 or below, get the original exception.
            try
            {
                return _schedulerController.GetScheduleParameters(taskId, scheduleId);
            }
            catch (Exception) when (scheduleId > 0 && !_securityContext.IsAdministrator)
            {
                return _schedulerController.GetScheduleParameters(taskId, 0);
            }
        }

        [AiExposed]
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Scheduler, PeerRoles.RoleAccessType.Read)]
        public List<ScheduleTaskViewConfiguration> GetScheduleTaskViewConfigurations(string taskId)
        {
            return _schedulerController.GetScheduleTaskViewConfigurations(taskId);
        }

        [AiExposed]
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Scheduler, PeerRoles.RoleAccessType.Read)]
        public ScheduleTaskViewConfiguration GetScheduleTaskViewConfiguration(string taskId, string environment)
        {
            var scheduleTaskViewConfigurations =
                _schedulerController.GetScheduleTaskViewConfigurations(taskId);

            // Matches Environment with ordinal, case-sensitive equality and returns the first
            // match, or null when nothing matches.
            return scheduleTaskViewConfigurations.Find(configuration => configuration.Environment == environment);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Scheduler, PeerRoles.RoleAccessType.Update)]
        public int StartSchedule(int scheduleId)
        {
            return _schedulerController.StartSchedule(scheduleId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Scheduler, PeerRoles.RoleAccessType.Update)]
        public int StopSchedule(int scheduleId)
        {
            return _schedulerController.StopSchedule(scheduleId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Scheduler, PeerRoles.RoleAccessType.Update)]
        public int EnableOrDisableSchedule(int scheduleId, bool enable)
        {
            return _schedulerController.EnableOrDisableSchedule(scheduleId, enable);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Scheduler, PeerRoles.RoleAccessType.Create)]
        public int AddSchedule(
            [ParameterAttributes.PackageId(false)] ScheduleInfo schedule)
        {
            // The task check runs first, and all three checks must pass before anything is stored.
            CheckScheduleTask(schedule, false);
            CheckScheduleOrganizations(schedule);
            CheckNewScheduleNotificationGroups(schedule);
            return _schedulerController.AddSchedule(schedule);
        }

        [HttpPost]
        [PeerRolesSecurity.UnrestrictedAccess("Secured by PackageId and by the organization parameters of the task")]
        public int AddScheduleWithNoRestrictions(
            [ParameterAttributes.PackageId(false)] ScheduleInfo schedule)
        {
            // pageFlow is true here, so tasks in AccountFlowTaskIds are allowed even when the
            // caller's level is below the task's. The add then goes through AddScheduleInternal
            // rather than AddSchedule.
            CheckScheduleTask(schedule, true);
            CheckScheduleOrganizations(schedule);
            CheckNewScheduleNotificationGroups(schedule);
            return _schedulerController.AddScheduleInternal(schedule);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Scheduler, PeerRoles.RoleAccessType.Update)]
        public int UpdateSchedule(
            [ParameterAttributes.PackageId(false)] ScheduleInfo schedule)
        {
            // Unlike the add actions, updates do not run the notification-group check.
            CheckScheduleTask(schedule, false);
            CheckScheduleOrganizations(schedule);
            return _schedulerController.UpdateSchedule(schedule, true);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Scheduler, PeerRoles.RoleAccessType.Update)]
        public int UpdateScheduleWithNoRestrictions(
            [ParameterAttributes.PackageId(false)] ScheduleInfo schedule)
        {
            // Same as UpdateSchedule except that pageFlow is true, so AccountFlowTaskIds tasks
            // pass the role check.
            CheckScheduleTask(schedule, true);
            CheckScheduleOrganizations(schedule);
            return _schedulerController.UpdateSchedule(schedule, true);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Scheduler, PeerRoles.RoleAccessType.Delete)]
        public int DeleteSchedule(int scheduleId)
        {
            return _schedulerController.DeleteSchedule(scheduleId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Scheduler, PeerRoles.RoleAccessType.Delete)]
        public int DeleteScheduleWithNoRestrictions(int scheduleId)
        {
            return _schedulerController.DeleteSchedule(scheduleId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Scheduler, PeerRoles.RoleAccessType.Read)]
        [AiExposed]
        public List<ScheduleInfo> GetSchedulesByTask(
            [ParameterAttributes.PackageId(false)] int packageId,
            string taskId
        )
        {
            return _schedulerController.GetSchedulesByTask(packageId, taskId);
        }

        [HttpPost]
        [PeerRolesSecurity.UnrestrictedAccess("Secured by PackageId and returns only Enabled")]
        [AiExposed]
        public bool IsScheduleEnabled(
            [ParameterAttributes.PackageId(false)] int packageId,
            string taskId
        )
        {
            // Returns true if at least one schedule of the task in the package is enabled. An
            // empty list gives false.
            return _schedulerController.GetSchedulesByTask(packageId, taskId).Any(s => s.Enabled);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Scheduler, PeerRoles.RoleAccessType.Read)]
        [AiExposed]
        public async Task<ScheduleStatus> GetScheduleStatus(int scheduleId)
        {
            // Must run before the status lookup, so that an ID the scheduler controller does not
            // return throws instead of yielding a status.
            CheckScheduleAccess(scheduleId);
            return await _schedulerController.GetScheduleStatus(scheduleId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Scheduler, PeerRoles.RoleAccessType.Read)]
        public Dictionary<int, ScheduleStatus> GetSchedulesStatuses(int[] scheduleIds)
        {
            // Running statuses are left as they are. For each other ID, if the scheduler
            // controller returns no schedule, or one with a different ID, the status is reported
            // as Running instead of the looked-up value.
            var statuses = _schedulerController.GetSchedulesStatuses(scheduleIds);

            // ToArray copies the keys first, because the loop writes back into the same dictionary
            // and changing it during enumeration would throw.
            foreach (var scheduleId in statuses.Where(s => s.Value != ScheduleStatus.Running).Select(s => s.Key).ToArray())
            {
                var schedule = _schedulerController.GetSchedule(scheduleId);
                if (schedule is null || schedule.ScheduleId != scheduleId)
                {
                    statuses[scheduleId] = ScheduleStatus.Running;
                }
            }

            return statuses;
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Scheduler, PeerRoles.RoleAccessType.Read)]
        [AiExposed]
        public async Task<ScheduledTasksCountResult> GetScheduledTasksCount(
            [ParameterAttributes.UserId] int userId,
            [ParameterAttributes.PackageId(false)] int packageId)
        {
            return await _schedulerController.GetScheduledTasksCount(
                userId: userId, packageId: packageId
                );
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Scheduler, PeerRoles.RoleAccessType.Read)]
        [AiExposed]
        public async Task<int[]> GetScheduleNotificationGroups(int scheduleId)
        {
            // IDs of 0 or below return an empty array with neither the access check nor a lookup.
            if (scheduleId <= 0)
            {
                return Array.Empty<int>();
            }

            CheckScheduleAccess(scheduleId);
            return await _schedulerController.GetScheduleNotificationGroups(scheduleId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Scheduler, PeerRoles.RoleAccessType.Update)]
        public async Task SetScheduleNotificationGroups(int scheduleId, int[] notificationGroupIds)
        {
            CheckScheduleAccess(scheduleId);

            var existingNotificationGroupIds = await _schedulerController.GetScheduleNotificationGroups(scheduleId);

            // Only groups being added are checked. With existing {1, 2} and requested {2, 3}, only
            // {3} goes to the access check, so keeping or removing groups needs no group access.
            // Except also drops duplicates, and a null request checks an empty set.
            await CheckNotificationGroupsAccess((notificationGroupIds ?? Array.Empty<int>())
                .Except(existingNotificationGroupIds)
                .ToArray());

            // The caller's original array, including null, is what gets stored. The filtered array
            // is used only for the check.
            await _schedulerController.SetScheduleNotificationGroups(scheduleId, notificationGroupIds);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Scheduler, PeerRoles.RoleAccessType.Read)]
        [AiExposed]
        public async Task<PagedData<ScheduleInfo>> GetNotificationGroupScheduledTasks(
            int notificationGroupId,
            string filterValue,
            string orderBy,
            int pageSize,
            int pageIndex)
        {
            // The group must pass the access check before any of its tasks are read.
            await CheckNotificationGroupsAccess(new[] { notificationGroupId });
            return await _schedulerController.GetNotificationGroupScheduledTasks(
                notificationGroupId, filterValue, orderBy, pageSize, pageIndex);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.Scheduler, PeerRoles.RoleAccessType.Read)]
        public byte[] ExportScheduledTasks(
            [ParameterAttributes.PackageId(false)] int packageId, bool recursive,
            string filterColumn, string filterValue, string sortColumn,
            int enabledFilter, int lastResultFilter, string[] visibleColumns = null)
        {
            // visibleColumns defaults to null when omitted. It and the filter values are passed
            // through unchanged.
            return _schedulerController.ExportScheduledTasks(
                packageId, recursive,
                filterColumn, filterValue, sortColumn,
                enabledFilter, lastResultFilter, visibleColumns);
        }
    }
}
