using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.ExchangeServer;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.ExchangeServer;

namespace TalleRex.WebPortal.Controllers.DataTables.ExchangeServer
{
    public class DevicesGridController : ApiController
    {
        private readonly DevicesGridPortalModulesData _dataManager;

        public DevicesGridController()
        {
            _dataManager = new DevicesGridPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetDevicesGrid([FromUri]DevicesGridFilter filter)
        {
            var model = _dataManager.GetDevicesGridPage(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
