using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using TalleRex.Core.Web;
using TalleRex.EnterpriseServer.Base.EmailSecurity;
using TalleRex.Providers.EmailSecurity;
using System.Threading.Tasks;
using System.CodeDom.Compiler;
using System.Web.Services.Description;

namespace TalleRex.EnterpriseServer
{
    [SecurityPolicy("ServerPolicy")]
    [ToolboxItem(false)]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    [WebServiceBinding(Name = "esEmailSecuritySoap", Namespace = ("http://smbsaas/TalleRex/enterpriseserver"))]
    [GeneratedCode("TalleRex", "2.0.0.2586")]
    public class esEmailSecurity : ServiceProxy, IesEmailSecurityContract
    {
        public esEmailSecurity()
        {
            this.Url = "http://localhost/esEmailSecurity.asmx";
            base.Configure(null);
        }

        public esEmailSecurity(IServiceProxyConfiguration config)
        {
            this.Url = "http://localhost/esEmailSecurity.asmx";
            base.Configure(config);
        }

        [SoapDocumentMethod("http://smbsaas/TalleRex/enterpriseserver/SetEmailSecurityRoute", RequestNamespace = "http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace = "http://smbsaas/TalleRex/enterpriseserver", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int SetEmailSecurityRoute(EmailSecurityRoute route)
        {
            object[] results = base.Invoke("SetEmailSecurityRoute", new object[] { route });
            return (int)(results[0]);
        }

        [SoapDocumentMethod("http://smbsaas/TalleRex/enterpriseserver/DeleteEmailSecurityRoute", RequestNamespace = "http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace = "http://smbsaas/TalleRex/enterpriseserver", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public EmailSecurityResult DeleteEmailSecurityRoute(int id)
        {
            object[] results = base.Invoke("DeleteEmailSecurityRoute", new object[] { id });
            return (EmailSecurityResult)(results[0]);
        }

        [SoapDocumentMethod("http://smbsaas/TalleRex/enterpriseserver/CheckUseEmailSecurityRoute", RequestNamespace = "http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace = "http://smbsaas/TalleRex/enterpriseserver", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public EmailSecurityResult CheckUseEmailSecurityRoute(int id)
        {
            object[] results = base.Invoke("CheckUseEmailSecurityRoute", new object[] { id });
            return (EmailSecurityResult)(results[0]);
        }

        [SoapDocumentMethod("http://smbsaas/TalleRex/enterpriseserver/GetEmailSecurityRoute", RequestNamespace = "http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace = "http://smbsaas/TalleRex/enterpriseserver", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public EmailSecurityRoute GetEmailSecurityRoute(int id)
        {
            object[] results = base.Invoke("GetEmailSecurityRoute", new object[] { id });
            return (EmailSecurityRoute)(results[0]);
        }

        [SoapDocumentMethod("http://smbsaas/TalleRex/enterpriseserver/GetEmailSecurityRoutes", RequestNamespace = "http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace = "http://smbsaas/TalleRex/enterpriseserver", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public EmailSecurityRoute[] GetEmailSecurityRoutes(int UserID)
        {
            object[] results = base.Invoke("GetEmailSecurityRoutes", new object[] { UserID });
            return (EmailSecurityRoute[])(results[0]);
        }

        [SoapDocumentMethod("http://smbsaas/TalleRex/enterpriseserver/GetAuthticket", RequestNamespace = "http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace = "http://smbsaas/TalleRex/enterpriseserver", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public EmailSecurityResult GetAuthticket(int packageId, EmailSecurityUserRole role, string id)
        {
            object[] results = base.Invoke("GetAuthticket", new object[] { packageId, role, id });
            return (EmailSecurityResult)(results[0]);
        }

        [SoapDocumentMethod("http://smbsaas/TalleRex/enterpriseserver/GetEmailSecurityRoutesByPackageId", RequestNamespace = "http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace = "http://smbsaas/TalleRex/enterpriseserver", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public EmailSecurityRoute[] GetEmailSecurityRoutesByPackageId(int packageId)
        {
            object[] results = base.Invoke("GetEmailSecurityRoutesByPackageId", new object[] { packageId });
            return (EmailSecurityRoute[])(results[0]);
        }

        [SoapDocumentMethod("http://smbsaas/TalleRex/enterpriseserver/GetEmailSecurityQuotaUsedValue", RequestNamespace = "http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace = "http://smbsaas/TalleRex/enterpriseserver", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int GetEmailSecurityQuotaUsedValue(int packageId)
        {
            object[] results = base.Invoke("GetEmailSecurityQuotaUsedValue", new object[] { packageId });
            return (int)(results[0]);
        }

        [SoapDocumentMethod("http://smbsaas/TalleRex/enterpriseserver/GetDailyJournalEmailQuotaUsedValue", RequestNamespace = "http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace = "http://smbsaas/TalleRex/enterpriseserver", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int GetDailyJournalEmailQuotaUsedValue(int packageId)
        {
            object[] results = base.Invoke("GetDailyJournalEmailQuotaUsedValue", new object[] { packageId });
            return (int)(results[0]);
        }

        [DebuggerStepThrough]
        public async Task<int> SetEmailSecurityRouteAsync(EmailSecurityRoute route)
        {
            object[] results = await (Task<object[]>)this.InvokeTaskAsync("SetEmailSecurityRoute", new object[] { route });
            return (int)(results[0]);
        }

        [DebuggerStepThrough]
        public async Task<EmailSecurityResult> DeleteEmailSecurityRouteAsync(int id)
        {
            object[] results = await (Task<object[]>)this.InvokeTaskAsync("DeleteEmailSecurityRoute", new object[] { id });
            return (EmailSecurityResult)(results[0]);
        }

        [DebuggerStepThrough]
        public async Task<EmailSecurityResult> CheckUseEmailSecurityRouteAsync(int id)
        {
            object[] results = await (Task<object[]>)this.InvokeTaskAsync("CheckUseEmailSecurityRoute", new object[] { id });
            return (EmailSecurityResult)(results[0]);
        }

        [DebuggerStepThrough]
        public async Task<EmailSecurityRoute> GetEmailSecurityRouteAsync(int id)
        {
            object[] results = await (Task<object[]>)this.InvokeTaskAsync("GetEmailSecurityRoute", new object[] { id });
            return (EmailSecurityRoute)(results[0]);
        }

        [DebuggerStepThrough]
        public async Task<EmailSecurityRoute[]> GetEmailSecurityRoutesAsync(int UserID)
        {
            object[] results = await (Task<object[]>)this.InvokeTaskAsync("GetEmailSecurityRoutes", new object[] { UserID });
            return (EmailSecurityRoute[])(results[0]);
        }

        [DebuggerStepThrough]
        public async Task<EmailSecurityResult> GetAuthticketAsync(int packageId, EmailSecurityUserRole role, string id)
        {
            object[] results = await (Task<object[]>)this.InvokeTaskAsync("GetAuthticket", new object[] { packageId, role, id });
            return (EmailSecurityResult)(results[0]);
        }

        [DebuggerStepThrough]
        public async Task<EmailSecurityRoute[]> GetEmailSecurityRoutesByPackageIdAsync(int packageId)
        {
            object[] results = await (Task<object[]>)this.InvokeTaskAsync("GetEmailSecurityRoutesByPackageId", new object[] { packageId });
            return (EmailSecurityRoute[])(results[0]);
        }

        [DebuggerStepThrough]
        public async Task<int> GetEmailSecurityQuotaUsedValueAsync(int packageId)
        {
            object[] results = await (Task<object[]>)this.InvokeTaskAsync("GetEmailSecurityQuotaUsedValue", new object[] { packageId });
            return (int)(results[0]);
        }

        [DebuggerStepThrough]
        public async Task<int> GetDailyJournalEmailQuotaUsedValueAsync(int packageId)
        {
            object[] results = await (Task<object[]>)this.InvokeTaskAsync("GetDailyJournalEmailQuotaUsedValue", new object[] { packageId });
            return (int)(results[0]);
        }
    }
}
