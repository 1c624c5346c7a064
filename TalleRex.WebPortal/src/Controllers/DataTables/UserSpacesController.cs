/*
 * Serves the caller's packages as a table through GetMyPackages, returned as JSON with the current
 * request.
 */
using TalleRex.WebPortal.Code.PortalModules;
using TalleRex.WebPortal.Models;
using System.Web.Http;

namespace TalleRex.WebPortal.Controllers.DataTables
{
    public class UserSpacesController : ApiController
    {
        private readonly UserSpacesPortalModulesData _dataManager;

        public UserSpacesController()
        {
            _dataManager = new UserSpacesPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetUserSpaces()
        {
            // No filter is bound, so paging or sorting can't be chosen from the query string for
            // this table.
            var model = _dataManager.GetMyPackages();
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
