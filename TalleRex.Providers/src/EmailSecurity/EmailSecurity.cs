namespace TalleRex.Providers.EmailSecurity
{
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Threading.Tasks;
    using System.Xml.Serialization;
    using TalleRex.Core.Web;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [TalleRex.Core.Web.SecurityPolicyAttribute("ServerPolicy")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="EmailSecuritySoap", Namespace="http://elvilio/TalleRex/server/")]
    [System.ComponentModel.ToolboxItemAttribute(false)]
    public class EmailSecurity : TalleRex.Core.Web.HostingServiceProviderWebServiceProxy, IEmailSecurityContract {
        
        public EmailSecurity() {
            this.Url = "http://localhost/EmailSecurity.asmx";
            this.Configure(null);
        }	
		
        public EmailSecurity(IServiceProxyConfiguration config) {
			this.Url = "http://localhost/EmailSecurity.asmx";
            this.Configure(config);
        }
		
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/AddDomain", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public EmailSecurityResult AddDomain(string domain, string password, string email, string[] destinations) {
            object[] results = this.Invoke("AddDomain", new object[] {
                        domain,
                        password,
                        email,
                        destinations});
            return ((EmailSecurityResult)(results[0]));
        }


        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/DeleteDomain", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public EmailSecurityResult DeleteDomain(string domain) {
            object[] results = this.Invoke("DeleteDomain", new object[] {
                        domain});
            return ((EmailSecurityResult)(results[0]));
        }
   
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/AddEmail", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public EmailSecurityResult AddEmail(string name, string domain, string password) {
            object[] results = this.Invoke("AddEmail", new object[] {
                        name,
                        domain,
                        password});
            return ((EmailSecurityResult)(results[0]));
        }
   
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/DeleteEmail", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public EmailSecurityResult DeleteEmail(string email) {
            object[] results = this.Invoke("DeleteEmail", new object[] {
                        email});
            return ((EmailSecurityResult)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/SetEmailUserPassword", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public EmailSecurityResult SetEmailUserPassword(string email, string password) {
            object[] results = this.Invoke("SetEmailUserPassword", new object[] {
                        email,
                        password});
            return ((EmailSecurityResult)(results[0]));
        }
   
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/SetDomainUserPassword", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public EmailSecurityResult SetDomainUserPassword(string name, string password) {
            object[] results = this.Invoke("SetDomainUserPassword", new object[] {
                        name,
                        password});
            return ((EmailSecurityResult)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/SetDomainDestinations", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public EmailSecurityResult SetDomainDestinations(string name, string[] destinations) {
            object[] results = this.Invoke("SetDomainDestinations", new object[] {
                        name,
                        destinations});
            return ((EmailSecurityResult)(results[0]));
        } 

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetUsers", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public EmailSecurityUser[] GetUsers(EmailSecurityUserRole role, string domain, string[] filter) {
            object[] results = this.Invoke("GetUsers", new object[] {
                        role,
                        domain,
                        filter});
            return ((EmailSecurityUser[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetAuthticket", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public EmailSecurityResult GetAuthticket(string name) {
            object[] results = this.Invoke("GetAuthticket", new object[] {
                        name});
            return ((EmailSecurityResult)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetDomainDestinations", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public string[] GetDomainDestinations(string name) {
            object[] results = this.Invoke("GetDomainDestinations", new object[] {
                        name});
            return ((string[])(results[0]));
        }        

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetUser", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public EmailSecurityUser GetUser([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> id, string username) {
            object[] results = this.Invoke("GetUser", new object[] {
                        id,
                        username});
            return ((EmailSecurityUser)(results[0]));
        }
   
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/SetDomainUser", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public EmailSecurityResult SetDomainUser(string domain, string password, string email) {
            object[] results = this.Invoke("SetDomainUser", new object[] {
                        domain,
                        password,
                        email});
            return ((EmailSecurityResult)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/SetDomainAdminContact", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public EmailSecurityResult SetDomainAdminContact(string domain, string email) {
            object[] results = this.Invoke("SetDomainAdminContact", new object[] {
                        domain,
                        email});
            return ((EmailSecurityResult)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetDomainAdminContact", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public EmailSecurityResult GetDomainAdminContact(string domain) {
            object[] results = this.Invoke("GetDomainAdminContact", new object[] {
                        domain});
            return ((EmailSecurityResult)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/SetDomainContact", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public EmailSecurityResult SetDomainContact(string domain, string email) {
            object[] results = this.Invoke("SetDomainContact", new object[] {
                        domain,
                        email});
            return ((EmailSecurityResult)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/EnableDailyRecipientProtectionReportWithServiceSettings", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public EmailSecurityResult EnableDailyRecipientProtectionReportWithServiceSettings(string domain, string recipient, string destination, EmailSecurityRecipientProtectionReportFrequencyEnum frequency) {
            object[] results = this.Invoke("EnableDailyRecipientProtectionReportWithServiceSettings", new object[] {
                        domain,
                        recipient,
                        destination,
                        frequency});
            return ((EmailSecurityResult)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/EnableRecipientProtectionReport", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public EmailSecurityResult EnableRecipientProtectionReport(string domain, string recipient, string destination, EmailSecurityRecipientProtectionReportFrequencyEnum frequency, string languageCode, bool includeExtraSpamTable, string reportFormat, string reportTemplate) {
            object[] results = this.Invoke("EnableRecipientProtectionReport", new object[] {
                        domain,
                        recipient,
                        destination,
                        frequency,
                        languageCode,
                        includeExtraSpamTable,
                        reportFormat,
                        reportTemplate});
            return ((EmailSecurityResult)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/DisableRecipientProtectionReport", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public EmailSecurityResult DisableRecipientProtectionReport(string domain, string recipient) {
            object[] results = this.Invoke("DisableRecipientProtectionReport", new object[] {
                        domain,
                        recipient});
            return ((EmailSecurityResult)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetRecipientProtectionReport", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public EmailSecurityRecipientProtectionReport GetRecipientProtectionReport(string domain, string recipient) {
            object[] results = this.Invoke("GetRecipientProtectionReport", new object[] {
                        domain,
                        recipient});
            return ((EmailSecurityRecipientProtectionReport)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetProtectionReportTemplate", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public string GetProtectionReportTemplate(string domain) {
            object[] results = this.Invoke("GetProtectionReportTemplate", new object[] {
                        domain});
            return ((string)(results[0]));
        }

        public async Task<EmailSecurityResult> AddDomainAsync(string domain, string password, string email, string[] destinations) {
            object[] results = await this.InvokeTaskAsync("AddDomain", new object[] {
                        domain,
                        password,
                        email,
                        destinations});
            return ((EmailSecurityResult)(results[0]));
        }

        public async Task<EmailSecurityResult> DeleteDomainAsync(string domain) {
            object[] results = await this.InvokeTaskAsync("DeleteDomain", new object[] {
                        domain});
            return ((EmailSecurityResult)(results[0]));
        }

        public async Task<EmailSecurityResult> AddEmailAsync(string name, string domain, string password) {
            object[] results = await this.InvokeTaskAsync("AddEmail", new object[] {
                        name,
                        domain,
                        password});
            return ((EmailSecurityResult)(results[0]));
        }

        public async Task<EmailSecurityResult> DeleteEmailAsync(string email) {
            object[] results = await this.InvokeTaskAsync("DeleteEmail", new object[] {
                        email});
            return ((EmailSecurityResult)(results[0]));
        }

        public async Task<EmailSecurityResult> SetEmailUserPasswordAsync(string email, string password) {
            object[] results = await this.InvokeTaskAsync("SetEmailUserPassword", new object[] {
                        email,
                        password});
            return ((EmailSecurityResult)(results[0]));
        }

        public async Task<EmailSecurityResult> SetDomainUserPasswordAsync(string name, string password) {
            object[] results = await this.InvokeTaskAsync("SetDomainUserPassword", new object[] {
                        name,
                        password});
            return ((EmailSecurityResult)(results[0]));
        }

        public async Task<EmailSecurityResult> SetDomainDestinationsAsync(string name, string[] destinations) {
            object[] results = await this.InvokeTaskAsync("SetDomainDestinations", new object[] {
                        name,
                        destinations});
            return ((EmailSecurityResult)(results[0]));
        }

        public async Task<EmailSecurityUser[]> GetUsersAsync(EmailSecurityUserRole role, string domain, string[] filter) {
            object[] results = await this.InvokeTaskAsync("GetUsers", new object[] {
                        role,
                        domain,
                        filter});
            return ((EmailSecurityUser[])(results[0]));
        }

        public async Task<EmailSecurityResult> GetAuthticketAsync(string name) {
            object[] results = await this.InvokeTaskAsync("GetAuthticket", new object[] {
                        name});
            return ((EmailSecurityResult)(results[0]));
        }

        public async Task<string[]> GetDomainDestinationsAsync(string name) {
            object[] results = await this.InvokeTaskAsync("GetDomainDestinations", new object[] {
                        name});
            return ((string[])(results[0]));
        }

        public async Task<EmailSecurityUser> GetUserAsync([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> id, string username) {
            object[] results = await this.InvokeTaskAsync("GetUser", new object[] {
                        id,
                        username});
            return ((EmailSecurityUser)(results[0]));
        }

        public async Task<EmailSecurityResult> SetDomainUserAsync(string domain, string password, string email) {
            object[] results = await this.InvokeTaskAsync("SetDomainUser", new object[] {
                        domain,
                        password,
                        email});
            return ((EmailSecurityResult)(results[0]));
        }

        public async Task<EmailSecurityResult> SetDomainAdminContactAsync(string domain, string email) {
            object[] results = await this.InvokeTaskAsync("SetDomainAdminContact", new object[] {
                        domain,
                        email});
            return ((EmailSecurityResult)(results[0]));
        }

        public async Task<EmailSecurityResult> GetDomainAdminContactAsync(string domain) {
            object[] results = await this.InvokeTaskAsync("GetDomainAdminContact", new object[] {
                        domain});
            return ((EmailSecurityResult)(results[0]));
        }

        public async Task<EmailSecurityResult> SetDomainContactAsync(string domain, string email) {
            object[] results = await this.InvokeTaskAsync("SetDomainContact", new object[] {
                        domain,
                        email});
            return ((EmailSecurityResult)(results[0]));
        }

        public async Task<EmailSecurityResult> EnableDailyRecipientProtectionReportWithServiceSettingsAsync(string domain, string recipient, string destination, EmailSecurityRecipientProtectionReportFrequencyEnum frequency) {
            object[] results = await this.InvokeTaskAsync("EnableDailyRecipientProtectionReportWithServiceSettings", new object[] {
                        domain,
                        recipient,
                        destination,
                        frequency});
            return ((EmailSecurityResult)(results[0]));
        }

        public async Task<EmailSecurityResult> EnableRecipientProtectionReportAsync(string domain, string recipient, string destination, EmailSecurityRecipientProtectionReportFrequencyEnum frequency, string languageCode, bool includeExtraSpamTable, string reportFormat, string reportTemplate) {
            object[] results = await this.InvokeTaskAsync("EnableRecipientProtectionReport", new object[] {
                        domain,
                        recipient,
                        destination,
                        frequency,
                        languageCode,
                        includeExtraSpamTable,
                        reportFormat,
                        reportTemplate});
            return ((EmailSecurityResult)(results[0]));
        }

        public async Task<EmailSecurityResult> DisableRecipientProtectionReportAsync(string domain, string recipient) {
            object[] results = await this.InvokeTaskAsync("DisableRecipientProtectionReport", new object[] {
                        domain,
                        recipient});
            return ((EmailSecurityResult)(results[0]));
        }

        public async Task<EmailSecurityRecipientProtectionReport> GetRecipientProtectionReportAsync(string domain, string recipient) {
            object[] results = await this.InvokeTaskAsync("GetRecipientProtectionReport", new object[] {
                        domain,
                        recipient});
            return ((EmailSecurityRecipientProtectionReport)(results[0]));
        }

        public async Task<string> GetProtectionReportTemplateAsync(string domain) {
            object[] results = await this.InvokeTaskAsync("GetProtectionReportTemplate", new object[] {
                        domain});
            return ((string)(results[0]));
        }
    }
}
