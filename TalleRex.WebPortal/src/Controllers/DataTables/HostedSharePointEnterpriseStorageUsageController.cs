using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Controllers.DataTables
{
    public class HostedSharePointEnterpriseStorageUsageController : ApiController
    {
        private readonly HostedSharePointEnterpriseStorageUsagePortalModulesData _dataManager;

        public HostedSharePointEnterpriseStorageUsageController()
        {
            _dataManager = new HostedSharePointEnterpriseStorageUsagePortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetSharePointEnterpriseDataUsage([FromUri]HostedSharePointEnterpriseStorageUsageFilter filter)
        {
            var model = _dataManager.GetSharePointEnterpriseDataUsage(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
