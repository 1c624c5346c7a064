using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.Documentation.Certificates;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.Documentation.Certificates;

namespace TalleRex.WebPortal.Controllers.DataTables.Documentation.Certificates
{
    public class CertificatesController : ApiController
    {
        private readonly CertificatesPortalModulesData _dataManager;

        public CertificatesController()
        {
            _dataManager = new CertificatesPortalModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult GetCertificatesPage([FromUri]CertificatesFilter filter)
        {
            var model = _dataManager.GetCertificatesPage(filter);
            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
