/*
 * Serves a paged list of RDS collections. The query-string filter is handed to the collections
 * data manager, and the resulting page is wrapped as JSON with the current request.
 */
using TalleRex.WebPortal.Code.PortalModules;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;
using System.Web.Http;

namespace TalleRex.WebPortal.Controllers.DataTables
{
    public class RDSCollectionsController : ApiController
    {
        private readonly RDSCollectionsPortalModulesData _dataManager;

        public RDSCollectionsController()
        {
            _dataManager = new RDSCollectionsPortalModulesData();
        }
        
        [Authorize]
        [HttpGet]
        public IHttpActionResult GetRDSCollectonsPaged([FromUri] RDSCollectionsFilter filter)
        {
            // The filter reaches the data manager exactly as bound from the query string.
            var model = _dataManager.GetRDSCollectonsPaged(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
