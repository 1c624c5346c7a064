using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.ExchangeServer;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.ExchangeServer;

namespace TalleRex.WebPortal.Controllers.DataTables.ExchangeServer
{
    public class ExchangeDomainRecordsController : ApiController
    {
        private readonly ExchangeDomainRecordsPortalModulesData _dataManager;

        public ExchangeDomainRecordsController()
        {
            _dataManager = new ExchangeDomainRecordsPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetRawDnsZoneRecords([FromUri]ExchangeDomainRecordsFilter filter)
        {
            var model = _dataManager.GetRawDnsZoneRecords(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
