using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.ExchangeOnline;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.ExchangeOnline;

namespace TalleRex.WebPortal.Controllers.DataTables.ExchangeOnline
{
    public class EoJournalingRulesController : ApiController
    {
        private readonly EoJournalingRulesPortalModulesData _dataManager;

        public EoJournalingRulesController()
        {
            _dataManager = new EoJournalingRulesPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetJournalingRulesPaged([FromUri]EoJournalingRulesFilter filter)
        {
            var model = _dataManager.GetJournalingRulesPaged(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
