using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Scheduling.Models;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers
{
    /// <summary>
    /// Pure rules behind the Active User Roles Compliance Check automatic per-organization
    /// schedules. Kept free of database access so each rule is unit-testable in isolation.
    /// </summary>
    public static class ActiveUserRolesComplianceScheduleRules
    {
        /// <summary>Per-organization run times are spread over this many minutes so no single moment is overloaded.</summary>
        public const int StartSpreadMinutes = 120;

        private const string TaskId = "ACTIVE_USER_ROLES_COMPLIANCE_CHECK";
        private const string OrganizationIdParameter = "ORGANIZATION_ID";
        private const string EmailParameter = "EMAIL";

        /// <summary>
        /// Deterministic, policy-independent start-time offset (minutes into the window) for an organization.
        /// </summary>
        public static int GetStartOffsetMinutes(int orgItemId)
        {
            // Casting to uint first keeps a negative id from producing a negative offset. The
            // result is always in 0..119; for example, id 250 gives 10 and id -1 gives 4294967295
            // % 120 = 15.
            return (int)((uint)orgItemId % StartSpreadMinutes);
        }

        /// <summary>
        /// Shifts the policy start time by the organization's offset; a time of day that passes
        /// midnight wraps around on the same date.
        /// </summary>
        public static DateTimeOffset ApplyStartOffset(DateTimeOffset policyStart, int orgItemId)
        {
            TimeSpan timeOfDay = policyStart.TimeOfDay + TimeSpan.FromMinutes(GetStartOffsetMinutes(orgItemId));
            // The offset is under two hours, so a single subtraction of one day is enough to bring
            // the time back inside the day. For example, 23:30 plus 45 minutes becomes 00:15 on
            // the same date, not on the next day.
            if (timeOfDay >= TimeSpan.FromDays(1))
            {
                timeOfDay -= TimeSpan.FromDays(1);
            }

            // The original UTC offset is reused, so the shifted time keeps the policy's zone
            // offset and is never converted.
            return new DateTimeOffset(policyStart.Date.Add(timeOfDay), policyStart.Offset);
        }

        /// <summary>
        /// Returns <paramref name="scheduleInfo"/>, or the built-in default schedule when the stored one
        /// is missing or its schedule type or priority cannot be parsed.
        /// </summary>
        public static ScheduleInfo NormalizePolicySchedule(ScheduleInfo scheduleInfo)
        {
            // Only parseability is checked here. A stored schedule with an unknown type or
            // priority string is replaced completely by the default, not patched field by field.
            if (scheduleInfo == null
                || !Enum.TryParse<ScheduleType>(scheduleInfo.ScheduleTypeId, ignoreCase: true, out _)
                || !Enum.TryParse<SchedulePriority>(scheduleInfo.PriorityId, ignoreCase: true, out _))
            {
                return ActiveUserRolesComplianceCheckTaskParams.CreateDefaultScheduleInfo();
            }

            return scheduleInfo;
        }

        /// <summary>The schedule name for an organization: "{TaskNameTitle} for '{orgName}'".</summary>
        public static string GetScheduleName(ActiveUserRolesComplianceCheckTaskParams policy, string orgName)
        {
            // An empty title falls back to the task's default name. The name is later compared
            // ordinally in IsAutoCreated, so any change to this format makes existing schedules
            // stop looking auto-created.
            string title = string.IsNullOrEmpty(policy.TaskNameTitle)
                ? ScheduleTaskParamters.ActiveUserRolesComplianceCheckTask.DefaultTaskName
                : policy.TaskNameTitle;
            return $"{title} for '{orgName}'";
        }

        /// <summary>
        /// Builds the per-organization schedule from the policy: the policy's schedule settings with the
        /// start time shifted by a deterministic per-organization offset within the spread window (so runs
        /// do not all pile on one timestamp), plus the organization/email parameters.
        /// </summary>
        public static ScheduleInfo BuildSchedule(int orgItemId, string orgName, int packageId, ActiveUserRolesComplianceCheckTaskParams policy)
        {
            // The typed ScheduleType and Priority are read from the normalized source and written
            // back as strings. That keeps the Id strings and the enum values consistent even if
            // the stored Ids differed in case.
            ScheduleInfo source = NormalizePolicySchedule(policy.ScheduleInfo);

            var scheduleInfo = new ScheduleInfo();
            scheduleInfo.ScheduleName = GetScheduleName(policy, orgName);
            scheduleInfo.TaskId = ScheduleTaskParamters.ActiveUserRolesComplianceCheckTask.ScheduleTaskId;
            scheduleInfo.ScheduleTypeId = source.ScheduleType.ToString();
            scheduleInfo.ScheduleType = source.ScheduleType;
            // The offset depends only on the organization id, so rebuilding the schedule yields
            // the same start time, and IsAutoCreated can compare against it.
            scheduleInfo.StartTime = ApplyStartOffset(source.StartTime, orgItemId).DateTime;
            scheduleInfo.Interval = source.Interval;
            scheduleInfo.Enabled = source.Enabled;
            scheduleInfo.Priority = source.Priority;
            scheduleInfo.PriorityId = source.Priority.ToString();
            scheduleInfo.MaxExecutionTime = source.MaxExecutionTime;
            scheduleInfo.MonthDay = source.MonthDay;
            scheduleInfo.WeekDays = source.WeekDays;
            scheduleInfo.PackageId = packageId;
            // LastRun is copied from the policy schedule rather than reset.
            scheduleInfo.LastRun = source.LastRun;
            scheduleInfo.Parameters = new[]
            {
                new ScheduleTaskParameterInfo()
                {
                    DataType = ScheduleTaskParameterType.Integer,
                    ParameterId = ScheduleTaskParamters.ActiveUserRolesComplianceCheckTask.OrganizationIdParameter,
                    ParameterValue = orgItemId.ToString(CultureInfo.InvariantCulture),
                },
                new ScheduleTaskParameterInfo()
                {
                    DataType = ScheduleTaskParameterType.String,
                    ParameterId = ScheduleTaskParamters.ActiveUserRolesComplianceCheckTask.EmailParameter,
                    ParameterValue = policy.Email ?? string.Empty,
                },
            };

            return scheduleInfo;
        }

        /// <summary>Decides what the automatic scheduler should do for one organization, given its live facts.</summary>
        /// <param name="policyEnabled">The policy is enabled.</param>
        /// <param name="eligible">The organization is eligible under the policy criteria.</param>
        /// <param name="scheduleExists">A per-organization schedule exists at the evaluated package.</param>
        /// <param name="isAutoCreated">Deferred "looks auto-created?" check — only evaluated for an existing schedule of an ineligible organization.</param>
        /// <param name="isCovered">Deferred "already covered?" check — only evaluated when a new schedule would otherwise be created, so the common case costs no queries.</param>
        public static ActiveUserRolesComplianceScheduleAction Decide(
            bool policyEnabled,
            bool eligible,
            bool scheduleExists,
            Func<bool> isAutoCreated,
            Func<bool> isCovered)
        {
            // A disabled policy never deletes anything; existing schedules are left as they are.
            if (!policyEnabled)
            {
                return ActiveUserRolesComplianceScheduleAction.None;
            }

            if (!eligible)
            {
                if (!scheduleExists)
                {
                    return ActiveUserRolesComplianceScheduleAction.None;
                }

                // Only schedules that still match the generated form are removed. A schedule the
                // admin has edited is kept even though the organization is no longer eligible.
                return isAutoCreated() ? ActiveUserRolesComplianceScheduleAction.Delete : ActiveUserRolesComplianceScheduleAction.KeepEdited;
            }

            // An existing schedule is neither updated nor recreated, even if the policy settings
            // have changed since it was made.
            if (scheduleExists)
            {
                return ActiveUserRolesComplianceScheduleAction.None;
            }

            return isCovered() ? ActiveUserRolesComplianceScheduleAction.SkipCovered : ActiveUserRolesComplianceScheduleAction.Create;
        }

        /// <summary>
        /// A schedule looks auto-created when nothing the admin could have changed by hand deviates from
        /// what this system creates for that organization/package: the same settings, a start time of day
        /// equal to the expected one (or to <paramref name="startTimeWithoutOffset"/> when given), the same
        /// organization and email parameters, every other parameter blank, and no notification groups of
        /// its own.
        /// </summary>
        public static bool IsAutoCreated(ScheduleInfo existing, ScheduleInfo expected, bool hasNotificationGroups, DateTimeOffset? startTimeWithoutOffset = null)
        {
            // Notification groups can only be added by hand, so their presence alone marks the
            // schedule as edited.
            if (hasNotificationGroups)
            {
                return false;
            }

            if (!string.Equals(existing.TaskId, expected.TaskId, StringComparison.OrdinalIgnoreCase)
                || !string.Equals(existing.ScheduleName, expected.ScheduleName, StringComparison.Ordinal)
                || existing.PackageId != expected.PackageId
                || !string.Equals(existing.ScheduleTypeId, expected.ScheduleTypeId, StringComparison.OrdinalIgnoreCase)
                || !string.Equals(existing.PriorityId, expected.PriorityId, StringComparison.OrdinalIgnoreCase)
                || existing.Interval != expected.Interval
                || existing.MonthDay != expected.MonthDay
                || existing.WeekDays != expected.WeekDays
                || existing.MaxExecutionTime != expected.MaxExecutionTime
                || existing.Enabled != expected.Enabled
                || existing.HistoriesNumber != expected.HistoriesNumber
                || existing.MinimumRecordSeverityForSave != expected.MinimumRecordSeverityForSave
                || existing.FromTime.TimeOfDay != expected.FromTime.TimeOfDay
                || existing.ToTime.TimeOfDay != expected.ToTime.TimeOfDay
                || !IsStartTimeOfCreation(existing.StartTime, expected.StartTime, startTimeWithoutOffset))
            {
                return false;
            }

            // Both values are trimmed, and a missing parameter reads as an empty string, so two
            // schedules that both lack the organization parameter count as equal.
            var expectedOrg = GetParameter(existing, OrganizationIdParameter);
            var expectedAssignedOrg = GetParameter(expected, OrganizationIdParameter);
            if (!string.Equals(expectedOrg, expectedAssignedOrg, StringComparison.Ordinal))
            {
                return false;
            }

            // The email is compared case-insensitively, unlike the organization id and the
            // schedule name.
            if (!string.Equals(GetParameter(existing, EmailParameter), GetParameter(expected, EmailParameter), StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            // every parameter other than the two we create must be blank
            return (existing.Parameters ?? Array.Empty<ScheduleTaskParameterInfo>())
                .Where(p => !string.Equals(p.ParameterId, OrganizationIdParameter, StringComparison.OrdinalIgnoreCase)
                    && !string.Equals(p.ParameterId, EmailParameter, StringComparison.OrdinalIgnoreCase))
                .All(p => string.IsNullOrWhiteSpace(p.ParameterValue));
        }

        private static bool IsStartTimeOfCreation(DateTimeOffset existing, DateTimeOffset expected, DateTimeOffset? withoutOffset)
        {
            // The alternative time supports recognizing a schedule whose start time was built
            // without the per-organization offset. Only the time of day is compared, so a schedule
            // whose date has moved forward still matches.
            return existing.TimeOfDay == expected.TimeOfDay
                || (withoutOffset != null && existing.TimeOfDay == withoutOffset.Value.TimeOfDay);
        }

        // whether a schedule of this task is assigned to ALL organizations: a schedule
        // without any organization assignment (no ORGANIZATION_ID parameter) runs for every organization,
        // same way as a schedule with ORGANIZATION_ID <= 0, and this method treats them alike
        public static bool IsAllOrganizationsSchedule(ScheduleInfo schedule)
        {
            if (!string.Equals(schedule.TaskId, TaskId, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            string orgIdValue = GetParameter(schedule, OrganizationIdParameter);

            // An empty value, a zero value or a negative value all mean "every organization". A
            // value that is not a number does not count as all-organizations.
            return string.IsNullOrWhiteSpace(orgIdValue)
                || (int.TryParse(orgIdValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out int orgId)
                    && orgId <= 0);
        }

        // finds the first enabled all-organizations schedule whose package is
        // one of the given packages (typically the org's package chain), or null
        public static ScheduleInfo FindCoveringAllOrganizationsSchedule(
            IEnumerable<ScheduleInfo> schedules,
            IReadOnlyCollection<int> packageChain)
        {
            // Disabled schedules never provide coverage, so an organization covered only by a
            // disabled all-organizations schedule still gets its own schedule.
            return schedules.FirstOrDefault(s => s.Enabled && packageChain.Contains(s.PackageId) && IsAllOrganizationsSchedule(s));
        }

        private static string GetParameter(ScheduleInfo schedule, string parameterId)
        {
            return (schedule.Parameters ?? Array.Empty<ScheduleTaskParameterInfo>())
                .FirstOrDefault(p => string.Equals(p.ParameterId, parameterId, StringComparison.OrdinalIgnoreCase))
                ?.ParameterValue?.Trim() ?? string.Empty;
        }
    }
}
