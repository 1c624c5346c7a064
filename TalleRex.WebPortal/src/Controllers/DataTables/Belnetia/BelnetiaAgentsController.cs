/*
 * Serves a paged agents table as JSON. The query-string filter goes to the agents data manager,
 * and its page model is wrapped with the current request.
 */
using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.Belnetia;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Controllers.DataTables.Belnetia
{
    public class BelnetiaAgentsController : ApiController
    {
        private readonly BelnetiaAgentsModulesData _dataManager;

        public BelnetiaAgentsController()
        {
            _dataManager = new BelnetiaAgentsModulesData();
        }


        [Authorize]
        [HttpGet]
        public IHttpActionResult GetBelnetiaGsmSitesPaged([FromUri] BelnetiaAgentsFilter filter)
        {
            // Rows come from GetBelnetiaAgentsPaged, with the filter passed through unchanged.
            var model = _dataManager.GetBelnetiaAgentsPaged(filter);



            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
