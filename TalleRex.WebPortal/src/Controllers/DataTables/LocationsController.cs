using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Controllers.DataTables
{
    public class LocationsController : ApiController
    {
        private readonly LocationsPortalModulesData _dataManager;

        public LocationsController()
        {
            _dataManager = new LocationsPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetOrganizationLocations([FromUri]LocationsFilter filter)
        {
            var model = _dataManager.GetOrganizationLocations(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
