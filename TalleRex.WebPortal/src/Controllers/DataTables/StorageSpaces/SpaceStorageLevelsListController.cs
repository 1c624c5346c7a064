/*
 * Serves the storage levels table as JSON. The query-string filter goes to the levels data
 * manager, whose page model is wrapped with the current request.
 */
using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.StorageSpaces;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.StorageSpaces;

namespace TalleRex.WebPortal.Controllers.DataTables.StorageSpaces
{
    public class SpaceStorageLevelsListController : ApiController
    {
        private readonly SpaceStorageLevelsListPortalModulesData _dataManager;

        public SpaceStorageLevelsListController()
        {
            // A fresh data manager is made per controller instance; Web API normally creates one
            // controller per request, so no state is shared between requests here.
            _dataManager = new SpaceStorageLevelsListPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetStorageSpaceLevelsPaged([FromUri] SpaceStorageLevelsListFilter filter)
        {
            var model = _dataManager.GetStorageSpaceLevelsPaged(filter);

            return JsonResultData<PageDataTableModel>.Build(model, Request);

        }
    }
}
