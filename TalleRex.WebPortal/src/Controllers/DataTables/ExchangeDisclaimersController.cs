using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Controllers.DataTables
{
    public class ExchangeDisclaimersController : ApiController
    {
        private readonly ExchangeDisclaimersPortalModulesData _dataManager;

        public ExchangeDisclaimersController()
        {
            _dataManager = new ExchangeDisclaimersPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetExchangeDisclaimers()
        {
            var model = _dataManager.GetExchangeDisclaimers();
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
