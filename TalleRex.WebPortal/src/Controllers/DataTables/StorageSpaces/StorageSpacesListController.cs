/*
 * Serves the storage spaces table. The query-string filter goes to the spaces data manager, and
 * its page model is returned as JSON with the current request.
 */
using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.StorageSpaces;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.StorageSpaces;

namespace TalleRex.WebPortal.Controllers.DataTables.StorageSpaces
{
    public class StorageSpacesListController : ApiController
    {
        private readonly StorageSpacesListPortalModulesData _dataManager;

        public StorageSpacesListController()
        {
            _dataManager = new StorageSpacesListPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetStorageSpacePaged([FromUri]StorageSpacesListFilter filter)
        {
            // There is no try block, so a data manager failure surfaces as an unhandled exception
            // from this action.
            var model = _dataManager.GetStorageSpacePaged(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
