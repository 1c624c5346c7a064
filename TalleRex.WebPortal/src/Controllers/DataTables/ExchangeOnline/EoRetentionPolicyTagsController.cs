using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.ExchangeOnline;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.ExchangeOnline;

namespace TalleRex.WebPortal.Controllers.DataTables.ExchangeOnline
{
    public class EoRetentionPolicyTagsController : ApiController
    {
        private readonly EoRetentionPolicyTagsPortalModulesData _dataManager;

        public EoRetentionPolicyTagsController()
        {
            _dataManager = new EoRetentionPolicyTagsPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetRetentionPolicyTags([FromUri]EoRetentionPolicyTagsFilter filter)
        {
            var model = _dataManager.GetRetentionPolicyTags(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
