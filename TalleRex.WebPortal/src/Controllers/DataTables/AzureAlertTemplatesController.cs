using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Controllers.DataTables
{
    public class AzureAlertTemplatesController : ApiController
    {
        private readonly AzureAlertTemplatesPortalModulesData _dataManager;

        public AzureAlertTemplatesController()
        {
            _dataManager = new AzureAlertTemplatesPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetAlertTemplates([FromUri]AzureAlertTemplatesFilter filter)
        {
            var model = _dataManager.GetAzureAlertTemplatesPage(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
