/*
 * Serves a paged table of an organization's RDS servers. The query-string filter goes to the data
 * manager, and the resulting page model is wrapped as JSON with the current request.
 */
using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Controllers.DataTables
{
    public class AssignedRDSServersController : ApiController
    {
        private readonly AssignedRDSServersPortalModulesData _dataManager;

        public AssignedRDSServersController()
        {
            _dataManager = new AssignedRDSServersPortalModulesData();
        }
        
        [Authorize]
        [HttpGet]
        public IHttpActionResult GetOrganizationRdsServersPaged([FromUri] AssignedRDSServersFilter filter)
        {
            // Filter values are passed on unchanged; this action checks nothing beyond
            // authentication.
            var model = _dataManager.GetOrganizationRdsServersPaged(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
       
    }
}
