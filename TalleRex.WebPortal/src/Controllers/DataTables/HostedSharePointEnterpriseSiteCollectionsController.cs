using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Controllers.DataTables
{
    public class HostedSharePointEnterpriseSiteCollectionsController : ApiController
    {
        private readonly HostedSharePointEnterpriseSiteCollectionsPortalModulesData _dataManager;

        public HostedSharePointEnterpriseSiteCollectionsController()
        {
            _dataManager = new HostedSharePointEnterpriseSiteCollectionsPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetSharePointEnterpriseSiteCollectionPaged([FromUri]HostedSharePointEnterpriseSiteCollectionsFilter filter)
        {
            var model = _dataManager.GetSharePointEnterpriseSiteCollectionPaged(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
