using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Controllers.DataTables
{
    public class EnterpriseStorageDriveMapsController : ApiController
    {
        private readonly EnterpriseStorageDriveMapsPortalModulesData _dataManager;

        public EnterpriseStorageDriveMapsController()
        {
            _dataManager = new EnterpriseStorageDriveMapsPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetEnterpriseDriveMapsPaged([FromUri]EnterpriseStorageDriveMapsFilter filter)
        {
            var model = _dataManager.GetEnterpriseDriveMapsPaged(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
