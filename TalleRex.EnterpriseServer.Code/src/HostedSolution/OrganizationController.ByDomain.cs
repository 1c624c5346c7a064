using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.EmailTriage;
using TalleRex.EnterpriseServer.Code.EmailSecurity;
using Organization = TalleRex.Providers.Base.HostedSolution.Organization;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

// IOrganizationController, first half: the organization a domain or an e-mail address belongs to.
public partial class OrganizationController
{
    public OrganizationByDomainResult GetOrganizationByDomain(string domainOrAddress)
    {
        // The domain of an address is the part after its last '@'. A subdomain is looked up under
        // its parent domains in turn (a.b.example.com, b.example.com, example.com), down to two labels.
        var text = (domainOrAddress ?? string.Empty).Trim();
        var domain = text.Substring(text.LastIndexOf('@') + 1).Trim().TrimEnd('.').ToLowerInvariant();
        var result = new OrganizationByDomainResult { Domain = domain };
        if (domain.Length == 0)
        {
            result.Notes.Add("No domain was given.");
            return result;
        }

        for (var candidate = domain; candidate.Count(c => c == '.') >= 1; candidate = candidate.Substring(candidate.IndexOf('.') + 1))
        {
            // Only the hosting spaces the caller can see are searched.
            var orgDomain = GetOrganizationDomainByDomain(candidate);
            var org = orgDomain == null ? null : GetOrganization(orgDomain.ItemId);
            if (org != null && !CallerSeesPackage(org.PackageId))
                org = null;
            var domainInfo = _serverController.Value.GetDomain(candidate);
            if (domainInfo != null && !CallerSeesPackage(domainInfo.PackageId))
                domainInfo = null;
            if (org == null && domainInfo == null)
                continue;

            result.PackageId = domainInfo?.PackageId ?? org.PackageId;
            if (org != null)
            {
                result.Organizations.Add(ToOrganizationByDomainMatch(org));
                result.OrganizationsInHostingSpace.AddRange(result.Organizations.Where(o => o.PackageId == result.PackageId));
            }
            else
            {
                // No organization lists the domain: the organizations of the space that holds it.
                result.OrganizationsInHostingSpace.AddRange(GetOrganizations(result.PackageId, false).Select(ToOrganizationByDomainMatch));
            }
            result.Found = result.Organizations.Count > 0 || result.OrganizationsInHostingSpace.Count > 0;

            if (domainInfo != null)
                result.GatewayProtected = SpamExpertsGateway.IsProtected(domainInfo);
            else
                result.Notes.Add($"'{candidate}' is no domain of a hosting space, so its e-mail security gateway enrollment is unknown.");
            if (!string.Equals(candidate, domain, StringComparison.Ordinal))
                result.Notes.Add($"'{domain}' was found under its parent domain '{candidate}'.");
            return result;
        }

        result.Notes.Add($"No organization or hosting space the caller can see holds '{domain}'.");
        return result;
    }

    private bool CallerSeesPackage(int packageId)
    {
        return _securityContext.CheckPackage(packageId, default) >= 0;
    }

    private OrganizationByDomainMatch ToOrganizationByDomainMatch(Organization org)
    {
        return new OrganizationByDomainMatch
        {
            ItemId = org.Id,
            Name = org.Name,
            PackageId = org.PackageId,
            Domains = GetOrganizationDomains(org.Id, false).Select(d => d.DomainName).ToList()
        };
    }
}
