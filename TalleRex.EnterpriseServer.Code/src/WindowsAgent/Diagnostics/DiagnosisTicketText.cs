/*
 * Builds the ticket decision and ticket texts for one automatic device diagnosis. Decide picks
 * between creating, appending, closing and recreating, or skipping. The other public methods
 * return plain strings: the ticket summary, its description, a follow-up note and a note for an
 * excluded device. Causes are ordered by ascending Rank everywhere, so TopCause, Summary,
 * Description and AppendNote agree on which cause leads. Description and AppendNote share the
 * AppendFooter block and trim trailing whitespace from what they build.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics;

/// <summary>
/// Ticket handling for one automatic diagnosis: the decision between the
/// three actions, and the text of the ticket and its notes.
/// </summary>
public static class DiagnosisTicketText
{
    /// <summary>
    /// Summary cuts longer text to 97 characters and adds "...", so a shortened summary is exactly
    /// 100 characters.
    /// </summary>
    public const int MaxSummaryChars = 100;
    public const string SummaryPrefix = "Device diagnosis: ";

    /// <summary>
    /// What to do about the device's existing open link.
    /// </summary>
    public static DiagnosisTicketAction Decide(bool hasOpenRow, DiagnosisTicketLiveState? live)
    {
        // With no open row there is nothing to reuse, so the live state is not consulted.
        if (!hasOpenRow)
        {
            return DiagnosisTicketAction.Create;
        }
        // Only Open reuses the ticket. Unavailable skips, and every other value, including null,
        // ends in CloseAndCreate.
        if (live == DiagnosisTicketLiveState.Open)
        {
            return DiagnosisTicketAction.Append;
        }
        // Unavailable: the ticket cannot be reached, so never assume it can
        // be written to.
        return live == DiagnosisTicketLiveState.Unavailable
            ? DiagnosisTicketAction.Skip
            : DiagnosisTicketAction.CloseAndCreate;
    }

    /// <summary>
    /// The configured level name the top cause should open at, or null when
    /// the rule does not say and the ticket system is left to choose.
    /// </summary>
    public static string PriorityFor(
        DiagnosisUrgency urgency,
        string now,
        string soon,
        string monitor)
    {
        // An urgency outside the three named values uses the soon setting.
        string chosen = urgency switch
        {
            DiagnosisUrgency.Now => now,
            DiagnosisUrgency.Soon => soon,
            DiagnosisUrgency.Monitor => monitor,
            _ => soon
        };
        // A blank setting yields null and a set one is trimmed, so " High " becomes "High".
        return string.IsNullOrWhiteSpace(chosen) ? null : chosen.Trim();
    }

    /// <summary>
    /// "Device diagnosis: {device} - {top cause title}", held within
    /// 100 characters.
    /// </summary>
    public static string Summary(string deviceName, DiagnosticAnalysisResult result)
    {
        // Falls back from the lowest-Rank cause's title to the result's summary, then to a fixed
        // phrase when there is no cause or its title is null.
        string cause = TopCause(result)?.Title ?? result.Summary ?? "problem found";
        string summary = SummaryPrefix + deviceName + " - " + cause;
        // Example: a 130-character summary keeps its first 97 characters plus "...", giving 100.
        // One of exactly 100 characters is kept whole.
        return summary.Length <= MaxSummaryChars
            ? summary
            : summary.Substring(0, MaxSummaryChars - 3) + "...";
    }

    /// <summary>
    /// Builds the full ticket body in this order: heading line, explanation, ranked causes, confirm
    /// and fix steps for the top cause only, unchecked gaps, then the footer. The cause and gap
    /// sections are skipped when their lists are empty.
    /// </summary>
    public static string Description(
        string deviceName,
        DiagnosticAnalysisResult result,
        string triggerReason,
        string deepLink,
        int bundleId,
        int analysisId)
    {
        StringBuilder text = new StringBuilder();
        text.AppendLine("Automatic diagnosis of " + deviceName + ".");
        text.AppendLine();
        // Clean turns blank text into null, so the ?? chain moves on to the summary and then to a
        // fixed sentence.
        text.AppendLine(Clean(result.Explanation) ?? Clean(result.Summary) ?? "A problem was found.");

        // OrderBy is stable, so causes sharing a Rank keep their list order, and ranked[0] below
        // is the same cause TopCause returns.
        List<DiagnosisCause> ranked = result.Causes.OrderBy(c => c.Rank).ToList();
        if (ranked.Count > 0)
        {
            text.AppendLine();
            text.AppendLine("Causes, most likely first:");
            foreach (DiagnosisCause cause in ranked)
            {
                // InvariantCulture keeps the numbers formatted the same whatever the server's
                // culture.
                text.AppendFormat(
                    CultureInfo.InvariantCulture,
                    "{0}. {1} - impact {2}, urgency {3}, confidence {4}%",
                    cause.Rank, cause.Title, cause.Impact, cause.Urgency,
                    cause.Confidence);
                text.AppendLine();
            }

            DiagnosisCause top = ranked[0];
            AppendSteps(text, "To confirm " + top.Title + ":", top.ConfirmSteps);
            AppendSteps(text, "To fix it:", top.FixSteps);
        }

        if (result.Gaps.Count > 0)
        {
            text.AppendLine();
            text.AppendLine("What could not be checked:");
            foreach (string gap in result.Gaps)
            {
                text.AppendLine("- " + gap);
            }
        }

        AppendFooter(text, triggerReason, deepLink, bundleId, analysisId);

        // TrimEnd drops the final newline left by the footer.
        return text.ToString().TrimEnd();
    }

    /// <summary>
    /// The note appended to the existing ticket when a new analysis arrives.
    /// The note says what changed and whether the top cause is the one the
    /// ticket is about.
    /// </summary>
    public static string AppendNote(
        DateTime diagnosedAtUtc,
        DiagnosticAnalysisResult result,
        string triggerReason,
        string previousTopTitle,
        DateTime? previousAtUtc,
        string deepLink,
        int bundleId,
        int analysisId)
    {
        // The header is the time to the minute in UTC, followed by the trigger reason when one is
        // given, or just a full stop.
        StringBuilder text = new StringBuilder();
        text.Append(diagnosedAtUtc.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture))
            .Append(" UTC - re-diagnosed");
        text.AppendLine(string.IsNullOrWhiteSpace(triggerReason) ? "." : " after " + triggerReason.Trim() + ".");

        DiagnosisCause top = TopCause(result);
        // Listed changes take precedence, and at most ten are shown. The same-top-cause line is
        // written only when there are no changes.
        if (result.ChangesSincePrevious.Count > 0)
        {
            text.AppendLine();
            text.AppendLine("What changed since the previous collection:");
            foreach (string change in result.ChangesSincePrevious.Take(10))
            {
                text.AppendLine("- " + change);
            }
        }
        else if (top != null
            && previousTopTitle != null
            && string.Equals(top.Title, previousTopTitle, StringComparison.OrdinalIgnoreCase))
        {
            // Titles match ignoring case. Without a previous timestamp, the line reads "Same top
            // cause as before".
            text.AppendLine();
            text.AppendLine(
                "Same top cause as " + (previousAtUtc?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) ?? "before")
                + ": " + previousTopTitle);
        }

        if (top != null)
        {
            text.AppendLine();
            text.AppendFormat(
                CultureInfo.InvariantCulture,
                "Top cause now: {0} (confidence {1}%, urgency {2}).",
                top.Title, top.Confidence, top.Urgency);
            text.AppendLine();
        }

        // The trigger reason is passed as null because the header line already carries it.
        AppendFooter(text, null, deepLink, bundleId, analysisId);
        return text.ToString().TrimEnd();
    }

    public static string ExclusionNote(string exclusionDescription)
    {
        // Trailing full stops are removed first so the joined text has a single one: "Device
        // retired." becomes "Device retired. Automatic diagnosis stopped...".
        return exclusionDescription.TrimEnd('.')
            + ". Automatic diagnosis stopped for this device; this ticket is left for a technician to close.";
    }

    public static DiagnosisCause TopCause(DiagnosticAnalysisResult result)
    {
        // Returns the cause with the lowest Rank, the earliest one on ties, or null when the
        // result has no causes.
        return result.Causes.OrderBy(c => c.Rank).FirstOrDefault();
    }

    private static void AppendSteps(StringBuilder text, string heading, IList<string> steps)
    {
        // An empty step list writes nothing, not even its heading.
        if (steps.Count == 0)
        {
            return;
        }
        text.AppendLine();
        text.AppendLine(heading);
        for (int i = 0; i < steps.Count; i++)
        {
            text.AppendLine((i + 1).ToString(CultureInfo.InvariantCulture) + ". " + steps[i]);
        }
    }

    private static void AppendFooter(
        StringBuilder text,
        string triggerReason,
        string deepLink,
        int bundleId,
        int analysisId)
    {
        // The bundle and analysis identifiers are always written. The trigger and link lines
        // appear only when non-blank.
        text.AppendLine();
        if (!string.IsNullOrWhiteSpace(triggerReason))
        {
            text.AppendLine("Triggered by: " + triggerReason.Trim());
        }
        if (!string.IsNullOrWhiteSpace(deepLink))
        {
            text.AppendLine("Diagnosis in the panel: " + deepLink);
        }
        text.AppendFormat(
            CultureInfo.InvariantCulture,
            "Bundle {0}, analysis {1}.",
            bundleId, analysisId);
        text.AppendLine();
    }

    private static string Clean(string value)
    {
        return string.IsNullOrWhiteSpace(value) ? null : value.Trim();
    }
}
