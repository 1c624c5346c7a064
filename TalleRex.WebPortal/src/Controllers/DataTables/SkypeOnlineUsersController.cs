using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Controllers.DataTables
{
    public class SkypeOnlineUsersController : ApiController
    {
        private readonly SkypeOnlineUsersPortalModulesData _dataManager;

        public SkypeOnlineUsersController()
        {
            _dataManager = new SkypeOnlineUsersPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetSkypeOnlineUsersPaged([FromUri]LyncUsersFilter filter)
        {
            var model = _dataManager.GetSkypeOnlineUsersPaged(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
