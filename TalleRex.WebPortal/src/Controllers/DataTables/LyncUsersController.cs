using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Controllers.DataTables
{
    public class LyncUsersController : ApiController
    {
        private readonly LyncUsersPortalModulesData _dataManager;

        public LyncUsersController()
        {
            _dataManager = new LyncUsersPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetLyncUsersPaged([FromUri]LyncUsersFilter filter)
        {
            var model = _dataManager.GetLyncUsersPaged(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
