using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Controllers.DataTables
{
    public class OrganizationUsersController : ApiController
    {
        private readonly OrganizationUsersPortalModulesData _dataManager;

        public OrganizationUsersController()
        {
            _dataManager = new OrganizationUsersPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetOrganizationUsersPage([FromUri]OrganizationUsersFilter filter)
        {
            var model = _dataManager.GetOrganizationUsersPage(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
