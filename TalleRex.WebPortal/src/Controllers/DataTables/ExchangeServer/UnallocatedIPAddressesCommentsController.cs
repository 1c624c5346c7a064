using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.ExchangeServer;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.ExchangeServer;

namespace TalleRex.WebPortal.Controllers.DataTables.ExchangeServer
{
    public class UnallocatedIPAddressesCommentsController : ApiController
    {
        private readonly UnallocatedIPAddressesCommentsModuleData _dataManager;

        public UnallocatedIPAddressesCommentsController()
        {
            _dataManager = new UnallocatedIPAddressesCommentsModuleData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetUnallocatedIPAddresses([FromUri]UnallocatedIPAddressesCommentsDataTableFilter filter)
        {
            var model = _dataManager.GetUnallocatedIPAddresses(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
