/*
 * Turns a diagnosis result into a Markdown report and builds download filenames from a device name
 * and time. Render writes the parts in a fixed order: header, explanation, causes sorted by rank
 * (each with scores, component, explanation, confirm and fix steps via Steps, escalation and
 * evidence), a healthy line, unchecked gaps, not-applicable items and a model/prompt footer. Empty
 * parts are left out. Dates and numbers use the invariant culture, so the output does not change
 * with the server's locale.
 */
using System.Text;

using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics;

/// <summary>
/// Renders a diagnosis result as a Markdown report, and shapes a device name for safe use in a download filename.
/// Pure: no IO, no service state.
/// </summary>
public static class DiagnosisReportRenderer
{

    /// <summary>
    /// "prefix-devicename-yyyyMMdd-HHmm.ext": the device name keeps only letters, digits, '-' and '_'.
    /// </summary>
    public static string FileName(string? prefix, string? deviceName, DateTime atUtc, string extension)
    {
        // A null device name falls back to "device".
        var raw = deviceName ?? "device";
        // Each disallowed character becomes '-' rather than being dropped, and only the outer
        // dashes are trimmed. For example, "PC #12 (Lab)" becomes "PC--12--Lab-" and then
        // "PC--12--Lab". char.IsLetterOrDigit also accepts non-ASCII letters.
        var cleaned = new string(raw.Select(c => char.IsLetterOrDigit(c) || c == '-' || c == '_' ? c : '-').ToArray()).Trim('-');
        // A name made only of disallowed characters, such as "###", trims to empty and becomes
        // "device".
        var name = cleaned.Length == 0 ? "device" : cleaned;
        // The stamp is precise only to the minute, so two files made in the same minute for the
        // same device get the same name. A null prefix adds nothing before the leading '-', and
        // the extension is appended as given, dot included.
        return prefix + "-" + name + "-" + atUtc.ToString("yyyyMMdd-HHmm", global::System.Globalization.CultureInfo.InvariantCulture) + extension;
    }

    /// <summary>The report a technician downloads: the explanation, each cause with its steps and cited evidence, what was not checked.</summary>
    public static string Render(string? deviceName, DiagnosticAnalysisResult result, int analysisId, int bundleId, DateTime diagnosedAtUtc, string? modelName, string? promptVersion)
    {
        var md = new StringBuilder();
        // A null device name leaves the heading ending after "of ".
        md.AppendLine("# Diagnosis of " + deviceName);
        md.AppendLine();
        md.AppendLine("Diagnosed " + diagnosedAtUtc.ToString("yyyy-MM-dd HH:mm", global::System.Globalization.CultureInfo.InvariantCulture) + " UTC. Analysis " + analysisId.ToString(global::System.Globalization.CultureInfo.InvariantCulture) + ", bundle " + bundleId.ToString(global::System.Globalization.CultureInfo.InvariantCulture) + ".");

        // A blank explanation falls back to the trimmed summary; when both are blank the section
        // is left out.
        var explanation = Clean(result.Explanation) ?? Clean(result.Summary);
        if (explanation != null)
        {
            md.AppendLine();
            md.AppendLine("## Most likely explanation");
            md.AppendLine();
            md.AppendLine(explanation);
        }

        // OrderBy is stable, so causes with equal ranks keep their original order. The "Causes"
        // heading appears only if at least one cause exists.
        var causes = result.Causes.OrderBy(c => c.Rank).ToList();
        if (causes.Count > 0)
        {
            md.AppendLine();
            md.AppendLine("## Causes");
        }

        foreach (var cause in causes)
        {
            md.AppendLine();
            // The number shown is the cause's Rank value, not its position in the list.
            md.AppendFormat(global::System.Globalization.CultureInfo.InvariantCulture, "### {0}. {1}", cause.Rank, cause.Title);
            md.AppendLine();
            md.AppendLine();
            md.AppendFormat(global::System.Globalization.CultureInfo.InvariantCulture, "Impact {0} - urgency {1} - confidence {2}%", cause.Impact, cause.Urgency, cause.Confidence);
            md.AppendLine();

            if (!string.IsNullOrWhiteSpace(cause.Component))
            {
                md.AppendLine();
                md.AppendLine("Component: " + cause.Component);
            }

            if (!string.IsNullOrWhiteSpace(cause.Explanation))
            {
                md.AppendLine();
                md.AppendLine(cause.Explanation);
            }

            Steps(md, "Confirm", cause.ConfirmSteps);
            Steps(md, "Fix", cause.FixSteps);

            if (!string.IsNullOrWhiteSpace(cause.EscalateWhen))
            {
                md.AppendLine();
                md.AppendLine("Escalate when: " + cause.EscalateWhen);
            }

            if (cause.Evidence.Count > 0)
            {
                md.AppendLine();
                md.AppendLine("Evidence:");
                foreach (var e in cause.Evidence)
                {
                    // No artifact means no source is shown; an artifact without a collector shows
                    // just the artifact. For example, collector "eventlog" and artifact "system"
                    // give " (eventlog/system)".
                    var from = string.IsNullOrWhiteSpace(e.Artifact)
                        ? string.Empty
                        : " (" + (string.IsNullOrWhiteSpace(e.Collector) ? e.Artifact : e.Collector + "/" + e.Artifact) + ")";
                    md.AppendLine("- " + e.Reference + " " + e.Label + from);
                }
            }
        }

        // Healthy is shown only when there are no causes; a result flagged healthy that still has
        // causes gets no healthy line.
        if (result.Healthy && causes.Count == 0)
        {
            md.AppendLine();
            md.AppendLine("No problem found: the machine is healthy.");
        }

        if (result.Gaps.Count > 0)
        {
            md.AppendLine();
            md.AppendLine("## What could not be checked");
            md.AppendLine();
            foreach (var g in result.Gaps)
            {
                md.AppendLine("- " + g);
            }
        }

        if (result.NotApplicable.Count > 0)
        {
            md.AppendLine();
            md.AppendLine("## Not applicable on this machine");
            md.AppendLine();
            foreach (var na in result.NotApplicable)
            {
                md.AppendLine("- " + na);
            }
        }

        md.AppendLine();
        md.AppendLine("---");
        // A missing model name or prompt version is printed as "unknown".
        md.AppendLine("Model " + (modelName ?? "unknown") + ", prompt " + (promptVersion ?? "unknown") + ".");
        return md.ToString();
    }

    private static void Steps(StringBuilder md, string heading, IList<string> steps)
    {
        // An empty list writes nothing, not even its heading.
        if (steps.Count == 0)
        {
            return;
        }

        md.AppendLine();
        md.AppendLine(heading + ":");
        md.AppendLine();
        for (int i = 0; i < steps.Count; i++)
        {
            // Steps are numbered from 1 in list order.
            md.AppendLine((i + 1).ToString(global::System.Globalization.CultureInfo.InvariantCulture) + ". " + steps[i]);
        }
    }

    private static string? Clean(string? value) => string.IsNullOrWhiteSpace(value) ? null : value.Trim();
}
