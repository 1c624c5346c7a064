using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.Lync;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.Lync;

namespace TalleRex.WebPortal.Controllers.DataTables.Lync
{
    /// <summary>The tables of the Skype for Business response group screens (agent groups, queues, workflows), at the routes their ApiUrl names.</summary>
    public class SkypeResponseGroupsController : ApiController
    {
        private readonly SkypeResponseGroupsPortalModulesData _dataManager = new SkypeResponseGroupsPortalModulesData();

        [Authorize]
        [HttpGet]
        [Route("api/SkypeGroups/GetRgsAgentGroups")]
        public IHttpActionResult GetRgsAgentGroups([FromUri]SkypeGroupsFilter filter)
        {
            return JsonResultData<PageDataTableModel>.Build(_dataManager.GetRgsAgentGroups(filter), Request);
        }

        [Authorize]
        [HttpGet]
        [Route("api/SkypeQueues/GetRgsQueues")]
        public IHttpActionResult GetRgsQueues([FromUri]SkypeQueuesFilter filter)
        {
            return JsonResultData<PageDataTableModel>.Build(_dataManager.GetRgsQueues(filter), Request);
        }

        [Authorize]
        [HttpGet]
        [Route("api/SkypeWorkflows/GetRgsWorkflows")]
        public IHttpActionResult GetRgsWorkflows([FromUri]SkypeWorkflowsFilter filter)
        {
            return JsonResultData<PageDataTableModel>.Build(_dataManager.GetRgsWorkflows(filter), Request);
        }
    }
}
