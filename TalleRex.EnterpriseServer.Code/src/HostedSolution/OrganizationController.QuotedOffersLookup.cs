using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.AutomationIntegration;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

public partial class OrganizationController
{
    // From MicrosoftOnlineServicesController.GetO365OffersQuotas: the offers whose "Mos.O.<offer id>" quota the
    // organization's space allocates (positive or unlimited); the id is the quota name's offer part, the name its description.
    public List<LookupItem<string>> GetQuotedOffersLookup(int orgId)
    {
        var org = GetOrganization(orgId);
        if (org == null)
            return new List<LookupItem<string>>();
        var cntx = _packageController.Value.GetPackageContext(org.PackageId);
        if (cntx == null)
            return new List<LookupItem<string>>();

        var prefix = QuotaValueInfoExtended.Office365QuotaPrefix;
        return _microsoftOnlineServicesController.Value.GetO365OffersQuotas(cntx, orgId)
            .Select(q => new { q, at = q.QuotaName.IndexOf(prefix, StringComparison.OrdinalIgnoreCase) })
            .Where(x => x.at >= 0 && x.q.QuotaName.Length > x.at + prefix.Length)
            .Select(x => new LookupItem<string>
            {
                Id = x.q.QuotaName.Substring(x.at + prefix.Length),
                Name = string.IsNullOrEmpty(x.q.QuotaDescription) ? x.q.QuotaName.Substring(x.at + prefix.Length) : x.q.QuotaDescription
            })
            .ToList();
    }
}
