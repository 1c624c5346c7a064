/*
 * Serves private network adapter details as a paged table with the generic sorted paging filter.
 * The private network data manager builds the page, which is returned as JSON with the request.
 */
using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.VPS2016;
using TalleRex.WebPortal.Models;

namespace TalleRex.WebPortal.Controllers.DataTables.VPS2016
{
    public class VpsDetailsPrivateNetwork2016Controller : ApiController
    {
        private readonly VpsDetailsPrivateNetworkPortalModulesData _dataManager;

        public VpsDetailsPrivateNetwork2016Controller()
        {
            _dataManager = new VpsDetailsPrivateNetworkPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetPrivateNetworkAdapterDetails([FromUri] SortedPageDataTableFilter filter)
        {
            // Only the generic filter's fields are bound from the query string for this call.
            var model = _dataManager.GetPrivateNetworkAdapterDetails(filter);

            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
