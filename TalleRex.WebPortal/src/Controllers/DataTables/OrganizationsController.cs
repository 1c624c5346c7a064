using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Controllers.DataTables
{
    public class OrganizationsController : ApiController
    {
        private readonly OrganizationsPortalModulesData _dataManager;

        public OrganizationsController()
        {
            _dataManager = new OrganizationsPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetOrganizationsPaged([FromUri]OrganizationsFilter filter)
        {
            var model = _dataManager.GetOrganizationsPaged(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
