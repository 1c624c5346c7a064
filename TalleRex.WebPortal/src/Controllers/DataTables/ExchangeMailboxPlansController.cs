using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Controllers.DataTables
{
    public class ExchangeMailboxPlansController : ApiController
    {
        private readonly ExchangeMailboxPlansPortalModulesData _dataManager;

        public ExchangeMailboxPlansController()
        {
            _dataManager = new ExchangeMailboxPlansPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetExchangeMailboxPlans()
        {
            var model = _dataManager.GetExchangeMailboxPlans();
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
