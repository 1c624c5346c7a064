using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Controllers.DataTables
{
    public class DevicesController : ApiController
    {
        private readonly DevicesPortalModulesData _dataManager;

        public DevicesController()
        {
            _dataManager = new DevicesPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetDevicesPage([FromUri]DevicesFilter filter)
        {
            var model = _dataManager.GetDevicesPage(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
