using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Controllers.DataTables
{
    public class RDSUsersController : ApiController
    {
        private readonly RDSUsersPortalModulesData _dataManager;

        public RDSUsersController()
        {
            _dataManager = new RDSUsersPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetRDSUsersPaged([FromUri]RDSUsersFilter filter)
        {
            var model = _dataManager.GetRDSUsersPaged(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
