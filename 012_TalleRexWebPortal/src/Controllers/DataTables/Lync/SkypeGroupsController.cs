using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.Lync;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.Lync;

namespace TalleRex.WebPortal.Controllers.DataTables.Lync
{
    public class SkypeGroupsController : ApiController
    {
        private readonly SkypeGroupsPortalModulesData _dataManager;

        public SkypeGroupsController()
        {
            _dataManager = new SkypeGroupsPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetRgsAgentGroups([FromUri]SkypeGroupsFilter filter)
        {
            var model = _dataManager.GetRgsAgentGroups(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
