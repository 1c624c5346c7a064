using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Controllers.DataTables
{
    public class SkypeOnlineUserPlansController : ApiController
    {
        private readonly SkypeOnlineUserPlansPortalModulesData _dataManager;

        public SkypeOnlineUserPlansController()
        {
            _dataManager = new SkypeOnlineUserPlansPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetSkypeOnlineUserPlans([FromUri]LyncUserPlansFilter filter)
        {
            var model = _dataManager.GetSkypeOnlineUserPlans(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
