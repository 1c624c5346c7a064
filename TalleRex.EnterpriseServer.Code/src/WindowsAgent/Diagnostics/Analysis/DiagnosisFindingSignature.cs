using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.Analysis;

/// <summary>
/// How findings of one category are grouped: by the normalised subject of their summary, so several instances of the
/// same failure (other counts, other times) read as one.
/// </summary>
public sealed class DiagnosisFindingGrouping
{
    // Volatile details: digit runs differ between two instances of the same failure.
    private static readonly Regex Digits = new Regex(@"\d+", RegexOptions.Compiled);

    // The first quoted subject of a summary, e.g. the path of the file that is locked.
    private static readonly Regex QuotedSubject = new Regex(@"""[^""]*""", RegexOptions.Compiled);

    private DiagnosisFindingGrouping(string category)
    {
        Category = category;
    }

    public string Category { get; }

    /// <summary>The grouping of a category; null when the finding names none.</summary>
    public static DiagnosisFindingGrouping Resolve(string category) =>
        string.IsNullOrWhiteSpace(category) ? null : new DiagnosisFindingGrouping(category.Trim());

    /// <summary>The first quoted subject of the summary when there is one, else the summary with every digit run as "#".</summary>
    public string NormalizeKey(JObject finding)
    {
        var summary = ((string)finding?["summary"] ?? string.Empty).Trim();
        var subject = QuotedSubject.Match(summary);
        return subject.Success ? subject.Value : Digits.Replace(summary, "#");
    }
}

/// <summary>One signature of a bundle's findings, as mirrored into DeviceDiagnosticFindingSignatures.</summary>
public sealed class FindingSignatureRow
{
    public string Category { get; set; }
    public string Signature { get; set; }
    public string Severity { get; set; }
    public int Count { get; set; }
    public DateTime? FirstSeenUtc { get; set; }
    public DateTime? LastSeenUtc { get; set; }
}

/// <summary>
/// A finding's fleet-wide signature: its category and normalised subject, the same for the same failure on any
/// machine, so the fleet can be queried by it.
/// </summary>
public static class DiagnosisFindingSignature
{
    // The Signature column's length.
    public const int MaxLength = 400;

    public static string Of(JObject finding)
    {
        var category = ((string)finding?["category"] ?? string.Empty).Trim();
        if (category.Length == 0) return null;
        var signature = category + "|" + DiagnosisFindingGrouping.Resolve(category).NormalizeKey(finding);
        return signature.Length <= MaxLength ? signature : signature.Substring(0, MaxLength);
    }

    /// <summary>
    /// One row per signature of a findings.json document: its highest severity, the occurrences it stands for and the
    /// first and last time it was seen. Null when the document is unreadable or of another schema version.
    /// </summary>
    public static IReadOnlyList<FindingSignatureRow> Rows(string findingsJson)
    {
        if (string.IsNullOrWhiteSpace(findingsJson)) return null;
        JObject document;
        try
        {
            document = JObject.Parse(findingsJson);
        }
        catch (Exception)
        {
            return null;
        }

        if ((int?)document["schemaVersion"] != DiagnosisDigestIndex.SupportedFindingsSchemaVersion) return null;

        var rows = new Dictionary<string, FindingSignatureRow>(StringComparer.Ordinal);
        var order = new List<FindingSignatureRow>();
        foreach (var finding in (document["findings"] as JArray ?? new JArray()).OfType<JObject>())
        {
            var signature = Of(finding);
            if (signature == null) continue;

            var severity = (string)finding["severity"];
            var count = (int?)finding["count"] ?? 1;
            var last = (DateTime?)finding["t"];
            var first = (DateTime?)finding["firstSeen"] ?? last;
            if (!rows.TryGetValue(signature, out var row))
            {
                row = new FindingSignatureRow
                {
                    Category = ((string)finding["category"]).Trim(),
                    Signature = signature,
                    Severity = severity,
                };
                rows[signature] = row;
                order.Add(row);
            }
            else if (Rank(severity) > Rank(row.Severity))
            {
                row.Severity = severity;
            }

            row.Count += count;
            if (first.HasValue && (!row.FirstSeenUtc.HasValue || first < row.FirstSeenUtc)) row.FirstSeenUtc = first;
            if (last.HasValue && (!row.LastSeenUtc.HasValue || last > row.LastSeenUtc)) row.LastSeenUtc = last;
        }

        return order;
    }

    private static int Rank(string severity) =>
        (severity ?? string.Empty).Trim().ToLowerInvariant() switch
        {
            "critical" => 4,
            "high" => 3,
            "medium" => 2,
            "low" => 1,
            _ => 0,
        };
}
