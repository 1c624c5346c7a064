using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Controllers.DataTables
{
    public class ExchangeContactsController : ApiController
    {
        private readonly ExchangeContactsPortalModulesData _dataManager;

        public ExchangeContactsController()
        {
            _dataManager = new ExchangeContactsPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetExchangeAccountsPaged([FromUri]ExchangeContactsFilter filter)
        {
            var model = _dataManager.GetExchangeAccountsPaged(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
