using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.Documentation.Passwords;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.Documentation.Passwords;

namespace TalleRex.WebPortal.Controllers.DataTables.Documentation.Passwords
{
    public class PasswordsLogController : ApiController
    {
        private readonly PasswordsLogPortalModulesData _dataManager;

        public PasswordsLogController()
        {
            _dataManager = new PasswordsLogPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetPasswordsLogPage([FromUri]PasswordsLogFilter filter)
        {
            var model = _dataManager.GetPasswordsLogPage(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
