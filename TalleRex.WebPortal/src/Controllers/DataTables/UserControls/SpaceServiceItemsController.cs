/*
 * Serves a space's service items as a paged table. The query-string filter goes to the service
 * items data manager, whose page model is returned as JSON with the request.
 */
using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.UserControls;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.UserControls;

namespace TalleRex.WebPortal.Controllers.DataTables.UserControls
{
    public class SpaceServiceItemsController : ApiController
    {
        private readonly SpaceServiceItemsPortalModulesData _dataManager;

        public SpaceServiceItemsController()
        {
            _dataManager = new SpaceServiceItemsPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetServiceItemsPaged([FromUri]SpaceServiceItemsFilter filter)
        {
            // The filter is forwarded as bound from the query string.
            var model = _dataManager.GetServiceItemsPaged(filter);
            
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
