using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Controllers.DataTables
{
    public class SettingsRDSUsersController : ApiController
    {
        private readonly SettingsRDSUsersPortalModulesData _dataManager;

        public SettingsRDSUsersController()
        {
            _dataManager = new SettingsRDSUsersPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetRDSUsersPaged([FromUri]SettingsRDSUsersFilter filter)
        {
            var model = _dataManager.GetRDSUsersPaged(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
