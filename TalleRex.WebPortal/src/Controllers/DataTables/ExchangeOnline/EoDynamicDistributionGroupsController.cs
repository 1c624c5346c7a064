using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.ExchangeOnline;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.ExchangeOnline;

namespace TalleRex.WebPortal.Controllers.DataTables.ExchangeOnline
{
    public class EoDynamicDistributionGroupsController : ApiController
    {
        private readonly EoDynamicDistributionGroupsPortalModulesData _dataManager;

        public EoDynamicDistributionGroupsController()
        {
            _dataManager = new EoDynamicDistributionGroupsPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetExchangeOnlineDynamicDistributionGroups([FromUri]EoDynamicDistributionGroupsFilter filter)
        {
            var model = _dataManager.GetExchangeOnlineDynamicDistributionGroups(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
