/*
 * Serves DNS records as a paged table. The query-string filter goes to GetRawDnsRecords, and the
 * page model it returns is wrapped as JSON with the current request.
 */
using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.TalleRex;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.TalleRex;

namespace TalleRex.WebPortal.Controllers.DataTables.TalleRex
{
    public class DnsRecordsController : ApiController
    {
        private readonly DnsRecordsPortalModulesData _dataManager;

        public DnsRecordsController()
        {
            _dataManager = new DnsRecordsPortalModulesData();
        }
        
        [Authorize]
        [HttpGet]
        public IHttpActionResult GetRawDnsRecords([FromUri]DnsRecordsFilter filter)
        {
            // The data manager's page model is returned without further shaping.
            var model = _dataManager.GetRawDnsRecords(filter);

            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
