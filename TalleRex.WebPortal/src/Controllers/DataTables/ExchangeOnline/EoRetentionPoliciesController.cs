using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.ExchangeOnline;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.ExchangeOnline;

namespace TalleRex.WebPortal.Controllers.DataTables.ExchangeOnline
{
    public class EoRetentionPoliciesController : ApiController
    {
        private readonly EoRetentionPoliciesPortalModulesData _dataManager;

        public EoRetentionPoliciesController()
        {
            _dataManager = new EoRetentionPoliciesPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetRetentionPoliciesPaged([FromUri]EoRetentionPoliciesFilter filter)
        {
            var model = _dataManager.GetRetentionPoliciesPaged(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
