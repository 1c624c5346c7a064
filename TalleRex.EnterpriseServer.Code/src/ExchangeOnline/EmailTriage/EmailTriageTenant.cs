using TalleRex.EnterpriseServer.Code.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline.EmailTriage;

/// <summary>The organization side of the checks the Email Triage actions make: which domains the organization owns.</summary>
internal static class EmailTriageTenant
{
    /// <summary>The organization's domains, lower cased without any trailing dot, so a message can be checked against them. Empty when the organization has none recorded: callers then refuse rather than act.</summary>
    public static HashSet<string> Domains(IOrganizationController organizationController, int orgItemId)
    {
        // The false argument is passed as it stands to GetOrganizationDomains.
        var domains = organizationController.GetOrganizationDomains(orgItemId, false);
        if (domains is null)
        {
            return [];
        }
        // Trailing dots are removed and case is folded so that "Example.COM." and "example.com"
        // count as one domain; blank names are dropped.
        return domains.Select(x => x.DomainName?.Trim().TrimEnd('.').ToLowerInvariant())
            .Where(x => !string.IsNullOrEmpty(x))
            .Select(x => x!)
            .ToHashSet();
    }
}
