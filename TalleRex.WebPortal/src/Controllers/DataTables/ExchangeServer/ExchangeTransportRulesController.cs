using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.ExchangeServer;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.ExchangeServer;

namespace TalleRex.WebPortal.Controllers.DataTables.ExchangeServer
{
    public class ExchangeTransportRulesController : ApiController
    {
        private readonly ExchangeTransportRulesPortalModulesData _dataManager;

        public ExchangeTransportRulesController()
        {
            _dataManager = new ExchangeTransportRulesPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetExchangeTransportRules([FromUri]ExchangeTransportRulesFilter filter)
        {
            var model = _dataManager.GetExchangeTransportRules(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
