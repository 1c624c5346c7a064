/*
 * Serves external network adapter details as a paged table using the generic sorted paging filter.
 * The network data manager builds the page, and it is returned as JSON.
 */
using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.VPS2016;
using TalleRex.WebPortal.Models;

namespace TalleRex.WebPortal.Controllers.DataTables.VPS2016
{
    public class VpsDetailsExternalNetwork2016Controller:ApiController
    {
        private readonly VpsDetailsNetworkPortalModulesData _dataManager;

        public VpsDetailsExternalNetwork2016Controller()
        {
            _dataManager = new VpsDetailsNetworkPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetExternalNetworkAdapterDetails([FromUri] SortedPageDataTableFilter filter)
        {
            // No dedicated filter type is bound, so only the generic filter's fields reach the
            // data manager from the query string.
            var model = _dataManager.GetExternalNetworkAdapterDetails(filter);

            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
