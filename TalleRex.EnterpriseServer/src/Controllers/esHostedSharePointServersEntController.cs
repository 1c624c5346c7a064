using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.SharePoint;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.SharePoint;

namespace TalleRex.EnterpriseServer.Controllers;

/// <summary>
/// The SharePoint Enterprise site collections of an organization and their disk space, as the portal's grids ask
/// for them (the actions keep the Enterprise_ names the portal posts).
/// </summary>
[Authorize]
[Route("[controller]/[action]")]
public class esHostedSharePointServersEntController(IHostedSharePointServerEntController hostedSharePointServerEntController) : ControllerBase
{
    private readonly IHostedSharePointServerEntController _hostedSharePointServerEntController = hostedSharePointServerEntController;

    [HttpPost]
    [Access(PeerPerm.SharepointEnterpriseServer)]
    public SharePointEnterpriseSiteCollectionListPaged Enterprise_GetSiteCollectionsPaged([PackageId] int packageId, [OrgItemId] int organizationId,
        string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
    {
        return _hostedSharePointServerEntController.GetSiteCollectionsPaged(packageId, organizationId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
    }

    [HttpPost]
    [Access(PeerPerm.SharepointEnterpriseServer)]
    public SharePointSiteDiskSpacesResultObject Enterprise_CalculateSharePointSitesDiskSpace([OrgItemId] int itemId)
    {
        return _hostedSharePointServerEntController.CalculateSharePointSitesDiskSpace(itemId);
    }
}
