/*
 * Serves hosting addons as a paged table. The query-string filter goes to GetRawHostingAddons, and
 * the resulting page model is wrapped as JSON with the current request.
 */
using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.TalleRex;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.TalleRex;

namespace TalleRex.WebPortal.Controllers.DataTables.TalleRex
{
    public class HostingAddonsController : ApiController
    {
        private readonly HostingAddonsPortalModulesData _dataManager;

        public HostingAddonsController()
        {
            _dataManager = new HostingAddonsPortalModulesData();
        }
        
        [Authorize]
        [HttpGet]
        public IHttpActionResult GetRawHostingAddons([FromUri]HostingAddonsFilter filter)
        {
            // The action adds no columns or rows to the page.
            var model = _dataManager.GetRawHostingAddons(filter);

            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
