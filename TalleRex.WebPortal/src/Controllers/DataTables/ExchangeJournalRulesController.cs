using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Controllers.DataTables
{
    public class ExchangeJournalRulesController : ApiController
    {
        private readonly ExchangeJournalRulesPortalModulesData _dataManager;

        public ExchangeJournalRulesController()
        {
            _dataManager = new ExchangeJournalRulesPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetExchangeAccountsPage([FromUri]ExchangeJournalRulesFilter filter)
        {
            var model = _dataManager.GetExchangeAccountsPage(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
