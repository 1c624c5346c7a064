using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Controllers.DataTables
{
    public class RDSUserSessionsController : ApiController
    {
        private readonly RDSUserSessionsPortalModulesData _dataManager;

        public RDSUserSessionsController()
        {
            _dataManager = new RDSUserSessionsPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetRDSUserSessionsPage([FromUri]RDSUserSessionsFilter filter)
        {
            var model = _dataManager.GetRDSUserSessionsPage(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
