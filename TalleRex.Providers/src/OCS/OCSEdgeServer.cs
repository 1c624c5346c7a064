#pragma warning disable 1591

namespace TalleRex.Providers.OCS {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using TalleRex.Core.Web;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="OCSEdgeServerSoap", Namespace="http://smbsaas/TalleRex/server/")]
    [TalleRex.Core.Web.SecurityPolicyAttribute("ServerPolicy")]
    [System.ComponentModel.ToolboxItem(false)]
    public class OCSEdgeServer : TalleRex.Core.Web.HostingServiceProviderWebServiceProxy, IOCSEdgeServerContract {
        
        public OCSEdgeServer() {
            this.Url = "http://localhost/OCSEdgeServer.asmx";
            Configure(null);
        }

        public OCSEdgeServer(IServiceProxyConfiguration config) {
            this.Url = "http://localhost/OCSEdgeServer.asmx";
            Configure(config);
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/AddDomain", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public void AddDomain(string domainName) {
            this.Invoke("AddDomain", new object[] {
                        domainName});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/DeleteDomain", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public void DeleteDomain(string domainName) {
            this.Invoke("DeleteDomain", new object[] {
                        domainName});
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task AddDomainAsync(string domainName) {
            await this.InvokeTaskAsync("AddDomain", new object[] {
                        domainName});
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task DeleteDomainAsync(string domainName) {
            await this.InvokeTaskAsync("DeleteDomain", new object[] {
                        domainName});
        }
    }
}

#pragma warning restore 1591
