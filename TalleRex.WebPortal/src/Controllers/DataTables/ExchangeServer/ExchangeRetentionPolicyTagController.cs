using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.ExchangeServer;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.ExchangeServer;

namespace TalleRex.WebPortal.Controllers.DataTables.ExchangeServer
{
    public class ExchangeRetentionPolicyTagController : ApiController
    {
        private readonly ExchangeRetentionPolicyTagPortalModulesData _dataManager;

        public ExchangeRetentionPolicyTagController()
        {
            _dataManager = new ExchangeRetentionPolicyTagPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetExchangeRetentionPolicyTags([FromUri]ExchangeRetentionPolicyTagFilter filter)
        {
            var model = _dataManager.GetExchangeRetentionPolicyTags(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
