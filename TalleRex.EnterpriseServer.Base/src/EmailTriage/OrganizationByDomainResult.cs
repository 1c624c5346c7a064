namespace TalleRex.EnterpriseServer.Base.EmailTriage;

/// <summary>
/// Result of resolving a domain to its owning organization, with shared spam-filtering
/// enrollment evidence when available across all registered spam filtering providers.
/// </summary>
public class OrganizationByDomainResult
{
    public string? Domain { get; set; }
    public bool Found { get; set; }
    /// <summary>
    /// The hosting space the domain was resolved in. OrganizationsInHostingSpace narrows
    /// Organizations to that space.
    /// </summary>
    public int PackageId { get; set; }
    /// <summary>
    /// Enrollment evidence from the shared spam filtering providers. Notes explains it when that
    /// evidence is unavailable.
    /// </summary>
    public bool GatewayProtected { get; set; }
    public List<OrganizationByDomainMatch> Organizations { get; set; } = new();
    public List<OrganizationByDomainMatch> OrganizationsInHostingSpace { get; set; } = new();
    public List<string> Notes { get; set; } = new();
}

public class OrganizationByDomainMatch
{
    public int ItemId { get; set; }
    public string? Name { get; set; }
    public int PackageId { get; set; }
    public List<string> Domains { get; set; } = new();
}
