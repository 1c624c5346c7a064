namespace TalleRex.EnterpriseServer {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Services.WebServiceBindingAttribute(Name="esBotServiceSoap", Namespace="http://smbsaas/TalleRex/enterpriseserver")]
    [TalleRex.Core.Web.SecurityPolicyAttribute("CommonPolicy")]
    public class esBotService : TalleRex.Core.Web.ServiceProxy, IesBotServiceContract {
        
        /// <remarks/>
        public esBotService() {
            this.Url = "http://localhost/esBotService.asmx";
            this.Configure(null);
        }
        
        public esBotService(TalleRex.Core.Web.IServiceProxyConfiguration config) {
            this.Url = "http://localhost/esBotService.asmx";
            this.Configure(config);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetUserByEmail", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public UserInfo GetUserByEmail(string email, string key) {
            object[] results = this.Invoke("GetUserByEmail", new object[] {
                        email,
                        key});
            return ((UserInfo)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetOrganizationUserByEmail", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.HostedSolution.ExchangeAccount GetOrganizationUserByEmail(string email, string key) {
            object[] results = this.Invoke("GetOrganizationUserByEmail", new object[] {
                        email,
                        key});
            return ((TalleRex.Providers.HostedSolution.ExchangeAccount)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetBotUserRoleByEmail", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.Bot.BotUserRole GetBotUserRoleByEmail(string email, string key) {
            object[] results = this.Invoke("GetBotUserRoleByEmail", new object[] {
                        email,
                        key});
            return ((TalleRex.EnterpriseServer.Base.Bot.BotUserRole)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/UpdateBotUserAdminRole", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool UpdateBotUserAdminRole(int itemId, int accountId, bool isAdmin) {
            object[] results = this.Invoke("UpdateBotUserAdminRole", new object[] {
                        itemId,
                        accountId,
                        isAdmin});
            return ((bool)(results[0]));
        }
        
        public async System.Threading.Tasks.Task<UserInfo> GetUserByEmailAsync(string email, string key) {
            object[] results = await this.InvokeTaskAsync("GetUserByEmail", new object[] {
                        email,
                        key});
            return ((UserInfo)(results[0]));
        }
        
        public async System.Threading.Tasks.Task<TalleRex.Providers.HostedSolution.ExchangeAccount> GetOrganizationUserByEmailAsync(string email, string key) {
            object[] results = await this.InvokeTaskAsync("GetOrganizationUserByEmail", new object[] {
                        email,
                        key});
            return ((TalleRex.Providers.HostedSolution.ExchangeAccount)(results[0]));
        }
        
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Bot.BotUserRole> GetBotUserRoleByEmailAsync(string email, string key) {
            object[] results = await this.InvokeTaskAsync("GetBotUserRoleByEmail", new object[] {
                        email,
                        key});
            return ((TalleRex.EnterpriseServer.Base.Bot.BotUserRole)(results[0]));
        }
        
        public async System.Threading.Tasks.Task<bool> UpdateBotUserAdminRoleAsync(int itemId, int accountId, bool isAdmin) {
            object[] results = await this.InvokeTaskAsync("UpdateBotUserAdminRole", new object[] {
                        itemId,
                        accountId,
                        isAdmin});
            return ((bool)(results[0]));
        }
    }
}
