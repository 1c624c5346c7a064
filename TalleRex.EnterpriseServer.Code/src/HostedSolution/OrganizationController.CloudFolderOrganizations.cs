using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Users;
using Organization = TalleRex.Providers.Base.HostedSolution.Organization;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

// IOrganizationController, first half: the organizations with cloud folders.
public partial class OrganizationController
{
    // The organizations of the user's spaces (as ProcessActionForAllOrganizations walks them) whose space holds
    // the EnterpriseStorage resource group (the cloud folders service), as ReportController tests a package's groups.
    public List<Organization> GetCloudFoldersOrganizationsByUserId(int userId)
    {
        var result = new List<Organization>();
        var seen = new HashSet<int>();
        foreach (var space in _packageController.Value.GetMyPackages(userId))
        {
            foreach (var org in GetOrganizations(space.PackageId, true))
            {
                if (seen.Add(org.Id) && _packageController.Value.GetPackageContext(org.PackageId).Groups.ContainsKey(ResourceGroups.EnterpriseStorage))
                    result.Add(org);
            }
        }
        return result;
    }

    public List<Organization> GetCloudFoldersOrganizationsByUsers(List<UserInfo> users)
    {
        return (users ?? new List<UserInfo>())
            .SelectMany(u => GetCloudFoldersOrganizationsByUserId(u.UserId))
            .GroupBy(o => o.Id)
            .Select(g => g.First())
            .ToList();
    }
}
