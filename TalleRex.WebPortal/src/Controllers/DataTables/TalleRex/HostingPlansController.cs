/*
 * Serves hosting plans as a paged table. The filter bound from the query string goes to
 * GetRawHostingPlans, and its page model is returned as JSON with the request.
 */
using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.TalleRex;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.TalleRex;

namespace TalleRex.WebPortal.Controllers.DataTables.TalleRex
{
    public class HostingPlansController : ApiController
    {
        private readonly HostingPlansPortalModulesData _dataManager;

        public HostingPlansController()
        {
            _dataManager = new HostingPlansPortalModulesData();
        }
        
        [Authorize]
        [HttpGet]
        public IHttpActionResult GetRawHostingPlans([FromUri] HostingPlansFilter filter)
        {
            // The model is returned exactly as the data manager built it.
            var model = _dataManager.GetRawHostingPlans(filter);

            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
