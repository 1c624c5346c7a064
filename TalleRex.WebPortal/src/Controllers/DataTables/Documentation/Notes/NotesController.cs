using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.Documentation.Notes;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.Documentation.Notes;

namespace TalleRex.WebPortal.Controllers.DataTables.Documentation.Notes
{
    public class NotesController : ApiController
    {
        private readonly NotesPortalModulesData _dataManager;

        public NotesController()
        {
            _dataManager = new NotesPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetNotesPage([FromUri]NotesFilter filter)
        {
            var model = _dataManager.GetNotesPage(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
