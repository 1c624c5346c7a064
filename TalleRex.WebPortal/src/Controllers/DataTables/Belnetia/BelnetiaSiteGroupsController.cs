/*
 * Serves a paged table of site groups. The query-string filter goes to the site groups data
 * manager, and the page model comes back wrapped as JSON.
 */
using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.Belnetia;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.Belnetia;

namespace TalleRex.WebPortal.Controllers.DataTables.Belnetia
{
    public class BelnetiaSiteGroupsController : ApiController
    {
        private readonly BelnetiaSiteGroupsModulesData _dataManager;

        public BelnetiaSiteGroupsController()
        {
            _dataManager = new BelnetiaSiteGroupsModulesData();
        }
        
        [Authorize]
        [HttpGet]
        public IHttpActionResult GetSiteGroupsPaged([FromUri]BelnetiaSiteGroupsFilter filter)
        {
            // The filter is passed through unchanged; only authentication is checked here.
            var model = _dataManager.GetSiteGroupsPaged(filter);

            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
