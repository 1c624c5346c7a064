/*
 * Serves a paged table of peer roles. The query-string filter goes to GetPeerRoles, and the page
 * model is wrapped as JSON with the current request.
 */
using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.TalleRex;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.TalleRex;

namespace TalleRex.WebPortal.Controllers.DataTables.TalleRex
{
    public class PeerRolesController : ApiController
    {
        private readonly PeerRolesPortalModulesData _dataManager;

        public PeerRolesController()
        {
            _dataManager = new PeerRolesPortalModulesData();
        }


        [Authorize]
        [HttpGet]
        public IHttpActionResult GetPeerRoles([FromUri]PeerRolesFilter filter)
        {
            // The filter is forwarded as bound, and only authentication guards this call.
            var model = _dataManager.GetPeerRoles(filter);

            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
