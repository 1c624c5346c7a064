using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers
{
    /// <summary>
    /// Builds the issue-digest administrator email from the compliance check results.
    /// </summary>
    /// <remarks>
    /// The email reports what changed since the administrators were last notified; the full current
    /// state lives on the User Roles page in the control panel.
    /// </remarks>
    public static class ActiveUserRolesComplianceReportBuilder
    {
        /// <summary>
        /// Caps keep the email bounded for large organizations; users, issues and unverified users
        /// beyond them are only counted, as the "more" counts in the letter.
        /// </summary>
        public const int MaxListedUsers = 100;
        public const int MaxListedIssuesPerUser = 25;
        public const int MaxListedUnverifiedUsers = 50;
        /// <summary>
        /// Applies to the joined warning text of one unverified user, including the three-character
        /// ellipsis added by Truncate.
        /// </summary>
        private const int MaxReasonLength = 300;

        /// <summary>
        /// The day of the week on which the weekly digest lists every user with unresolved
        /// issues instead of only the issues that changed.
        /// </summary>
        public const DayOfWeek DigestDay = DayOfWeek.Monday;

        /// <summary>
        /// Uses the local time passed in, so the digest day follows the caller's clock, not UTC.
        /// </summary>
        public static bool IsDigestDay(DateTime localNow)
        {
            return localNow.DayOfWeek == DigestDay;
        }

        /// <summary>
        /// Decides whether an administrator is notified: only when there is something to report
        /// (unresolved issues) and, daily, when the set of issues changed since the last email or,
        /// weekly, on the digest day so that issues that keep being ignored are still reported.
        /// </summary>
        public static bool ShouldSend(bool hasChanges, bool isDigestDay, bool hasOutstanding)
        {
            return hasOutstanding && (hasChanges || isDigestDay);
        }

        /// <summary>
        /// Decides whether accounts whose notification pass was interrupted must be marked as
        /// unnotified again, so that the next run reports their issue set even when it equals
        /// the previous email (for example after a checker fix).
        /// </summary>
        /// <remarks>
        /// A run that was cancelled gets no delivery retry of its own, so an email that failed
        /// transiently (the failure watch counts provider failures too) or was queued but never
        /// sent by the background queue must be repeated by the next run rather than lost and
        /// recorded as delivered. A cancellation before any send also restores the baseline.
        /// </remarks>
        public static bool ShouldRestoreBaseline(ReportEmailOutcome? outcome, bool cancelledBeforeSend)
        {
            // A null outcome means nothing was sent; then only a cancellation before sending
            // restores the baseline.
            return cancelledBeforeSend || outcome == ReportEmailOutcome.Failed;
        }

        /// <summary>
        /// An email is worth retrying in the same run only when it failed transiently; other
        /// outcomes either need no retry or would only fail again within the same run.
        /// </summary>
        public static bool ShouldRetrySend(ReportEmailOutcome outcome)
        {
            return outcome == ReportEmailOutcome.Failed;
        }

        /// <summary>
        /// Decides whether a failed email is retried right away within the same run, rather than
        /// left for the next run (up to a day away). Only one failure is retried per run, and not
        /// within the wait budget that remains before the run's time limit - the hosting
        /// environment may kill a run that overruns, which would lose every account whose state
        /// was not yet saved.
        /// </summary>
        public static bool ShouldRetryInRun(
            ReportEmailOutcome outcome,
            bool sendFailedEarlierInRun,
            TimeSpan? remainingBudget,
            TimeSpan delay)
        {
            // A null budget means the run has no time limit, so only the earlier-failure rule
            // limits the retry. With 30 seconds left and a 30-second delay, the retry is skipped
            // because the budget must strictly exceed the delay.
            return ShouldRetrySend(outcome)
                && sendFailedEarlierInRun == false
                && (remainingBudget == null || remainingBudget.Value > delay);
        }

        /// <summary>
        /// Gets the accounts whose baseline must be restored when an interrupted run is
        /// cancelled - exactly the ones that were reported in an email that was not delivered
        /// (see <see cref="ShouldRestoreBaseline"/>).
        /// </summary>
        /// <remarks>
        /// The same predicate that selects the accounts to report selects the accounts that are
        /// restored, so the two can never drift apart as the selection criteria evolve.
        /// </remarks>
        public static List<int> GetAccountsToRestore(ActiveUserRolesComplianceAnalysis analysis)
        {
            // Keep this filter in line with the users that BuildLetter lists in a daily email, new
            // issues or newly unverified; otherwise a restored account and a reported one could
            // differ.
            return analysis.Users
                .Where(u => u.NewIssues.Count > 0 || (u.IsUnverified && u.NewlyUnverified))
                .Select(u => u.Result.AccountId)
                .ToList();
        }

        /// <summary>
        /// Determines whether two issues are the same finding. Issues are matched by their stable
        /// <see cref="UserRoleIssue.Key"/>; an issue only gets a fresh report when that check
        /// changes its finding (for example when a conflict appears, disappears or changes), not
        /// when the wording of a localized template is fixed. When an issue has no key, the
        /// description (its closest proxy) is the last resort.
        /// </summary>
        public static bool IsSameIssue(UserRoleIssue previous, UserRoleIssue current)
        {
            // Keys are compared only when both sides have one; if either key is missing, both fall
            // back to descriptions.
            if (!String.IsNullOrEmpty(previous.Key) && !String.IsNullOrEmpty(current.Key))
            {
                return String.Equals(previous.Key, current.Key, StringComparison.OrdinalIgnoreCase);
            }

            string previousDescription = previous.Description?.Trim();
            string currentDescription = current.Description?.Trim();

            // An empty or whitespace current description never matches, so such an issue is always
            // treated as new rather than silently merged with another empty one.
            return !String.IsNullOrEmpty(currentDescription)
                && String.Equals(previousDescription, currentDescription, StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsNewOrChanged(UserRoleIssue current, IReadOnlyList<UserRoleIssue> previous)
        {
            // Pending issues from the last run were never reported, so they cannot count as
            // already notified. A null or empty history makes every current issue new.
            List<UserRoleIssue> realPrevious = previous?.Where(p => p.IsPending == false).ToList();

            if (realPrevious == null || realPrevious.Count == 0)
            {
                return true;
            }

            UserRoleIssue sameIssue = realPrevious.FirstOrDefault(p => IsSameIssue(p, current));

            if (sameIssue == null)
            {
                return true;
            }

            // Keyed issues only differ in (non-empty) keys; keep them classified by kind too so
            // that a transition between a conflict and another finding is still reported.
            return String.IsNullOrEmpty(sameIssue.Key) == false
                && String.IsNullOrEmpty(current.Key) == false
                && sameIssue.IsConflict != current.IsConflict;
        }

        /// <summary>
        /// Pending current issues are never reported as new. An account missing from previous, or
        /// with a null previous map, has every issue new and, if it has warnings, counts as newly
        /// unverified.
        /// </summary>
        public static ActiveUserRolesComplianceAnalysis Analyze(
            IEnumerable<UserRoleComplianceResult> results,
            IReadOnlyDictionary<int, PreviousUserStatus> previous,
            DateTime localNow)
        {
            var users = new List<ActiveUserRolesComplianceUserChange>();

            foreach (UserRoleComplianceResult result in results)
            {
                PreviousUserStatus before = null;
                previous?.TryGetValue(result.AccountId, out before);

                List<UserRoleIssue> newIssues = result.Issues
                    .Where(i => i.IsPending == false && IsNewOrChanged(i, before?.Issues))
                    .ToList();

                // Reported as newly unverified only on the transition from zero warnings to some;
                // a user who stays unverified is not reported again in daily emails.
                bool newlyUnverified = result.Warnings.Count > 0 && (before == null || before.WarningCount == 0);

                users.Add(new ActiveUserRolesComplianceUserChange(result, newIssues, newlyUnverified));
            }

            return new ActiveUserRolesComplianceAnalysis(users, IsDigestDay(localNow));
        }

        public static ActiveUserRolesComplianceReportLetter BuildLetter(
            string organizationName,
            ActiveUserRolesComplianceAnalysis analysis,
            DateTime localNow,
            bool encodeForHtml)
        {
            // Usernames come from the directory (`userPrincipalName`, `displayName`) and therefore are
            // provider-controlled: encode them as HTML only for the rendered body, not for a plain-text one.
            string E(string value) => encodeForHtml ? WebUtility.HtmlEncode(value ?? String.Empty) : value ?? String.Empty;

            bool digest = analysis.IsDigestDay;

            // Users with the most new issues come first, so the cap on listed users cuts users
            // with only unchanged issues before the changed ones.
            List<ActiveUserRolesComplianceUserChange> allAffectedUsers = analysis.Users
                .Where(u => u.IsAffected)
                .OrderByDescending(u => u.NewIssues.Count)
                .ThenBy(u => u.Result.DisplayName ?? String.Empty, StringComparer.OrdinalIgnoreCase)
                .ToList();

            // Daily emails report only users whose issues are new or changed; the weekly digest on the
            // digest day lists everyone who still has unresolved issues.
            List<ActiveUserRolesComplianceUserChange> reportedUsers = digest
                ? allAffectedUsers
                : allAffectedUsers.Where(u => u.NewIssues.Count > 0).ToList();

            // Mirror the issues table: unverified users always see their current state, while daily
            // reports keep only the ones that just became unverified.
            List<ActiveUserRolesComplianceUserChange> allUnverifiedUsers = analysis.Users
                .Where(u => u.IsUnverified)
                .OrderByDescending(u => u.NewlyUnverified)
                .ThenBy(u => u.Result.DisplayName ?? String.Empty, StringComparer.OrdinalIgnoreCase)
                .ToList();

            // Sorting newly unverified users first means the listing cap drops users who were
            // already unverified before the new ones.
            List<ActiveUserRolesComplianceUserChange> reportedUnverifiedUsers = digest
                ? allUnverifiedUsers
                : allUnverifiedUsers.Where(u => u.NewlyUnverified).ToList();

            var letter = new ActiveUserRolesComplianceReportLetter()
            {
                OrganizationName = E(organizationName),
                AffectedUsersCount = allAffectedUsers.Count,
                CheckedUsersCount = analysis.CheckedUsers,
                // Every reported user has at least one unresolved issue, so this count is the same in
                // both the daily and the weekly email.
                IssuesCount = allAffectedUsers.Sum(u => u.RealIssues.Count),
                CheckedDateTime = localNow.ToString("g", CultureInfo.InvariantCulture),
                NewIssuesCount = analysis.NewIssues,
                NewIssuesUsersCount = analysis.UsersWithNewIssues,
                IsWeeklyDigest = digest,
                UnverifiedUsersCount = allUnverifiedUsers.Count,
                MoreUsersCount = Math.Max(0, reportedUsers.Count - MaxListedUsers),
                MoreUnverifiedUsersCount = Math.Max(0, reportedUnverifiedUsers.Count - MaxListedUnverifiedUsers),
                UnchangedUsersCount = allAffectedUsers.Count - reportedUsers.Count,
                UnchangedUnverifiedUsersCount = allUnverifiedUsers.Count - reportedUnverifiedUsers.Count,
            };

            foreach (ActiveUserRolesComplianceUserChange userResult in reportedUsers.Take(MaxListedUsers))
            {
                // New issues are found by reference identity, which works because NewIssues holds
                // the same instances as the current issue set.
                var newIssueSet = new HashSet<UserRoleIssue>(userResult.NewIssues);

                // A weekly digest lists the user's full issue set (new issues first); a daily email
                // lists only the issues that just appeared or whose detail changed.
                List<UserRoleIssue> issuesToList = (digest ? userResult.RealIssues : userResult.NewIssues)
                    .OrderByDescending(i => newIssueSet.Contains(i))
                    .ThenByDescending(i => i.IsConflict)
                    .ThenBy(i => Describe(i), StringComparer.OrdinalIgnoreCase)
                    .ToList();

                // Up to 25 issues per user; MoreIssuesCount below is based on the full issue set
                // even in a daily email, so it also includes unchanged issues that were never
                // going to be listed.
                List<UserRoleIssue> listedIssues = issuesToList.Take(MaxListedIssuesPerUser).ToList();

                letter.Users.Add(new ActiveUserRolesComplianceReportLetter.ActiveUserRolesComplianceReportUser()
                {
                    DisplayName = E(userResult.Result.DisplayName),
                    UserPrincipalName = E(userResult.Result.UserPrincipalName),
                    UserRoles = E(RoleNames(userResult.Result)),
                    IssuesCount = userResult.RealIssues.Count,
                    HasUnverifiedSettings = userResult.HasWarnings,
                    HasNewIssues = userResult.NewIssues.Count > 0,
                    NewIssuesCount = userResult.NewIssues.Count,
                    MoreIssuesCount = Math.Max(0, userResult.RealIssues.Count - listedIssues.Count),
                    Issues = listedIssues.Select(i => new ActiveUserRolesComplianceReportLetter.ActiveUserRolesComplianceReportIssue()
                    {
                        Description = E(Describe(i)),
                        IsConflict = i.IsConflict,
                        IsNew = newIssueSet.Contains(i),
                    }).ToList(),
                });
            }

            foreach (ActiveUserRolesComplianceUserChange userResult in reportedUnverifiedUsers.Take(MaxListedUnverifiedUsers))
            {
                letter.UnverifiedUsers.Add(new ActiveUserRolesComplianceReportLetter.ActiveUserRolesComplianceReportUnverifiedUser()
                {
                    DisplayName = E(userResult.Result.DisplayName),
                    UserPrincipalName = E(userResult.Result.UserPrincipalName),
                    UserRoles = E(RoleNames(userResult.Result)),
                    Reason = E(Truncate(String.Join("; ", userResult.Result.Warnings.Distinct()), MaxReasonLength)),
                });
            }

            return letter;
        }

        private static string RoleNames(UserRoleComplianceResult result)
        {
            return String.Join(", ", result.AssignedRoles.Select(a => a.Name));
        }

        private static string Describe(UserRoleIssue issue)
        {
            if (String.IsNullOrWhiteSpace(issue.Description))
            {
                // Ensures no issue line is blank in the email, and gives the sort a non-null
                // value.
                return String.IsNullOrWhiteSpace(issue.Key) ? "Unknown issue" : issue.Key;
            }

            return issue.Description;
        }

        /// <summary>
        /// Requires maxLength of at least 3 and a non-null value. With a limit of 300, a
        /// 310-character text becomes the first 297 characters followed by "...".
        /// </summary>
        private static string Truncate(string value, int maxLength)
        {
            if (value.Length <= maxLength)
            {
                return value;
            }

            return value.Substring(0, maxLength - 3) + "...";
        }
    }
}
