#pragma warning disable 1591

namespace TalleRex.EnterpriseServer {
    using TalleRex.Core.Web;
    using TalleRex;
    using System.Diagnostics;
    using System.Web.Services;
    using TalleRex.Core;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.ComponentModel;
    using System.Threading.Tasks;
    
    
    [System.ComponentModel.ToolboxItemAttribute(false)]
    [TalleRex.Core.Web.SecurityPolicyAttribute("CommonPolicy")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="esPasswordFilterSoap", Namespace="http://tempuri.org/")]
    public class esPasswordFilter : TalleRex.Core.Web.ServiceProxy, IesPasswordFilterContract {
        
        public esPasswordFilter() {
            this.Url = "http://localhost/esPasswordFilter.asmx";
            Configure((IServiceProxyConfiguration)null);
        }
        
        public esPasswordFilter(IServiceProxyConfiguration config) {
            this.Url = "http://localhost/esPasswordFilter.asmx";
            Configure(config);
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/PasswordChangeNotify", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool PasswordChangeNotify(string username, string password, string key) {
            object[] results = this.Invoke("PasswordChangeNotify", new object[] {
                        username,
                        password,
                        key});
            return ((bool)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/PasswordFilter", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool PasswordFilter(string username, string password, string key) {
            object[] results = this.Invoke("PasswordFilter", new object[] {
                        username,
                        password,
                        key});
            return ((bool)(results[0]));
        }
        
        public async System.Threading.Tasks.Task<bool> PasswordChangeNotifyAsync(string username, string password, string key) {
            object[] results = await this.InvokeTaskAsync("PasswordChangeNotify", new object[] {
                        username,
                        password,
                        key});
            return ((bool)(results[0]));
        }

        public async System.Threading.Tasks.Task<bool> PasswordFilterAsync(string username, string password, string key) {
            object[] results = await this.InvokeTaskAsync("PasswordFilter", new object[] {
                        username,
                        password,
                        key});
            return ((bool)(results[0]));
        }
    }
}

#pragma warning restore 1591
