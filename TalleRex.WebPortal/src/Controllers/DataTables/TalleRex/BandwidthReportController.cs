/*
 * Serves a paged bandwidth report per package. The query-string filter goes to the report data
 * manager, and the page model it builds is returned as JSON with the current request.
 */
using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.TalleRex;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.TalleRex;

namespace TalleRex.WebPortal.Controllers.DataTables.TalleRex
{
    public class BandwidthReportController : ApiController
    {
        private readonly BandwidthReportPortalModulesData _dataManager;

        public BandwidthReportController()
        {
            _dataManager = new BandwidthReportPortalModulesData();
        }
        
        [Authorize]
        [HttpGet]
        public IHttpActionResult GetPackagesBandwidthPaged([FromUri]BandwidthReportFilter filter)
        {
            // This action adds nothing to the model the data manager builds.
            var model = _dataManager.GetPackagesBandwidthPaged(filter);

            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
