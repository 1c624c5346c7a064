using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.Lync;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.Lync;

namespace TalleRex.WebPortal.Controllers.DataTables.Lync
{
    public class SkypeWorkflowsController : ApiController
    {
        private readonly SkypeWorkflowsPortalModulesData _dataManager;

        public SkypeWorkflowsController()
        {
            _dataManager = new SkypeWorkflowsPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetRgsWorkflows([FromUri]SkypeWorkflowsFilter filter)
        {
            var model = _dataManager.GetRgsWorkflows(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
