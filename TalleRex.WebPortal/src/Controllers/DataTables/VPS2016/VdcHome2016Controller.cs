/*
 * Serves virtual machines as a paged table. The query-string filter goes to the VDC home data
 * manager, and its page model is wrapped as JSON with the current request.
 */
using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.VPS2016;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.VPS2016;

namespace TalleRex.WebPortal.Controllers.DataTables.VPS2016
{
    public class VdcHome2016Controller : ApiController
    {
        private readonly VdcHomePortalModulesData _dataManager;

        public VdcHome2016Controller()
        {
            _dataManager = new VdcHomePortalModulesData();
        }
        
        [Authorize]
        [HttpGet]
        public IHttpActionResult GetVirtualMachines([FromUri] VdcHomeFilter filter)
        {
            // The filter is forwarded as bound.
            var model = _dataManager.GetVirtualMachines(filter);
            
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
