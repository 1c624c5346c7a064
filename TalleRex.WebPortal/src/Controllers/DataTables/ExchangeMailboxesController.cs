using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Controllers.DataTables
{
    public class ExchangeMailboxesController : ApiController
    {
        private readonly ExchangeMailboxesPortalModulesData _dataManager;

        public ExchangeMailboxesController()
        {
            _dataManager = new ExchangeMailboxesPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetExchangeAccountsPage([FromUri]ExchangeAccountsFilter filter)
        {
            var model = _dataManager.GetExchangeAccountsPage(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
