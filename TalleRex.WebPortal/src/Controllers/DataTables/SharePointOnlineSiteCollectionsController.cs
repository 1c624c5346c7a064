using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Controllers.DataTables
{
    public class SharePointOnlineSiteCollectionsController : ApiController
    {
        private readonly SharePointOnlineSiteCollectionsPortalModulesData _dataManager;

        public SharePointOnlineSiteCollectionsController()
        {
            _dataManager = new SharePointOnlineSiteCollectionsPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetSharePointEnterpriseSiteCollectionPaged([FromUri]SharePointOnlineSiteCollectionsFilter filter)
        {
            var model = _dataManager.GetSharePointEnterpriseSiteCollectionPaged(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
