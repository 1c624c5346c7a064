/*
 * Serves a paged domains table. The query-string filter reaches the domains data manager, and its
 * page model is returned as JSON with the current request.
 */
using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.TalleRex;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.TalleRex;

namespace TalleRex.WebPortal.Controllers.DataTables.TalleRex
{
    public class DomainsController : ApiController
    {
        private readonly DomainsModulesData _dataManager;

        public DomainsController()
        {
            _dataManager = new DomainsModulesData();
        }


        [Authorize]
        [HttpGet]
        public IHttpActionResult GetDomainsPaged([FromUri]DomainsFilter filter)
        {
            // The filter is forwarded exactly as bound from the query string.
            var model = _dataManager.GetDomainsPaged(filter);

            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
