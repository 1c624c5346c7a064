/*
 * Serves a page of peer invitations. The query-string filter goes to the invitations data manager,
 * and the page model comes back as JSON with the current request.
 */
using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.UserControls;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.UserControls;

namespace TalleRex.WebPortal.Controllers.DataTables.UserControls
{
    public class PeersInvitationsController : ApiController
    {
        private readonly PeersInvitationsPortalModulesData _dataManager;

        public PeersInvitationsController()
        {
            _dataManager = new PeersInvitationsPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetPeersInvitationsPage([FromUri]PeerInvitationFilter filter)
        {            
            // The page model is sent back without further changes.
            var model = _dataManager.GetPeersInvitationsPage(filter);

            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
