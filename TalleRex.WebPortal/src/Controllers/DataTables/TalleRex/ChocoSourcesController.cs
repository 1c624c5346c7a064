/*
 * Serves a paged table of Choco sources. The query-string filter goes to the sources data manager,
 * and the page model is wrapped as JSON with the current request.
 */
using TalleRex.WebPortal.Code.PortalModules.TalleRex;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.TalleRex;
using System.Web.Http;

namespace TalleRex.WebPortal.Controllers.DataTables.TalleRex
{
    public class ChocoSourcesController : ApiController
    {
        private readonly ChocoSourcesPortalModulesData _dataManager;

        public ChocoSourcesController()
        {
            _dataManager = new ChocoSourcesPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetChocoSources([FromUri] ChocoSourcesFilter filter)
        {
            // The filter is passed on as bound; no extra columns or checks are added here.
            var model = _dataManager.GetChocoSources(filter);

            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
