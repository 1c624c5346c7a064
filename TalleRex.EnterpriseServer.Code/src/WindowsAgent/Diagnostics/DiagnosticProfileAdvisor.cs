using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceHealth;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics
{
    /// <summary>
    /// Picks the collection profile out of the evidence already on file: the last bugcheck the agent
    /// recorded, and whether the complaint mentions a crash or a freeze.
    ///
    /// This is advice, never authority: the profile is chosen by the operator, and the advisor only
    /// proposes one and says why.
    /// </summary>
    public static class DiagnosticProfileAdvisor
    {
        /// <summary>
        /// How recent a bugcheck must be to justify the Full profile on its own.
        /// </summary>
        public static readonly TimeSpan RecentBugcheckWindow = TimeSpan.FromDays(30);

        /// <summary>The event category the agent writes for a bugcheck.</summary>
        public const string BugcheckCategory = "BSOD";

        /// <summary>
        /// The first crash word in a complaint, as the user typed it.
        ///
        /// The scan is time-limited; a match that times out counts as none. Null when there is no
        /// complaint or no word.
        /// </summary>
        public static string CrashTermIn(string complaint)
        {
            // Empty and whitespace-only complaints skip the regex entirely and count as no crash
            // word.
            if (string.IsNullOrWhiteSpace(complaint))
            {
                return null;
            }

            try
            {
                // The pattern carries a 200 ms timeout, so a long or hostile complaint throws
                // instead of stalling the request.
                Match match = CrashTerms.Match(complaint);
                return match.Success ? match.Value : null;
            }
            catch (RegexMatchTimeoutException)
            {
                return null;
            }
        }

        /// <summary>
        /// The most recent bugcheck within <see cref="RecentBugcheckWindow"/> of <paramref name="nowUtc"/>,
        /// if there is one.
        /// </summary>
        public static DateTime? LastBugcheck(IEnumerable<DexCriticalEvent> incidents, DateTime nowUtc)
        {
            if (incidents is null)
            {
                return null;
            }

            // The cutoff is inclusive: a bugcheck exactly 30 days old still counts, matching the
            // test in Evidence and ShouldEscalateAutomatic.
            DateTime since = nowUtc - RecentBugcheckWindow;

            // Local timestamps are converted to UTC before comparing; Unspecified ones are taken
            // as already UTC. Null events and other categories are dropped, and Max over no values
            // gives null rather than throwing.
            return incidents
                .Where(static e => e is not null &&
                    string.Equals(e.Category, BugcheckCategory, StringComparison.OrdinalIgnoreCase))
                .Select(static e => e.OccurredAt.Kind == DateTimeKind.Local
                    ? e.OccurredAt.ToUniversalTime()
                    : e.OccurredAt)
                .Where(at => at >= since)
                .Select(static at => (DateTime?)at)
                .Max();
        }

        /// <summary>
        /// What the evidence calls for right now.
        /// </summary>
        public static DiagnosticProfileRecommendation Recommend(
            bool mayUseFull,
            string complaint,
            DateTime? lastBugcheckUtc,
            DateTime nowUtc)
        {
            // A recent bugcheck outranks a crash word: Evidence returns as soon as it finds one,
            // so the reason names the blue screen even when the complaint also mentions a crash.
            string evidence = Evidence(complaint, lastBugcheckUtc, nowUtc);
            if (evidence is null)
            {
                // With no evidence the reason is empty, not null, so callers can show it without a
                // null check.
                return new DiagnosticProfileRecommendation
                {
                    Profile = DiagnosticCollectionProfile.Standard,
                    Reason = string.Empty,
                    LastBugcheckUtc = lastBugcheckUtc,
                };
            }

            // The evidence is still reported when Full is not allowed, with FullWithheld set, so
            // the operator sees what was held back and why.
            if (!mayUseFull)
            {
                return new DiagnosticProfileRecommendation
                {
                    Profile = DiagnosticCollectionProfile.Standard,
                    Reason = evidence + "; Full would include the crash dumps, but your role does not allow the Full profile.",
                    FullWithheld = true,
                    LastBugcheckUtc = lastBugcheckUtc,
                };
            }

            return new DiagnosticProfileRecommendation
            {
                Profile = DiagnosticCollectionProfile.Full,
                Reason = evidence + "; Full includes the crash dumps, so the diagnosis can name the faulting driver.",
                LastBugcheckUtc = lastBugcheckUtc,
            };
        }

        /// <summary>
        /// Whether a scheduled collection escalates to Full on its own: only when the organization has
        /// switched that on and the device had a recent bugcheck.
        /// </summary>
        public static bool ShouldEscalateAutomatic(bool autoEscalateFull, DateTime? lastBugcheckUtc, DateTime nowUtc) =>
            autoEscalateFull && lastBugcheckUtc is { } at && at >= nowUtc - RecentBugcheckWindow;

        /// <summary>
        /// The fact that justifies the Full profile, as a sentence; null when there is none.
        /// </summary>
        private static string Evidence(string complaint, DateTime? lastBugcheckUtc, DateTime nowUtc)
        {
            if (lastBugcheckUtc is { } at && at >= nowUtc - RecentBugcheckWindow)
            {
                // Days are truncated, and clamped at 0 so a bugcheck stamped slightly after nowUtc
                // reads as today; 47 hours ago reads as yesterday.
                int days = Math.Max(0, (int)(nowUtc - at).TotalDays);
                string ago = days switch
                {
                    0 => " (today)",
                    1 => " (yesterday)",
                    _ => " (" + days.ToString(CultureInfo.InvariantCulture) + " days ago)",
                };
                // The date is formatted from the stored UTC value, so it can differ by one day
                // from the viewer's local date.
                return "The device had a blue screen on " + at.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + ago;
            }

            string term = CrashTermIn(complaint);
            return term is not null ? $"The reported problem mentions \"{term}\"" : null;
        }

        // The trailing \w* lets "froze"/"frozen" and "crashed"/"crashing" match on their stem.
        private static readonly Regex CrashTerms = new(
            @"\b(bsod|blue\s?screens?|bug\s?checks?|stop\s?codes?|crash\w*|freez\w*|froze\w*)\b",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant,
            TimeSpan.FromMilliseconds(200));
    }
}
