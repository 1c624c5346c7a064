using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Controllers.DataTables
{
    public class RDSServersController : ApiController
    {
        private readonly RDSServersPortalModulesData _dataManager;

        public RDSServersController()
        {
            _dataManager = new RDSServersPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetRDSServersPaged([FromUri]RDSServersFilter filter)
        {
            var model = _dataManager.GetRDSServersPaged(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
