using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Controllers.DataTables
{
    public class ExchangeMailboxRulesController : ApiController
    {
        private readonly ExchangeMailboxRulesPortalModulesData _dataManager;

        public ExchangeMailboxRulesController()
        {
            _dataManager = new ExchangeMailboxRulesPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetExchangeMailboxRules()
        {
            var model = _dataManager.GetExchangeMailboxRules();
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
