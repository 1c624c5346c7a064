/*
 * Serves the disk space report per package as a paged table. The filter from the query string goes
 * to the report data manager, and the page model comes back as JSON.
 */
using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.TalleRex;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.TalleRex;

namespace TalleRex.WebPortal.Controllers.DataTables.TalleRex
{
    public class DiskspaceReportController : ApiController
    {
        private readonly DiskspaceReportPortalModulesData _dataManager;

        public DiskspaceReportController()
        {
            _dataManager = new DiskspaceReportPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetPackagesDiskspacePaged([FromUri]DiskspaceReportFilter filter)
        {
            // Nothing beyond authentication is checked before this call.
            var model = _dataManager.GetPackagesDiskspacePaged(filter);

            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
