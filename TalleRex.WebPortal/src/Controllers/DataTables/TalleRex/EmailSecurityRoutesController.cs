/*
 * Serves the email security routes table. The query-string filter goes to the routes data manager,
 * and its page model is wrapped as JSON together with the current request.
 */
using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.TalleRex;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.TalleRex;

namespace TalleRex.WebPortal.Controllers.DataTables.TalleRex
{
    public class EmailSecurityRoutesController : ApiController
    {
        private readonly EmailSecurityRoutesPortalModulesData _dataManager;

        public EmailSecurityRoutesController()
        {
            _dataManager = new EmailSecurityRoutesPortalModulesData();
        }
        
        [Authorize]
        [HttpGet]
        public IHttpActionResult GetEmailSecurityRoutes([FromUri]EmailSecurityRoutesFilter filter)
        {
            // Nothing is added to the model after the data manager returns.
            var model = _dataManager.GetEmailSecurityRoutes(filter);

            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
