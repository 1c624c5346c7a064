using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Controllers.DataTables
{
    public class ExchangeDomainNamesController : ApiController
    {
        private readonly ExchangeDomainNamesPortalModulesData _dataManager;

        public ExchangeDomainNamesController()
        {
            _dataManager = new ExchangeDomainNamesPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetExchangeDomainNames()
        {
            var model = _dataManager.GetExchangeDomainNames();
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetOrganizationDomainNames()
        {
            var model = _dataManager.GetOrganizationDomainNames();
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
