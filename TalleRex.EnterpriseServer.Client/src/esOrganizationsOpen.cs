namespace TalleRex.EnterpriseServer {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [TalleRex.Core.Web.SecurityPolicyAttribute("CommonPolicy")]
    [System.Web.Services.WebServiceBindingAttribute(Name="esOrganizationsOpenSoap", Namespace="http://smbsaas/TalleRex/enterpriseserver")]
    [System.ComponentModel.ToolboxItem(false)]
    public class esOrganizationsOpen : TalleRex.Core.Web.ServiceProxy, IesOrganizationsOpenContract {
        public esOrganizationsOpen() {
            this.Url = "http://localhost/esOrganizationsOpen.asmx";
            this.Configure(null);
        }
        
        public esOrganizationsOpen(TalleRex.Core.Web.IServiceProxyConfiguration config) {
            this.Url = "http://localhost/esOrganizationsOpen.asmx";
            this.Configure(config);
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetOrganizationO365Settings", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.HostedSolution.OrganizationO365Settings GetOrganizationO365Settings(int itemId) {
            object[] results = this.Invoke("GetOrganizationO365Settings", new object[] {
                        itemId});
            return ((TalleRex.Providers.HostedSolution.OrganizationO365Settings)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.HostedSolution.OrganizationO365Settings> GetOrganizationO365SettingsAsync(int itemId) {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("GetOrganizationO365Settings", new object[] {
                        itemId})));
            return ((TalleRex.Providers.HostedSolution.OrganizationO365Settings)(results[0]));
        }
    }
}
