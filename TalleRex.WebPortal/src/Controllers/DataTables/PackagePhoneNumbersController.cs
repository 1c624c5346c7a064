/*
 * Serves a paged package table as JSON. The query-string filter goes to the data manager's
 * GetPackageIPAddresses call, and the page model is wrapped with the current request.
 */
using TalleRex.WebPortal.Code.PortalModules;
using TalleRex.WebPortal.Models;
using System.Web.Http;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Controllers.DataTables
{
    public class PackagePhoneNumbersController : ApiController
    {
        private readonly PackagePhoneNumbersPortalModulesData _dataManager;

        public PackagePhoneNumbersController()
        {
            _dataManager = new PackagePhoneNumbersPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetPackageIPAddresses([FromUri] PackagePhoneNumbersFilter filter)
        {
            // Whatever page model the data manager returns is sent back without changes.
            var model = _dataManager.GetPackageIPAddresses(filter);

            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
