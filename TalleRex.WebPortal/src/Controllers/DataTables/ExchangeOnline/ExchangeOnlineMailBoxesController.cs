using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.ExchangeOnline;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.ExchangeOnline;

namespace TalleRex.WebPortal.Controllers.DataTables.ExchangeOnline
{
    public class ExchangeOnlineMailBoxesController : ApiController
    {
        private readonly ExchangeOnlineMailBoxesPortalModulesData _dataManager;

        public ExchangeOnlineMailBoxesController()
        {
            _dataManager = new ExchangeOnlineMailBoxesPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetMailboxesPaged([FromUri]ExchangeOnlineMailBoxesFilter filter)
        {
            var model = _dataManager.GetMailboxesPaged(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
