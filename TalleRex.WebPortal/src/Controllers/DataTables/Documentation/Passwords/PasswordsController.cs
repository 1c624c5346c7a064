using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.Documentation.Passwords;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.Documentation.Passwords;

namespace TalleRex.WebPortal.Controllers.DataTables.Documentation.Passwords
{
    public class PasswordsController : ApiController
    {
        private readonly PasswordsPortalModulesData _dataManager;

        public PasswordsController()
        {
            _dataManager = new PasswordsPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetPasswordsPage([FromUri]PasswordsFilter filter)
        {
            var model = _dataManager.GetPasswordsPage(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
