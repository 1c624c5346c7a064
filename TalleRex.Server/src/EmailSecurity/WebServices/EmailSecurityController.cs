using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Web;
using System.Web.Http;
using System.Xml.Serialization;
using TalleRex.Core;
using TalleRex.Core.Web;
using TalleRex.Providers.EmailSecurity;
using TalleRex.Providers.Base.EmailSecurity;
namespace TalleRex.Providers.EmailSecurity.WebServices
{
    [GeneratedCode("TalleRex", "2.0.0.2586"), SecurityPolicy("ServerPolicy")]
    [RoutePrefix("EmailSecurity")]
    [DesignerCategory(""), DebuggerStepThrough, ToolboxItem(false)]
    public class EmailSecurityController : ApiController
    {
        private EmailSecurity _service = new EmailSecurity();
        [FromBody]
        public class AddDomainArgs
        {
            public string domain { get; set; }
            public string password { get; set; }
            public string email { get; set; }
            public string[] destinations { get; set; }
        }
        [HttpPost]
        [Route("AddDomain")]
        public EmailSecurityResult AddDomain([FromBody]AddDomainArgs body)
        {
            return _service.AddDomain(body.domain, body.password, body.email, body.destinations);
        }
        [HttpPost]
        [Route("DeleteDomain")]
        public EmailSecurityResult DeleteDomain([FromBody]string domain)
        {
            return _service.DeleteDomain(domain);
        }
        [FromBody]
        public class AddEmailArgs
        {
            public string name { get; set; }
            public string domain { get; set; }
            public string password { get; set; }
        }
        [HttpPost]
        [Route("AddEmail")]
        public EmailSecurityResult AddEmail([FromBody]AddEmailArgs body)
        {
            return _service.AddEmail(body.name, body.domain, body.password);
        }
        [HttpPost]
        [Route("DeleteEmail")]
        public EmailSecurityResult DeleteEmail([FromBody]string email)
        {
            return _service.DeleteEmail(email);
        }
        [FromBody]
        public class SetEmailUserPasswordArgs
        {
            public string email { get; set; }
            public string password { get; set; }
        }
        [HttpPost]
        [Route("SetEmailUserPassword")]
        public EmailSecurityResult SetEmailUserPassword([FromBody]SetEmailUserPasswordArgs body)
        {
            return _service.SetEmailUserPassword(body.email, body.password);
        }
        [FromBody]
        public class SetDomainUserPasswordArgs
        {
            public string name { get; set; }
            public string password { get; set; }
        }
        [HttpPost]
        [Route("SetDomainUserPassword")]
        public EmailSecurityResult SetDomainUserPassword([FromBody]SetDomainUserPasswordArgs body)
        {
            return _service.SetDomainUserPassword(body.name, body.password);
        }
        [FromBody]
        public class SetDomainDestinationsArgs
        {
            public string name { get; set; }
            public string[] destinations { get; set; }
        }
        [HttpPost]
        [Route("SetDomainDestinations")]
        public EmailSecurityResult SetDomainDestinations([FromBody]SetDomainDestinationsArgs body)
        {
            return _service.SetDomainDestinations(body.name, body.destinations);
        }
        [FromBody]
        public class GetUsersArgs
        {
            public EmailSecurityUserRole role { get; set; }
            public string domain { get; set; }
            public string[] filter { get; set; }
        }
        [HttpPost]
        [Route("GetUsers")]
        public EmailSecurityUser[] GetUsers([FromBody]GetUsersArgs body)
        {
            return _service.GetUsers(body.role, body.domain, body.filter);
        }
        [HttpGet]
        [Route("GetAuthticket/{name}")]
        public EmailSecurityResult GetAuthticket(string name)
        {
            return _service.GetAuthticket(name);
        }
        [HttpGet]
        [Route("GetDomainDestinations/{name}")]
        public string[] GetDomainDestinations(string name)
        {
            return _service.GetDomainDestinations(name);
        }
        [HttpGet]
        [Route("GetUser/{id}/{username}")]
        public EmailSecurityUser GetUser(int? id, string username)
        {
            return _service.GetUser(id, username);
        }
        [FromBody]
        public class SetDomainUserArgs
        {
            public string domain { get; set; }
            public string password { get; set; }
            public string email { get; set; }
        }
        [HttpPost]
        [Route("SetDomainUser")]
        public EmailSecurityResult SetDomainUser([FromBody]SetDomainUserArgs body)
        {
            return _service.SetDomainUser(body.domain, body.password, body.email);
        }
        [FromBody]
        public class SetDomainAdminContactArgs
        {
            public string domain { get; set; }
            public string email { get; set; }
        }
        [HttpPost]
        [Route("SetDomainAdminContact")]
        public EmailSecurityResult SetDomainAdminContact([FromBody]SetDomainAdminContactArgs body)
        {
            return _service.SetDomainAdminContact(body.domain, body.email);
        }
        [HttpPost]
        [Route("GetDomainAdminContact")]
        public EmailSecurityResult GetDomainAdminContact([FromBody]string domain)
        {
            return _service.GetDomainAdminContact(domain);
        }
        [FromBody]
        public class SetDomainContactArgs
        {
            public string domain { get; set; }
            public string email { get; set; }
        }
        [HttpPost]
        [Route("SetDomainContact")]
        public EmailSecurityResult SetDomainContact([FromBody]SetDomainContactArgs body)
        {
            return _service.SetDomainContact(body.domain, body.email);
        }
        [FromBody]
        public class EnableDailyRecipientProtectionReportWithServiceSettingsArgs
        {
            public string domain { get; set; }
            public string recipient { get; set; }
            public string destination { get; set; }
            public EmailSecurityRecipientProtectionReportFrequencyEnum frequency { get; set; }
        }
        [HttpPost]
        [Route("EnableDailyRecipientProtectionReportWithServiceSettings")]
        public EmailSecurityResult EnableDailyRecipientProtectionReportWithServiceSettings([FromBody]EnableDailyRecipientProtectionReportWithServiceSettingsArgs body)
        {
            return _service.EnableDailyRecipientProtectionReportWithServiceSettings(body.domain, body.recipient, body.destination, body.frequency);
        }
        [FromBody]
        public class EnableRecipientProtectionReportArgs
        {
            public string domain { get; set; }
            public string recipient { get; set; }
            public string destination { get; set; }
            public EmailSecurityRecipientProtectionReportFrequencyEnum frequency { get; set; }
            public string languageCode { get; set; }
            public bool includeExtraSpamTable;
            public string reportFormat { get; set; }
            public string reportTemplate { get; set; }
        }
        [HttpPost]
        [Route("EnableRecipientProtectionReport")]
        public EmailSecurityResult EnableRecipientProtectionReport([FromBody]EnableRecipientProtectionReportArgs body)
        {
            return _service.EnableRecipientProtectionReport(body.domain, body.recipient, body.destination, body.frequency, body.languageCode, body.includeExtraSpamTable, body.reportFormat, body.reportTemplate);
        }
        [FromBody]
        public class DisableRecipientProtectionReportArgs
        {
            public string domain { get; set; }
            public string recipient { get; set; }
        }
        [HttpPost]
        [Route("DisableRecipientProtectionReport")]
        public EmailSecurityResult DisableRecipientProtectionReport([FromBody]DisableRecipientProtectionReportArgs body)
        {
            return _service.DisableRecipientProtectionReport(body.domain, body.recipient);
        }
        [FromBody]
        public class GetRecipientProtectionReportArgs
        {
            public string domain { get; set; }
            public string recipient { get; set; }
        }
        [HttpPost]
        [Route("GetRecipientProtectionReport")]
        public EmailSecurityRecipientProtectionReport GetRecipientProtectionReport([FromBody]GetRecipientProtectionReportArgs body)
        {
            return _service.GetRecipientProtectionReport(body.domain, body.recipient);
        }
        [HttpPost]
        [Route("GetProtectionReportTemplate")]
        public string GetProtectionReportTemplate([FromBody]string domain)
        {
            return _service.GetProtectionReportTemplate(domain);
        }
    }
}
