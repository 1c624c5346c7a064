using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.UserControls;

namespace TalleRex.WebPortal.Controllers.DataTables
{
    public class LocationIPAddressesController : ApiController
    {
        private readonly LocationIPAddressesPortalModulesData _dataManager;

        public LocationIPAddressesController()
        {
            _dataManager = new LocationIPAddressesPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetOrganizationLocationIpAddresses([FromUri]PackageIPAddressesFilter filter)
        {
            var model = _dataManager.GetOrganizationLocationIpAddresses(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
