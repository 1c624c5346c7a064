/*
 * Serves a user's customers as a paged table. The query-string filter goes to GetUsersPage, and
 * the page model is returned as JSON with the request.
 */
using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Controllers.DataTables
{
    public class UserCustomersController : ApiController
    {
        private readonly UserCustomersPortalModulesData _dataManager;

        public UserCustomersController()
        {
            _dataManager = new UserCustomersPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetUserCustomers([FromUri] UserCustomersFilter filter)
        {
            // The result is sent back unchanged.
            var model = _dataManager.GetUsersPage(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
