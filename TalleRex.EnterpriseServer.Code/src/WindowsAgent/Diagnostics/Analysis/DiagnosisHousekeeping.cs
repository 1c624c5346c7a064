/*
 * Maps diagnostic findings and event log entries to housekeeping bucket keys, returning null when
 * an item does not belong to one. Finding categories match exactly after trimming.
 * Certificate-expiring findings qualify only when every summary states a day count above the
 * 14-day threshold. IsSymptomKind recognises the kinds that count as symptoms.
 */
using System.Text.RegularExpressions;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.Analysis;

public static class DiagnosisHousekeeping
{
    public const string Certificates = "certificates";
    public const string PendingReboot = "pending-reboot";
    public const string FastStartup = "fast-startup";
    public const string AddIns = "add-ins";
    public const int ExpiringSoonDays = 14;

    /// <summary>
    /// Captures a day count that may contain thousands separators, as in "expires in 1,200 days";
    /// case is ignored.
    /// </summary>
    private static readonly Regex ExpiresInDays = new(
        @"expires in\s+([\d,]+)\s+day",
        RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

    private static readonly HashSet<string> SymptomKinds = new(StringComparer.Ordinal)
    {
        "finding",
        "event",
        "reliability",
        "dex",
        "timeline"
    };

    public static string ForFinding(string category, IEnumerable<string> summaries)
    {
        var normalized = (category ?? string.Empty).Trim();
        if (string.Equals(normalized, "Certificate Expired", StringComparison.Ordinal))
        {
            return Certificates;
        }

        if (string.Equals(normalized, "Certificate Expiring", StringComparison.Ordinal))
        {
            // A summary with no parsable count, or with 14 days or fewer, keeps the finding out of
            // the bucket. An empty summary list qualifies, because All is true when there are no
            // items.
            return summaries.All(s => DaysUntilExpiry(s) is int days && days > ExpiringSoonDays)
                ? Certificates
                : null;
        }

        if (string.Equals(normalized, "Pending Reboot", StringComparison.Ordinal))
        {
            return PendingReboot;
        }

        if (string.Equals(normalized, "Fast Startup Enabled", StringComparison.Ordinal))
        {
            return FastStartup;
        }

        if (string.Equals(normalized, "Office Add-in Disabled", StringComparison.Ordinal))
        {
            return AddIns;
        }

        return null;
    }

    public static string ForEvent(string provider, int eventId)
    {
        // Only event 64 counts, and only when the provider name contains the auto-enrollment
        // source, compared case-insensitively as a substring.
        if (eventId == 64
            && (provider ?? string.Empty).IndexOf(
                "CertificateServicesClient-AutoEnrollment",
                StringComparison.OrdinalIgnoreCase) >= 0)
        {
            return Certificates;
        }

        return null;
    }

    public static bool IsSymptomKind(string kind)
        => kind is not null && SymptomKinds.Contains(kind);

    private static int? DaysUntilExpiry(string summary)
    {
        if (string.IsNullOrWhiteSpace(summary))
        {
            return null;
        }

        var match = ExpiresInDays.Match(summary);
        // Commas are stripped before an invariant-culture parse, so "1,200" becomes 1200. A count
        // too large for int fails TryParse and yields null.
        return match.Success
            && int.TryParse(match.Groups[1].Value.Replace(",", string.Empty),
                global::System.Globalization.NumberStyles.Integer,
                global::System.Globalization.CultureInfo.InvariantCulture,
                out var days)
                ? days
                : null;
    }
}
