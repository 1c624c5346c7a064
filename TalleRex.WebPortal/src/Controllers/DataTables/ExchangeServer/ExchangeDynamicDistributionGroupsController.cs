using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.ExchangeServer;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.ExchangeServer;

namespace TalleRex.WebPortal.Controllers.DataTables.ExchangeServer
{
    public class ExchangeDynamicDistributionGroupsController : ApiController
    {
        private readonly ExchangeDynamicDistributionGroupsPortalModulesData _dataManager;

        public ExchangeDynamicDistributionGroupsController()
        {
            _dataManager = new ExchangeDynamicDistributionGroupsPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetExchangeDynamicDistributionGroups([FromUri]ExchangeDynamicDistributionGroupsFilter filter)
        {
            var model = _dataManager.GetExchangeDynamicDistributionGroups(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
