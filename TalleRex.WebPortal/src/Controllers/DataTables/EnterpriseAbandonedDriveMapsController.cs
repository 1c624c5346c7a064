using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Controllers.DataTables
{
    public class EnterpriseAbandonedDriveMapsController : ApiController
    {
        private readonly EnterpriseAbandonedDriveMapsPortalModulesData _dataManager;

        public EnterpriseAbandonedDriveMapsController()
        {
            _dataManager = new EnterpriseAbandonedDriveMapsPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetEnterpriseAbandonedFoldersPaged([FromUri]EnterpriseStorageFoldersFilter filter)
        {
            var model = _dataManager.GetEnterpriseAbandonedFoldersPaged(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
