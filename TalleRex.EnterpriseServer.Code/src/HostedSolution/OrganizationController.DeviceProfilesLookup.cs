using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.AutomationIntegration;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

public partial class OrganizationController
{
    // A device profile is a WinAgentSettings row of the organization (UserRolesShared's rule for DeviceProfileOverride).
    public List<LookupItem<int>> GetDeviceProfilesLookup(int orgId)
    {
        using var db = _dbContextFactory.Value.Create();
        return db.WinAgentSettings
            .Where(s => s.ItemId == orgId)
            .OrderBy(s => s.Name)
            .Select(s => new LookupItem<int> { Id = s.Id, Name = s.Name })
            .ToList();
    }
}
