/*
 * Serves one page of certificate log rows for a data table, binding the filter from the query
 * string and returning the data manager's page model as JSON.
 */
using System.Web.Http;
using TalleRex.Portal;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.Documentation.Certificates;
using TalleRex.WebPortal.Code.NetIdentity.TwoFactor;
using TalleRex.WebPortal.Code.PortalModules.Documentation.Certificates;

namespace TalleRex.WebPortal.Controllers.DataTables.Documentation.Certificates
{
    public class CertificatesLogController : ApiController
    {
        /// <summary>
        /// Created once per controller instance in the constructor and used by the action.
        /// </summary>
        private readonly CertificatesLogPortalModulesData _dataManager;
        public CertificatesLogController()
        {
            _dataManager = new CertificatesLogPortalModulesData();
        }

        /// <summary>
        /// Authorization is set on this action, not on the class.
        /// </summary>
        [Authorize]
        [HttpGet]
        public IHttpActionResult GetCertificatesLogPage([FromUri] CertificatesLogFilter filter)
        {
            return JsonResultData<PageDataTableModel>.Build(_dataManager.GetCertificatesLogPage(filter), Request);
        }
    }
}
