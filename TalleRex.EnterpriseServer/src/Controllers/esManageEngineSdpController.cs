/*
 * Exposes POST actions for an organization item that complete and verify an authorization and
 * manage its mapping records. Each action forwards to the injected IManageEngineSdpController.
 * Every action falls under the MsPro permission, with View, Add or Edit required depending on the
 * action. The mapping actions are asynchronous and await the implementation, so any exception it
 * raises surfaces through the returned task.
 */
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.ManageEngine;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.Base.Access;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.ManageEngine;
using TalleRex.Base.MvcWebApi.Attributes;

namespace TalleRex.EnterpriseServer.Controllers
{
    /// <summary>
    /// Authentication is required here as in the other controllers, and routes take the form
    /// esManageEngineSdp/ActionName.
    /// </summary>
    [Authorize]
    [Route("[controller]/[action]")]
    public class esManageEngineSdpController : ControllerBase
    {
        private readonly IManageEngineSdpController _manageEngineSdpController;

        public esManageEngineSdpController(IManageEngineSdpController manageEngineSdpController)
        {
            _manageEngineSdpController = manageEngineSdpController;
        }

        [HttpPost]
        [Access(PeerPerm.MsPro, RoleAccessType.Edit)]
        public bool CompleteManageEngineSdpAuthorization([OrgItemId] int itemId, string authorizationCode, string redirectUri)
        {
            // The endpoint name differs from the method it calls. The authorization code and
            // redirect URI are passed on unchanged, and the bool result is returned as is.
            return this._manageEngineSdpController.CompleteAuthorization(itemId, authorizationCode, redirectUri);
        }

        [HttpPost]
        [Access(PeerPerm.MsPro, RoleAccessType.Edit)]
        public bool VerifyManageEngineSdpClientRefreshToken([OrgItemId]int itemId)
        {
            // logAsWarning is fixed to false here, so callers of this endpoint cannot change that
            // argument.
            return this._manageEngineSdpController.VerifyManageEngineSdpClientRefreshToken(itemId, logAsWarning: false);
        }

        [HttpPost]
        [Access(PeerPerm.MsPro, RoleAccessType.View)]
        [AiExposed]
        public async Task<IEnumerable<ManageEngineSdpConnectWiseMapping>> GetManageEngineSdpConnectWiseMapping([OrgItemId]int itemId)
        {
            return await this._manageEngineSdpController.GetManageEngineSdpConnectWiseMapping(itemId);
        }

        [HttpPost]
        [Access(PeerPerm.MsPro, RoleAccessType.Add)]
        public async Task<int> AddManageEngineSdpConnectWiseMapping(ManageEngineSdpConnectWiseMapping manageEngineSdpConnectWiseMapping)
        {
            // Add returns the implementation's int once its task completes.
            return await this._manageEngineSdpController.AddManageEngineSdpConnectWiseMapping(manageEngineSdpConnectWiseMapping);
        }

        [HttpPost]
        [Access(PeerPerm.MsPro, RoleAccessType.Edit)]
        public async Task UpdateManageEngineSdpConnectWiseMapping(ManageEngineSdpConnectWiseMapping manageEngineSdpConnectWiseMapping)
        {
            await this._manageEngineSdpController.UpdateManageEngineSdpConnectWiseMapping(manageEngineSdpConnectWiseMapping);
        }

        [HttpPost]
        [Access(PeerPerm.MsPro, RoleAccessType.Edit)]
        public async Task RemoveManageEngineSdpConnectWiseMapping([OrgItemId] int itemId, int mappingId)
        {
            // Removal needs Edit rather than Delete. It names the record by item id and mapping
            // id, whereas Update sends the whole mapping object.
            await this._manageEngineSdpController.RemoveManageEngineSdpConnectWiseMapping(itemId, mappingId);
        }
    }
}
