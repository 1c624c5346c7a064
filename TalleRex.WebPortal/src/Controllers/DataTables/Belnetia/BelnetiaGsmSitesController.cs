/*
 * Serves the GSM sites table as JSON. A generic sorted paging filter goes to the sites data
 * manager, and the page model is wrapped with the current request.
 */
using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.Belnetia;
using TalleRex.WebPortal.Models;

namespace TalleRex.WebPortal.Controllers.DataTables.Belnetia
{
    public class BelnetiaGsmSitesController : ApiController
    {
        private readonly BelnetiaGsmSitesModulesData _dataManager;

        public BelnetiaGsmSitesController()
        {
            _dataManager = new BelnetiaGsmSitesModulesData();
        }


        /// <summary>
        ///     Get Belnetia Sites for Paged Data Table
        /// </summary>
        [Authorize]
        [HttpGet]
        public IHttpActionResult GetBelnetiaGsmSitesPaged([FromUri] SortedPageDataTableFilter filter)
        {
            // No dedicated filter type is bound here; the generic sorted filter is passed through
            // unchanged.
            var model = _dataManager.GetBelnetiaGsmSitesPaged(filter);

            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
