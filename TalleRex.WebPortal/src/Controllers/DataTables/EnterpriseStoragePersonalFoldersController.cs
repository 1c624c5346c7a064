using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Controllers.DataTables
{
    public class EnterpriseStoragePersonalFoldersController : ApiController
    {
        private readonly EnterpriseStoragePersonalFoldersModulesData _dataManager;

        public EnterpriseStoragePersonalFoldersController()
        {
            _dataManager = new EnterpriseStoragePersonalFoldersModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetPersonalFoldersPaged([FromUri]EnterpriseStoragePersonalFoldersFilter filter)
        {
            var model = _dataManager.GetPersonalFoldersPaged(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
