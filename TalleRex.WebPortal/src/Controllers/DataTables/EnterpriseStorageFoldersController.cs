using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Controllers.DataTables
{
    public class EnterpriseStorageFoldersController : ApiController
    {
        private readonly EnterpriseStorageFoldersPortalModulesData _dataManager;

        public EnterpriseStorageFoldersController()
        {
            _dataManager = new EnterpriseStorageFoldersPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetEnterpriseFoldersPaged([FromUri]EnterpriseStorageFoldersFilter filter)
        {
            var model = _dataManager.GetEnterpriseFoldersPaged(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
