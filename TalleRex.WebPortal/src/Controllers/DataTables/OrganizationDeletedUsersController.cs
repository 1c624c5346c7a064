using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Controllers.DataTables
{
    public class OrganizationDeletedUsersController : ApiController
    {
        private readonly OrganizationDeletedUsersPortalModulesData _dataManager;

        public OrganizationDeletedUsersController()
        {
            _dataManager = new OrganizationDeletedUsersPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetOrganizationDeletedUsersPaged([FromUri]OrganizationDeletedUsersFilter filter)
        {
            var model = _dataManager.GetOrganizationDeletedUsersPaged(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
