using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Controllers.DataTables
{
    public class OrganizationSecurityGroupsController : ApiController
    {
        private readonly OrganizationSecurityGroupsPortalModulesData _dataManager;

        public OrganizationSecurityGroupsController()
        {
            _dataManager = new OrganizationSecurityGroupsPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetOrganizationSecurityGroupsPaged([FromUri]OrganizationSecurityGroupsFilter filter)
        {
            var model = _dataManager.GetOrganizationSecurityGroupsPaged(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
