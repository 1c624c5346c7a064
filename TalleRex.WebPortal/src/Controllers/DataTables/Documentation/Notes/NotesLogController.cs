using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.Documentation.Notes;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.Documentation.Notes;

namespace TalleRex.WebPortal.Controllers.DataTables.Documentation.Notes
{
    public class NotesLogController : ApiController
    {
        private readonly NotesLogPortalModulesData _dataManager;

        public NotesLogController()
        {
            _dataManager = new NotesLogPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetNotesLogPage([FromUri]NotesLogFilter filter)
        {
            var model = _dataManager.GetNotesLogPage(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
