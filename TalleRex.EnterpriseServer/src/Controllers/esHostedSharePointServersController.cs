using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.SharePoint;
using TalleRex.Providers.SharePoint;

namespace TalleRex.EnterpriseServer.Controllers;

/// <summary>
/// The hosted SharePoint site collections of an organization, as the portal's grid pages them.
/// </summary>
[Authorize]
[Route("[controller]/[action]")]
public class esHostedSharePointServersController(IHostedSharePointServerController hostedSharePointServerController) : ControllerBase
{
    private readonly IHostedSharePointServerController _hostedSharePointServerController = hostedSharePointServerController;

    [HttpPost]
    [Access(PeerPerm.SharePointServerView)]
    public SharePointSiteCollectionListPaged GetSiteCollectionsPaged([PackageId] int packageId, [OrgItemId] int organizationId,
        string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
    {
        return _hostedSharePointServerController.GetSiteCollectionsPaged(packageId, organizationId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
    }
}
