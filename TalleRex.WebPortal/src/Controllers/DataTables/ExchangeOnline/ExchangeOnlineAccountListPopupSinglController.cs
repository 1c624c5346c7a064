using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.ExchangeOnline;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.ExchangeOnline;

namespace TalleRex.WebPortal.Controllers.DataTables.ExchangeOnline
{
    public class ExchangeOnlineAccountListPopupSinglController : ApiController
    {
        private readonly ExchangeOnlineAccountListPopupSinglPortalModulesData _dataManager;

        public ExchangeOnlineAccountListPopupSinglController()
        {
            _dataManager = new ExchangeOnlineAccountListPopupSinglPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetData([FromUri]ExchangeOnlineAccountListPopupSinglFilter filter)
        {
            var model = _dataManager.GetData(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
