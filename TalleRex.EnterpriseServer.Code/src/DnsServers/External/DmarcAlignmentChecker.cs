using System.Globalization;
using TalleRex.EnterpriseServer.Base.DnsServers;

namespace TalleRex.EnterpriseServer.Code.DnsServers.External;

/// <summary>
/// RFC 7489 §3.1 alignment between a message's identities and the DMARC record of its RFC5322.From domain.
/// </summary>
/// <remarks>
/// Relaxed alignment compares organizational domains, strict alignment requires the exact domain. Both use the Public Suffix
/// List, so t.example.co.uk and example.co.uk belong to the same organization while co.uk itself does not validate anything.
/// </remarks>
public static class DmarcAlignmentChecker
{
    /// <summary>
    /// Every identity arrives in any form DomainOf accepts; a null or empty one becomes an empty
    /// domain, which can never align. The callback is used once per non-empty domain and must
    /// return its organizational domain.
    /// </summary>
    public static DmarcAlignmentResult Evaluate(DmarcEvaluation dmarc, string headerFrom, string mailFrom, string dkimDomain, string spfResult,
        string dkimResult, Func<string, (string OrganizationalDomain, bool UsedPublicSuffixList)> organizationalDomain)
    {
        string fromDomain = DomainOf(headerFrom);
        string mailDomain = DomainOf(mailFrom);
        string signingDomain = DomainOf(dkimDomain);

        // Results are lower-cased so the "pass" comparisons below are case-insensitive; a null
        // result becomes empty and adds no note.
        var result = new DmarcAlignmentResult
                         {
                             HeaderFromDomain = fromDomain,
                             MailFromDomain = mailDomain,
                             DkimDomain = signingDomain,
                             SpfResult = Normalize(spfResult),
                             DkimResult = Normalize(dkimResult),
                             DmarcRecordFound = dmarc.Record != null,
                             DmarcRecord = dmarc.Record,
                             DmarcFoundAt = dmarc.FoundAt,
                             Percent = dmarc.Percent,

                             // The record says "s" or "r"; anything else is read as relaxed, which is also what receivers do
                             SpfAlignmentMode = Mode(dmarc.AlignmentSpf),
                             DkimAlignmentMode = Mode(dmarc.AlignmentDkim)
                         };

        (string fromOrganizationalDomain, bool fromUsedList) = organizationalDomain(fromDomain);
        result.HeaderFromOrganizationalDomain = fromOrganizationalDomain;
        // Starts from the From domain and is AND-ed with the other lookups, so it stays true only
        // when every name used the Public Suffix List.
        result.UsedPublicSuffixList = fromUsedList;

        if (mailDomain.Length > 0) {
            (string organizational, bool usedList) = organizationalDomain(mailDomain);
            result.MailFromOrganizationalDomain = organizational;
            result.UsedPublicSuffixList &= usedList;
        }

        if (signingDomain.Length > 0) {
            (string organizational, bool usedList) = organizationalDomain(signingDomain);
            result.DkimOrganizationalDomain = organizational;
            result.UsedPublicSuffixList &= usedList;
        }

        // An SPF pass alone is not enough: the checked MAIL FROM domain must also align with the
        // From domain.
        result.SpfAligned = result.SpfResult == "pass" && IsAligned(fromDomain, fromOrganizationalDomain, mailDomain,
                                                                    result.MailFromOrganizationalDomain, result.SpfAlignmentMode);

        result.DkimAligned = result.DkimResult == "pass" && IsAligned(fromDomain, fromOrganizationalDomain, signingDomain,
                                                                      result.DkimOrganizationalDomain, result.DkimAlignmentMode);

        // DMARC needs only one aligned pass. For example, a failed SPF with an aligned DKIM pass
        // still passes.
        result.DmarcPass = result.SpfAligned || result.DkimAligned;

        if (!result.UsedPublicSuffixList) {
            result.Notes.Add("The Public Suffix List was not available for at least one name, so its organizational domain was approximated from the labels.");
        }

        if (mailDomain.Length == 0) {
            result.Notes.Add("No MAIL FROM domain was given (a bounce uses an empty one), so SPF cannot align.");
        }

        if (signingDomain.Length == 0) {
            result.Notes.Add("No DKIM signing domain (d=) was given, so DKIM cannot align.");
        }

        // An empty result means none was given, which gets no note; any other non-pass gets one.
        if (result.SpfResult != "pass" && result.SpfResult.Length > 0) {
            result.Notes.Add($"SPF result is '{result.SpfResult}', and only a pass can align.");
        }

        if (result.DkimResult != "pass" && result.DkimResult.Length > 0) {
            result.Notes.Add($"DKIM result is '{result.DkimResult}', and only a pass can align.");
        }

        // Runs after the notes above, so its policy and pct notes come after the alignment notes.
        ApplyPolicy(result, dmarc, fromDomain, fromOrganizationalDomain);

        return result;
    }

