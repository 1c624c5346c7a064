using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Controllers.DataTables
{
    public class GuestUsersController : ApiController
    {
        private readonly GuestUsersPortalModulesData _dataManager;

        public GuestUsersController()
        {
            _dataManager = new GuestUsersPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetGuestUsers([FromUri]GuestUsersFilter filter)
        {
            var model = _dataManager.GetGuestUsersPage(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
