namespace TalleRex.Providers.AutoDiscovery {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    using TalleRex.Core.Web;
    using TalleRex.Providers.Common;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Services.WebServiceBindingAttribute(Name="AutoDiscoverySoap", Namespace="http://elvilio/TalleRex/server/")]
    public class AutoDiscovery : HostingServiceProviderWebServiceProxy, IAutoDiscoveryContract {
        
        public AutoDiscovery() {
            this.Url = "http://localhost/AutoDiscovery.asmx";
            this.Configure(null);
        }
        
        public AutoDiscovery(IServiceProxyConfiguration config) {
            this.Url = "http://localhost/AutoDiscovery.asmx";
            this.Configure(config);
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/IsInstalled", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Common.BoolResult IsInstalled(string providerName) {
            object[] results = this.Invoke("IsInstalled", new object[] {
                        providerName});
            return ((TalleRex.Providers.Common.BoolResult)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetServerVersion", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetServerVersion() {
            object[] results = this.Invoke("GetServerVersion", new object[0]);
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetServerInfo", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Core.Web.ServerConnectionInfoInstance GetServerInfo() {
            object[] results = this.Invoke("GetServerInfo", new object[0]);
            return ((TalleRex.Core.Web.ServerConnectionInfoInstance)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetServerSID", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetServerSID() {
            object[] results = this.Invoke("GetServerSID", new object[0]);
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetServerGuid", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<System.Guid> GetServerGuid() {
            object[] results = this.Invoke("GetServerGuid", new object[0]);
            return ((System.Nullable<System.Guid>)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/IsAzure", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool IsAzure() {
            object[] results = this.Invoke("IsAzure", new object[0]);
            return ((bool)(results[0]));
        }

        public async System.Threading.Tasks.Task<TalleRex.Providers.Common.BoolResult> IsInstalledAsync(string providerName) {
            object[] results = await this.InvokeTaskAsync("IsInstalled", new object[] {
              providerName});
            return ((TalleRex.Providers.Common.BoolResult)(results[0]));
        }
        
        public async System.Threading.Tasks.Task<string> GetServerVersionAsync() {
            object[] results = await this.InvokeTaskAsync("GetServerVersion", new object[0]);
            return ((string)(results[0]));
        }
        
        public async System.Threading.Tasks.Task<TalleRex.Core.Web.ServerConnectionInfoInstance> GetServerInfoAsync() {
            object[] results = await this.InvokeTaskAsync("GetServerInfo", new object[0]);
            return ((TalleRex.Core.Web.ServerConnectionInfoInstance)(results[0]));
        }
        
        public async System.Threading.Tasks.Task<string> GetServerSIDAsync() {
            object[] results = await this.InvokeTaskAsync("GetServerSID", new object[0]);
            return ((string)(results[0]));
        }
        
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public async System.Threading.Tasks.Task<System.Nullable<System.Guid>> GetServerGuidAsync() {
            object[] results = await this.InvokeTaskAsync("GetServerGuid", new object[0]);
            return ((System.Nullable<System.Guid>)(results[0]));
        }
        
        public async System.Threading.Tasks.Task<bool> IsAzureAsync() {
            object[] results = await this.InvokeTaskAsync("IsAzure", new object[0]);
            return ((bool)(results[0]));
        }
    }
}

namespace TalleRex.Core.Web.Mono {
    using TalleRex.Core.Web;
    using TalleRex.Providers.Common;
    using System;
    using System.Security.Cryptography.X509Certificates;
    using System.Xml.Serialization;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using System.CodeDom.Compiler;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [ServiceContract(Namespace="http://elvilio/TalleRex/server/", Name="ServerInfo")]
    public interface IServerInfoContract {
        
        [OperationContract()]
        TalleRex.Core.Web.ServerConnectionInfoInstance GetServerInfo();
        
        [OperationContract()]
        string Echo(string message);
        
        [OperationContract()]
        byte[] EchoBytes(byte[] message);
        
        [OperationContract()]
        string SecureEcho(string message);
        
        [OperationContract()]
        TalleRex.Core.ServerHealth GetHealth();
        
        [OperationContract()]
        void ResetEncryptionKey();
        
        [OperationContract()]
        void ResetServerConnectionInfos(bool force = false);
        
        [OperationContract()]
        void SetServerBindings(System.Nullable<TalleRex.Core.Web.Bindings> bindings, 
                    [Optional()] System.Nullable<int> HttpPort, 
                    [Optional()] System.Nullable<int> HttpsPort, 
                    [Optional()] System.Nullable<int> NetTcpPort, 
                    [Optional()] System.Security.Cryptography.X509Certificates.X509Certificate httpsCertificate, 
                    [Optional()] System.Security.Cryptography.X509Certificates.X509Certificate tcpCertificate, 
                    [Optional()] System.Nullable<bool> allowUnsafeCertificates);
        
        [OperationContract()]
        void Touch();
        
        [OperationContract()]
        void KeepAlive([XmlElement(typeof(TalleRex.Providers.XmlTimeSpan))] System.TimeSpan keepAlive);
    }
}

namespace TalleRex.Providers.AutoDiscovery {
    using System.ServiceModel;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [ServiceContract(Namespace="http://elvilio/TalleRex/server/", Name="AutoDiscovery")]
    public interface IAutoDiscoveryContract {
        
        [OperationContract()]
        TalleRex.Providers.Common.BoolResult IsInstalled(string providerName);
        
        [OperationContract()]
        string GetServerVersion();
        
        [OperationContract()]
        TalleRex.Core.Web.ServerConnectionInfoInstance GetServerInfo();
        
        [OperationContract()]
        string GetServerSID();
        
        [OperationContract()]
        System.Nullable<System.Guid> GetServerGuid();
        
        [OperationContract()]
        bool IsAzure();
    }
}
