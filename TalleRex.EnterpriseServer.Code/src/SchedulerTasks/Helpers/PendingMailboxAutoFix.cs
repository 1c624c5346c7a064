using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers
{
    /// <summary>
    /// Cross-run rule of "Fix Safe Options": a user's finding that was flagged pending in the
    /// previous run is fixed on the NEXT run, provided it is no longer pending and can be fixed now.
    /// </summary>
    public static class PendingMailboxAutoFix
    {
        /// <summary>Safe findings of a user that were pending in the previous run, grouped by user.</summary>
        public sealed record UserFix(int AccountId, string UserPrincipalName, IReadOnlyList<string> IssueKeys);

        /// <summary>
        /// Selects the findings to auto-fix this run. A fix is proposed only when the same finding
        /// (by key) was pending in the previous run AND is now fixable, not pending, not in conflict
        /// and not an outbound-delivery setting.
        /// </summary>
        public static List<UserFix> Select(
            IEnumerable<UserRoleComplianceResult> results,
            IReadOnlyDictionary<int, PreviousUserStatus> previous)
        {
            var fixes = new List<UserFix>();
            foreach (var result in results)
            {
                // Accounts with no previous-run status are skipped, so a first run never fixes
                // anything.
                if (!previous.TryGetValue(result.AccountId, out var prev))
                {
                    continue;
                }

                // Keys are matched case-insensitively, and issues with empty keys are ignored
                // because they cannot be matched across runs.
                var wasPending = prev.Issues.Where(i => i.IsPending && !string.IsNullOrEmpty(i.Key))
                    .Select(i => i.Key).ToHashSet(StringComparer.OrdinalIgnoreCase);
                if (wasPending.Count == 0)
                {
                    continue;
                }

                // A finding qualifies only if it was pending last run and is now settled, free of
                // conflict and fixable. Outbound-delivery settings are always excluded.
                var keys = result.Issues
                    .Where(i => !i.IsPending && !i.IsConflict && i.CanFix
                        && i.Kind != UserRoleSettingKind.OutboundDelivery
                        && !string.IsNullOrEmpty(i.Key) && wasPending.Contains(i.Key))
                    .Select(i => i.Key).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
                // Users with no qualifying keys are left out of the list entirely, rather than
                // added with an empty key list.
                if (keys.Count > 0)
                {
                    fixes.Add(new UserFix(result.AccountId, result.UserPrincipalName ?? string.Empty, keys));
                }
            }

            return fixes;
        }
    }
}