    /// <summary>
    /// The domain part of any identity form: a bare address, Name <address>, a Message-Id or a d= value.
    /// </summary>
    public static string DomainOf(string value)
    {
        // A null value becomes empty, so a missing identity yields an empty domain rather than an
        // exception.
        string text = (value ?? string.Empty).Trim();

        // A display name may contain "<", so the address is the part after the last one
        int open = text.LastIndexOf('<');
        if (open >= 0) {
            int close = text.IndexOf('>', open);
            text = close > open ? text.Substring(open + 1, close - open - 1) : text.Substring(open + 1);
        }

        text = text.Trim().Trim('<', '>').Trim();

        // The last "@" is used because a quoted local part may itself contain one.
        int at = text.LastIndexOf('@');
        if (at >= 0) {
            text = text.Substring(at + 1);
        }

        // The root dot is dropped and case folded so "Example.COM." and "example.com" compare
        // equal.
        return text.Trim().TrimEnd('.').ToLowerInvariant();
    }

    // Identical domains are always aligned. Otherwise a relaxed mode tolerates organizational siblings and a strict mode
    // does not - that is exactly the difference between "s" and "r" in the DMARC record
    private static bool IsAligned(string headerFrom, string headerFromOrganizational, string identity, string identityOrganizational, string mode)
    {
        // An empty side never aligns; without this, two empty organizational domains would match
        // under relaxed mode.
        if (identity.Length == 0 || headerFrom.Length == 0) {
            return false;
        }

        // Every mode other than "s" is relaxed, matching Mode's default.
        if ((mode == "s") == false) {
            return string.Equals(identityOrganizational, headerFromOrganizational, StringComparison.OrdinalIgnoreCase);
        }

        return string.Equals(identity, headerFrom, StringComparison.OrdinalIgnoreCase);
    }

    // RFC 7489 §6.3. sp decides for a subdomain only when the record is found above it - a record at the exact From domain
    // always wins, otherwise every organization could neutralize DMARC by publishing sp=none on the apex
    private static void ApplyPolicy(DmarcAlignmentResult result, DmarcEvaluation dmarc, string fromDomain, string fromOrganizationalDomain)
    {
        // Starts as none so every early return, a pass included, leaves a disposition of none.
        result.Disposition = "none";

        if (dmarc.Record == null) {
            result.Policy = null;
            result.Explanation = dmarc.Error == null
                                     ? $"{fromDomain} publishes no DMARC record (also not at {fromOrganizationalDomain}), so there is no policy to apply."
                                     : $"The DMARC record of {fromDomain} could not be read ({dmarc.Error}), so no policy is known.";

            return;
        }

        // sp is used only when the From domain is a subdomain, the record was found at the
        // organizational domain, and sp has a value; otherwise p applies.
        string policy = string.Equals(fromDomain, fromOrganizationalDomain, StringComparison.OrdinalIgnoreCase) == false &&
                        string.Equals(dmarc.FoundAt, "_dmarc." + fromOrganizationalDomain, StringComparison.OrdinalIgnoreCase) &&
                        string.IsNullOrWhiteSpace(dmarc.SubdomainPolicy) == false
                            ? dmarc.SubdomainPolicy
                            : dmarc.Policy;

        policy = policy?.Trim().ToLowerInvariant();
        result.Policy = policy;

        if (result.DmarcPass) {
            result.Explanation = $"DMARC passes for {fromDomain}: " +
                                 (result.SpfAligned && result.DkimAligned ? "SPF and DKIM are both aligned." :
                                  result.SpfAligned ? "SPF is aligned." :
                                  "DKIM is aligned.");

            return;
        }

        // Reached only on failure; an unknown or missing policy keeps the disposition at none.
        switch (policy) {
            case "reject":
                result.Disposition = "reject";
                break;

            case "quarantine":
                result.Disposition = "quarantine";
                break;

            case "none":
                break;

            default:
                result.Notes.Add($"The DMARC record has no valid p= policy ('{policy ?? "missing"}'); receivers treat it as none.");
                break;
            }

        // pct samples part of the failing mail - the rest is handled as if there were no DMARC at all, which for reject is
        // quarantine rather than pass (RFC 7489 §6.6.4)
        if (result.Disposition != "none" && dmarc.Percent < 100) {
            // Sampling lowers reject to quarantine and quarantine to none. For example, with
            // pct=30 and p=reject, 30% are rejected and 70% quarantined.
            string lowered = result.Disposition == "reject" ? "quarantine" : "none";

            result.Notes.Add($"pct={dmarc.Percent.ToString(CultureInfo.InvariantCulture)}: the {result.Disposition} policy applies to " +
                             $"{dmarc.Percent.ToString(CultureInfo.InvariantCulture)}% of failing messages; the rest get {lowered}.");
        }

        result.Explanation = $"DMARC fails for {fromDomain}: neither SPF nor DKIM is both a pass and aligned with it, and the policy is " +
                             $"{policy ?? "not set"}, so the receiver should apply '{result.Disposition}'.";
    }

    /// <summary>
    /// Only "s" in any case and with spaces trimmed is strict; null, empty or any other value is
    /// relaxed.
    /// </summary>
    private static string Mode(string value) => string.Equals(value?.Trim(), "s", StringComparison.OrdinalIgnoreCase) ? "s" : "r";

    private static string Normalize(string value) => (value ?? string.Empty).Trim().ToLowerInvariant();
}
