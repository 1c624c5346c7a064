using System.Collections.Generic;
using TalleRex.Providers.EmailSecurity;
using TalleRex.EnterpriseServer.Base.EmailSecurity;
using System.Web.Http;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.Core.Web;

namespace TalleRex.EnterpriseServer.WebServices
{
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("")]
    [System.ComponentModel.ToolboxItem(false)]
    [RoutePrefix("esEmailSecurity")]
    [SecurityPolicy("ServerPolicy")]
    [System.CodeDom.Compiler.GeneratedCode("TalleRex", "2.0.0.2586")]
    public class esEmailSecurityController : ApiController
    {
        esEmailSecurity _service = new esEmailSecurity();

        [HttpPatch]
        [Route("SetEmailSecurityRoute")]
        public int SetEmailSecurityRoute([FromBody]EmailSecurityRoute route)
        {
           return _service.SetEmailSecurityRoute(route);
        }
        [HttpDelete]
        [Route("DeleteEmailSecurityRoute/{id}")]
        public EmailSecurityResult DeleteEmailSecurityRoute(int id)
        {
            return _service.DeleteEmailSecurityRoute(id);
        }

        [HttpGet]
        [Route("CheckUseEmailSecurityRoute/{id}")]
        public EmailSecurityResult CheckUseEmailSecurityRoute(int id)
        {
            return _service.CheckUseEmailSecurityRoute(id);
        }

        [HttpGet]
        [Route("GetEmailSecurityRoute/{id}")]
        public EmailSecurityRoute GetEmailSecurityRoute(int id)
        {
            return _service.GetEmailSecurityRoute(id);
        }

        [HttpGet][Route("GetEmailSecurityRoutes/{UserID}")]
        public List<EmailSecurityRoute> GetEmailSecurityRoutes(int UserID)
        {
            return _service.GetEmailSecurityRoutes(UserID);
        }

        [HttpGet]
        [Route("GetAuthticket/{packageId}/{role}/{id}")]
        public EmailSecurityResult GetAuthticket(int packageId, EmailSecurityUserRole role, string id)
        {
            return _service.GetAuthticket(packageId, role, id);
        }

        [HttpGet]
        [Route("GetEmailSecurityRoutesByPackageId/{packageId}")]
        public List<EmailSecurityRoute> GetEmailSecurityRoutesByPackageId(int packageId)
        {
            return _service.GetEmailSecurityRoutesByPackageId(packageId);
        }

        [HttpGet]
        [Route("GetEmailSecurityQuotaUsedValue/{packageId}")]
        public int GetEmailSecurityQuotaUsedValue(int packageId)
        {
            return _service.GetEmailSecurityQuotaUsedValue(packageId);
        }

        [HttpGet]
        [Route("GetDailyJournalEmailQuotaUsedValue/{packageId}")]
        public int GetDailyJournalEmailQuotaUsedValue(int packageId)
        {
            return _service.GetDailyJournalEmailQuotaUsedValue(packageId);
        }
    }
}
