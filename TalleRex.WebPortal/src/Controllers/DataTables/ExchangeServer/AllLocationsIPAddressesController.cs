using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.ExchangeServer;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.ExchangeServer;

namespace TalleRex.WebPortal.Controllers.DataTables.ExchangeServer
{
    public class AllLocationsIPAddressesController : ApiController
    {
        private readonly AllLocationsIPAddressesModuleData _dataManager = new AllLocationsIPAddressesModuleData();

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetAllLocationsIPAddresses([FromUri]AllLocationsIPAddressessDataTableFilter filter)
        {
            return JsonResultData<PageDataTableModel>.Build(_dataManager.GetAllLocationsIPAddresses(filter), Request);
        }
    }
}
