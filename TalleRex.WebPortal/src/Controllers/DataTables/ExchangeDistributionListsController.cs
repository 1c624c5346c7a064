using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Controllers.DataTables
{
    public class ExchangeDistributionListsController : ApiController
    {
        private readonly ExchangeDistributionListsPortalModulesData _dataManager;

        public ExchangeDistributionListsController()
        {
            _dataManager = new ExchangeDistributionListsPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetExchangeAccountsPage([FromUri]ExchangeDistributionListsFilter filter)
        {
            var model = _dataManager.GetExchangeAccountsPage(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
