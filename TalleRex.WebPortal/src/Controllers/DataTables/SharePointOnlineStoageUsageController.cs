using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Controllers.DataTables
{
    public class SharePointOnlineStoageUsageController : ApiController
    {
        private readonly SharePointOnlineStoageUsagePortalModulesData _dataManager;

        public SharePointOnlineStoageUsageController()
        {
            _dataManager = new SharePointOnlineStoageUsagePortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetSharePointOnlineDataUsage([FromUri]SharePointOnlineSiteCollectionsFilter filter)
        {
            var model = _dataManager.GetSharePointOnlineDataUsage(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
