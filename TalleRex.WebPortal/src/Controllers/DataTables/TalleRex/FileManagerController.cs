/*
 * Serves a paged file listing. The query-string filter goes to GetFiles on the file manager data
 * class, and the page model is returned as JSON with the request.
 */
using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.TalleRex;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.TalleRex;

namespace TalleRex.WebPortal.Controllers.DataTables.TalleRex
{
    public class FileManagerController : ApiController
    {
        private readonly FileManagerPortalModulesData _dataManager;

        public FileManagerController()
        {
            _dataManager = new FileManagerPortalModulesData();
        }  

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetFiles([FromUri]FileManagerFilter filter)
        {
            // The filter is forwarded unchanged; authentication is the only check in this action.
            var model = _dataManager.GetFiles(filter);

            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
