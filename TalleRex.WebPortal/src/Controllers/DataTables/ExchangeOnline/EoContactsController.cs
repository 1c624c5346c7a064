using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.ExchangeOnline;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.ExchangeOnline;

namespace TalleRex.WebPortal.Controllers.DataTables.ExchangeOnline
{
    public class EoContactsController : ApiController
    {
        private readonly EoContactsPortalModulesData _dataManager;

        public EoContactsController()
        {
            _dataManager = new EoContactsPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetContactsPaged([FromUri]EoContactsFilter filter)
        {
            var model = _dataManager.GetContactsPaged(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
