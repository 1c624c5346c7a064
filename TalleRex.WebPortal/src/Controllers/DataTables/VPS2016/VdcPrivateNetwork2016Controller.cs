/*
 * Serves a package's private IP addresses as a paged table. The query-string filter goes to the
 * private network data manager, and the page model comes back as JSON.
 */
using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.VPS2016;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.VPS2016;

namespace TalleRex.WebPortal.Controllers.DataTables.VPS2016
{
    public class VdcPrivateNetwork2016Controller : ApiController
    {
        private readonly VdcPrivateNetworkPortalModulesData _dataManager;

        public VdcPrivateNetwork2016Controller()
        {
            _dataManager = new VdcPrivateNetworkPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetPackagePrivateIPAddresses([FromUri] VdcPrivateNetworkFilter filter)
        {
            // The model is returned without further changes.
            var model = _dataManager.GetPackagePrivateIPAddresses(filter);

            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
