using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Controllers.DataTables
{
    public class LyncUserPlansController : ApiController
    {
        private readonly LyncUserPlansPortalModulesData _dataManager;

        public LyncUserPlansController()
        {
            _dataManager = new LyncUserPlansPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetLyncUserPlans([FromUri]LyncUserPlansFilter filter)
        {
            var model = _dataManager.GetLyncUserPlans(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
