using TalleRex.EnterpriseServer.Code.ConnectWise.Services.AzureImport;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services.AzureImport.SocIntake;

/// <summary>
/// Which organization does an email belong to once a ConnectWise company
/// resolved its TalleRex customer(s)? A company can cover several
/// organizations; the sender's email domain differentiates. All matching is
/// case-insensitive and the rule is deliberately conservative - a company
/// whose senders cannot be narrowed to exactly one organization is left for a
/// human rather than guessed.
/// </summary>
public static class CompanyOrganizationRule
{
    /// <exception cref="ArgumentNullException"><paramref name="candidates"/> is null.</exception>
    public static OrganizationResolution Resolve(IReadOnlyCollection<Candidate> candidates, string requesterEmail)
    {
        ArgumentNullException.ThrowIfNull(candidates);

        // Duplicate candidates for one organization collapse to the first, so two customers
        // sharing an organization do not make it ambiguous.
        var distinct = candidates
            .GroupBy(c => c.OrgItemId)
            .Select(g => g.First())
            .ToList();

        if (distinct.Count == 0)
            return OrganizationResolution.None;

        // Single-tenant: one organization, nothing to differentiate.
        if (distinct.Count == 1)
            return OrganizationResolution.Resolved(distinct[0].OrgItemId);

        var senderDomain = GetEmailDomain(requesterEmail);
        // Several organizations with no usable sender domain are ambiguous rather than none.
        if (senderDomain is null)
            return OrganizationResolution.Ambiguous;

        // Multi-tenant company: the sender's domain differentiates. Subdomains
        // match their parent domain ("dept.example.com" -> "example.com"); matches
        // from different organizations are still ambiguous, never first-match.
        var matching = distinct
            .Where(c => c.Domains.Any(d => DomainMatches(senderDomain, d)))
            .ToList();

        // Zero matches and several matches both return Ambiguous.
        return matching.Count == 1
            ? OrganizationResolution.Resolved(matching[0].OrgItemId)
            : OrganizationResolution.Ambiguous;
    }

    public static string GetEmailDomain(string email)
    {
        if (string.IsNullOrWhiteSpace(email))
            return null;

        var at = email.LastIndexOf('@');
        return at < 0 || at == email.Length - 1
            ? null
            : email[(at + 1)..].Trim().Trim('>', '.').ToLowerInvariant();
    }

    private static bool DomainMatches(string emailDomain, string organizationDomain)
    {
        var domain = organizationDomain?.Trim().Trim('.').ToLowerInvariant();
        if (string.IsNullOrEmpty(domain))
            return false;

        // The leading dot stops "notexample.com" from matching "example.com"; both sides are
        // lower-cased, so ordinal comparison is enough.
        return emailDomain == domain || emailDomain.EndsWith("." + domain, StringComparison.Ordinal);
    }

    public sealed record Candidate(int OrgItemId, IReadOnlyCollection<string> Domains);
}
