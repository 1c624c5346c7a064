/*
 * Serves a page of user invitations. The query-string filter goes to the invitations data manager,
 * and its page model is wrapped as JSON with the current request.
 */
using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.UserControls;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.UserControls;

namespace TalleRex.WebPortal.Controllers.DataTables.UserControls
{
    public class UsersInvitationsController : ApiController
    {
        private readonly UsersInvitationsPortalModulesData _dataManager;

        public UsersInvitationsController()
        {
            _dataManager = new UsersInvitationsPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetUsersInvitationsPage([FromUri]UserInvitationFilter filter)
        {            
            // Nothing is checked or added here beyond authentication.
            var model = _dataManager.GetUsersInvitationsPage(filter);

            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
