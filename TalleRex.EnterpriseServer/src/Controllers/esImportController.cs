using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.Provisioning;

namespace TalleRex.EnterpriseServer.Controllers;

/// <summary>
/// Brings the items a server already holds into a space (the import page of a space): the item types and the
/// items that can be imported are the server administrator's reading; the import itself is the space's.
/// </summary>
[Authorize]
[Route("[controller]/[action]")]
public class esImportController(IFullImportController importController) : ControllerBase
{
    private readonly IFullImportController _importController = importController;

    [HttpPost]
    [Access(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeerReadOnly)]
    public List<ServiceProviderItemType> GetImportableItemTypes([PackageId] int packageId)
    {
        return _importController.GetImportableItemTypes(packageId);
    }

    [HttpPost]
    [Access(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeerReadOnly)]
    public List<string> GetImportableItems([PackageId] int packageId, int itemTypeId)
    {
        return _importController.GetImportableItems(packageId, itemTypeId);
    }

    /// <summary>With async set the import runs in the background under taskId.</summary>
    [HttpPost]
    [Access(PeerPerm.PackagesSummaryInformation, RoleAccessType.Full)]
    public int ImportItems(bool @async, string taskId, [PackageId] int packageId, string[] items)
    {
        return _importController.ImportItems(@async, taskId, packageId, items);
    }
}
