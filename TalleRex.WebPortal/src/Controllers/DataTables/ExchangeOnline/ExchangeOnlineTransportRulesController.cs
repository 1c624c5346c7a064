using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.ExchangeOnline;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.ExchangeOnline;

namespace TalleRex.WebPortal.Controllers.DataTables.ExchangeOnline
{
    public class ExchangeOnlineTransportRulesController : ApiController
    {
        private readonly ExchangeOnlineTransportRulesPortalModulesData _dataManager;

        public ExchangeOnlineTransportRulesController()
        {
            _dataManager = new ExchangeOnlineTransportRulesPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetExchangeOnlineTransportRules([FromUri]ExchangeOnlineTransportRulesFilter filter)
        {
            var model = _dataManager.GetExchangeOnlineTransportRules(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
