using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.ExchangeOnline;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.ExchangeOnline;

namespace TalleRex.WebPortal.Controllers.DataTables.ExchangeOnline
{
    public class ExchangeOnlineMailboxRulesController : ApiController
    {
        private readonly ExchangeOnlineMailboxRulesPortalModulesData _dataManager;

        public ExchangeOnlineMailboxRulesController()
        {
            _dataManager = new ExchangeOnlineMailboxRulesPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetExchangeOnlineMailboxRules()
        {
            var model = _dataManager.GetExchangeOnlineMailboxRules();
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
