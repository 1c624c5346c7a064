/*
 * Serves the storage volume table, reusing the storage spaces filter type. The volume data manager
 * pages the results, and the model is wrapped as JSON with the request.
 */
using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.StorageSpaces;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.StorageSpaces;

namespace TalleRex.WebPortal.Controllers.DataTables.StorageSpaces
{
    public class StorageVolumeListController : ApiController
    {
        private readonly StorageVolumeListPortalModulesData _dataManager;

        public StorageVolumeListController()
        {
            _dataManager = new StorageVolumeListPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetStorageVolumePaged([FromUri]StorageSpacesListFilter filter)
        {
            // The volume data manager's GetStorageSpacePaged produces the page; the filter is
            // passed through unchanged.
            var model = _dataManager.GetStorageSpacePaged(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);

        }
    }
}
