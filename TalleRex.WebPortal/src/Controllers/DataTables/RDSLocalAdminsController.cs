using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Controllers.DataTables
{
    public class RDSLocalAdminsController : ApiController
    {
        private readonly RDSLocalAdminsPortalModulesData _dataManager;

        public RDSLocalAdminsController()
        {
            _dataManager = new RDSLocalAdminsPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetRDSLocalAdminsPaged([FromUri]RDSUsersFilter filter)
        {
            var model = _dataManager.GetRDSLocalAdminsPaged(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
