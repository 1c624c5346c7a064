/*
 * Exposes one POST action that returns a page of log entries for a single asset by handing the
 * asset id, filter, sort and paging values unchanged to the injected IAssetsLogController.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.EnterpriseServer.Code.AssetManager;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes;

namespace TalleRex.EnterpriseServer.Controllers
{
    [Authorize]
    [Route("[controller]/[action]")]
    public class esAssetsLogController : ControllerBase
    {
        private readonly IAssetsLogController _assetsLogController;

        public esAssetsLogController(IAssetsLogController assetsLogController)
        {
            _assetsLogController = assetsLogController;
        }

        /// <summary>
        /// Declares Read access on Assets with CheckAccessToAssetByUser as the extra check type,
        /// and marks assetId with DocIdHelper; startRow and maximumRows are not checked here.
        /// </summary>
        [HttpPost]
        [Access(TalleRex.Base.Access.PeerPerm.Assets, Base.Users.PeerRoles.RoleAccessType.Read, checkAccess: typeof(CheckAccessToAssetByUser))]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposedAttribute]
        public Base.AssetManager.AssetsLogPaged GetAssetsLogsPaged([DocIdHelper] int assetId,
            string filterColumn, string filterValue, string sortColumn,
            int startRow, int maximumRows)
        {
            return _assetsLogController.GetLogsPaged(assetId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }
    }
}
