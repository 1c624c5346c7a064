using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.Lync;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.Lync;

namespace TalleRex.WebPortal.Controllers.DataTables.Lync
{
    public class SkypeQueuesController : ApiController
    {
        private readonly SkypeQueuesPortalModulesData _dataManager;

        public SkypeQueuesController()
        {
            _dataManager = new SkypeQueuesPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetRgsQueues([FromUri]SkypeQueuesFilter filter)
        {
            var model = _dataManager.GetRgsQueues(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
