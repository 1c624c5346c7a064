using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.ExchangeServer;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Controllers.DataTables.ExchangeServer
{
    public class CloudFoldersDashboardController : ApiController
    {
        private readonly CloudFoldersDashboardModulesData _dataManager;

        public CloudFoldersDashboardController()
        {
            _dataManager = new CloudFoldersDashboardModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetCloudFoldersDashboardPaged([FromUri]EnterpriseStorageFoldersFilter filter)
        {
            var model = _dataManager.GetCloudFoldersDashboardPaged(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
