using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.ExchangeOnline;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.ExchangeOnline;

namespace TalleRex.WebPortal.Controllers.DataTables.ExchangeOnline
{
    public class EoDistributionGroupsController : ApiController
    {
        private readonly EoDistributionGroupsPortalModulesData _dataManager;

        public EoDistributionGroupsController()
        {
            _dataManager = new EoDistributionGroupsPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetDistributionGroupsPaged([FromUri]EoDistributionGroupsFilter filter)
        {
            var model = _dataManager.GetDistributionGroupsPaged(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
