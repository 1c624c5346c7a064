/*
 * Accumulates the results of one compliance-check run and renders them as a single log line. The
 * caller reports each organization through AddOrganization or AddFailedOrganization and each email
 * outcome through the AddEmail methods, which only increment counters or append identities.
 * OrganizationsTotal, TimedOut, Cancelled, InterruptedIn and ElapsedMs are set directly by the
 * caller. Format reads all of this state at the moment it is called, so it belongs after the last
 * Add call and after those properties are set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers
{
    /// <summary>
    /// Collects the totals and identities of one run of the Active User Roles Compliance Check so that a
    /// single summary line can be logged for the whole run.
    /// </summary>
    public sealed class ActiveUserRolesComplianceRunSummary
    {
        /// <summary>
        /// Caps how many organization identities Format writes, in both the processed list and the
        /// failed list.
        /// </summary>
        private const int MaxListedOrganizations = 20;

        private readonly List<string> _organizations = new List<string>();
        private readonly List<string> _failedOrganizations = new List<string>();
        /// <summary>
        /// Keys are compared ordinally, so reasons that differ only in case are counted as separate
        /// entries.
        /// </summary>
        private readonly Dictionary<string, int> _emailsSkipped = new Dictionary<string, int>(StringComparer.Ordinal);

        public int OrganizationsTotal { get; set; }
        public int OrganizationsProcessed { get; private set; }

        public int UsersAttempted { get; private set; }
        public int UsersDrifted { get; private set; }
        public int UsersUnverified { get; private set; }
        public int UsersWithNewIssues { get; private set; }
        public int UsersFailed { get; private set; }
        public int UsersSkipped { get; private set; }

        public int EmailsSent { get; private set; }
        public int EmailsFailed { get; private set; }
        public int EmailsPartial { get; private set; }

        /// <summary>
        /// Derived from the per-reason counts rather than kept as its own counter, so the total
        /// always matches the breakdown; for example, counts of 2 and 1 give 3.
        /// </summary>
        public int EmailsSkipped => _emailsSkipped.Values.Sum();

        public bool TimedOut { get; set; }
        public bool Cancelled { get; set; }
        public string InterruptedIn { get; set; }
        public long ElapsedMs { get; set; }

        /// <summary>
        /// Records a normally processed organization.
        /// </summary>
        public void AddOrganization(int orgItemId, string orgName, int attempted, int drifted, int unverified, int withNewIssues, int failed, int skipped)
        {
            OrganizationsProcessed++;

            UsersAttempted += attempted;
            UsersDrifted += drifted;
            UsersUnverified += unverified;
            UsersWithNewIssues += withNewIssues;
            UsersFailed += failed;
            UsersSkipped += skipped;

            _organizations.Add(Identify(orgItemId, orgName));
        }

        /// <summary>
        /// Records an organization whose processing failed entirely.
        /// </summary>
        /// <remarks>
        /// Counted separately from <see cref="AddOrganization"/> so that a run with failed organizations can
        /// never be reported as a success.
        /// </remarks>
        public void AddFailedOrganization(int orgItemId, string orgName)
        {
            // Failed organizations count as processed, so the processed/total ratio in Format
            // includes them while the user totals stay untouched.
            OrganizationsProcessed++;

            _failedOrganizations.Add(Identify(orgItemId, orgName));
        }

        public void AddEmailSent()
        {
            EmailsSent++;
        }

        public void AddEmailFailed()
        {
            EmailsFailed++;
        }

        public void AddEmailPartial()
        {
            EmailsPartial++;
        }

        public void AddEmailSkipped(string reason)
        {
            // The first skip for a reason stores 1, and each later one increments the stored
            // count.
            _emailsSkipped[reason] = _emailsSkipped.TryGetValue(reason, out int count) ? count + 1 : 1;
        }

        public static string Identify(int orgItemId, string orgName)
        {
            // For example, Identify(42, "Sales") returns 42 'Sales'.
            return $"{orgItemId} '{orgName}'";
        }

        public string Format()
        {
            string text = $"Active User Roles Compliance Check summary: organizations {OrganizationsProcessed}/{OrganizationsTotal}" +
                $" [{ListOrganizations()}]; users attempted {UsersAttempted}, drifted {UsersDrifted}" +
                $" (with new or changed issues {UsersWithNewIssues}), unverified {UsersUnverified}," +
                $" failed {UsersFailed}, skipped {UsersSkipped}; emails sent {EmailsSent}, failed {EmailsFailed}," +
                $" partial {EmailsPartial}, skipped {EmailsSkipped}{ListSkipReasons()}; elapsed {ElapsedMs} ms";

            if (_failedOrganizations.Count > 0)
            {
                // Only the first 20 failures are written, and unlike the processed list no count
                // of the omitted ones is added.
                text += "; organizations that failed: " + String.Join(", ", _failedOrganizations.Take(MaxListedOrganizations));
            }

            if (TimedOut)
            {
                text += "; STOPPED at the time limit - the remaining users are checked first in the next run";
            }

            if (Cancelled)
            {
                // A null InterruptedIn means the cancellation landed between organizations rather
                // than partway through one.
                text += InterruptedIn == null
                    ? "; STOPPED by cancellation"
                    : "; STOPPED by cancellation while checking organization " + InterruptedIn + " (not in the totals above)";
            }

            return text;
        }

        private string ListOrganizations()
        {
            // Successful organizations come first, then failed ones, each in the order they were
            // added.
            var all = _organizations.Concat(_failedOrganizations).ToList();
            string listed = String.Join(", ", all.Take(MaxListedOrganizations));

            // With 23 organizations, the first 20 are listed, followed by ", and 3 more".
            return all.Count <= MaxListedOrganizations ? listed : $"{listed}, and {all.Count - MaxListedOrganizations} more";
        }

        private string ListSkipReasons()
        {
            // Reasons are sorted ordinally so the output does not depend on insertion order;
            // counts {b: 1, a: 2} render as " (a: 2; b: 1)".
            return _emailsSkipped.Count == 0
                ? String.Empty
                : " (" + String.Join("; ", _emailsSkipped.OrderBy(r => r.Key, StringComparer.Ordinal).Select(r => $"{r.Key}: {r.Value}")) + ")";
        }
    }
}
