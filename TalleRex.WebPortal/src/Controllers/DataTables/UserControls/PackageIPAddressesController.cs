/*
 * Serves a package's IP addresses as a paged table. The query-string filter goes to the
 * user-controls data manager, and its page model is returned as JSON with the request.
 */
using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.UserControls;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.UserControls;

namespace TalleRex.WebPortal.Controllers.DataTables.UserControls
{
    public class PackageIPAddressesController : ApiController
    {
        private readonly PackageIPAddressesPortalModulesData _dataManager;

        public PackageIPAddressesController()
        {
            _dataManager = new PackageIPAddressesPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetPackageIPAddresses([FromUri] PackageIPAddressesFilter filter)
        {
            // No column settings are added here, unlike the admin IP address table.
            var model = _dataManager.GetPackageIPAddresses(filter);

            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
