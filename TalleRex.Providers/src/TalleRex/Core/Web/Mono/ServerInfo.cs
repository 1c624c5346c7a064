namespace TalleRex.Core.Web.Mono
{
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using TalleRex.Core;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    using System.Threading.Tasks;
    using System.Security.Cryptography.X509Certificates;
    using System.Runtime.InteropServices;
    

    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [WebServiceBindingAttribute(Name="ServerInfoSoap", Namespace="http://elvilio/TalleRex/server/")]
    [System.ComponentModel.ToolboxItem(false)]
    public class ServerInfo : HostingServiceProviderWebServiceProxy, IServerInfoContract {
        
        public ServerInfo() {
            this.Url = "http://localhost/ServerInfoMono.asmx";
            Configure(null);
        }

		public ServerInfo(IServiceProxyConfiguration config)
		{
            this.Url = "http://localhost/ServerInfoMono.asmx";
            Configure(config);
		}

        [SafeBindingsAttribute]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetServerInfo", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerConnectionInfoInstance GetServerInfo() {
            object[] results = this.Invoke("GetServerInfo", new object[0]);
            return ((ServerConnectionInfoInstance)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/Echo", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Echo(string message) {
            object[] results = this.Invoke("Echo", new object[] {
                        message});
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/EchoBytes", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] EchoBytes(byte[] message) {
            object[] results = this.Invoke("EchoBytes", new object[] {
                        message});
            return ((byte[])(results[0]));
        }
        
        [EncryptedAttribute()]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/SecureEcho", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SecureEcho(string message) {
            object[] results = this.Invoke("SecureEcho", new object[] {
                        message});
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetHealth", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Core.ServerHealth GetHealth() {
            object[] results = this.Invoke("GetHealth", new object[0]);
            return ((TalleRex.Core.ServerHealth)(results[0]));
        }
        
        [AuthenticatedAttribute()]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/ResetEncryptionKey", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ResetEncryptionKey() {
            this.Invoke("ResetEncryptionKey", new object[0]);
        }
        
        [AuthenticatedAttribute()]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/ResetServerConnectionInfos", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ResetServerConnectionInfos(bool force = false) {
            this.Invoke("ResetServerConnectionInfos", new object[] {
                        force});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/SetServerBindings", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [AuthenticatedAttribute()]
        public void SetServerBindings(Bindings? bindings, [System.Runtime.InteropServices.OptionalAttribute()] int? HttpPort, [System.Runtime.InteropServices.OptionalAttribute()] int? HttpsPort, [System.Runtime.InteropServices.OptionalAttribute()] int? NetTcpPort, [System.Runtime.InteropServices.OptionalAttribute()] System.Security.Cryptography.X509Certificates.X509Certificate httpsCertificate, [System.Runtime.InteropServices.OptionalAttribute()] System.Security.Cryptography.X509Certificates.X509Certificate tcpCertificate, [System.Runtime.InteropServices.OptionalAttribute()] bool? allowUnsafeCertificates) {
            this.Invoke("SetServerBindings", new object[] {
                        bindings,
                        HttpPort,
                        HttpsPort,
                        NetTcpPort,
                        httpsCertificate,
                        tcpCertificate,
                        allowUnsafeCertificates});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/Touch", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void Touch() {
            this.Invoke("Touch", new object[0]);
        }

        [AuthenticatedAttribute()]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/KeepAlive", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void KeepAlive([System.Xml.Serialization.XmlElementAttribute(typeof(global::TalleRex.Providers.XmlTimeSpan))] TimeSpan keepAlive1) {
            this.Invoke("KeepAlive", new object[] {
                        keepAlive1});
        }
        
        public async System.Threading.Tasks.Task<ServerConnectionInfoInstance> GetServerInfoAsync() {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)this.InvokeTaskAsync("GetServerInfo", new object[0]));
            return ((ServerConnectionInfoInstance)(results[0]));
        }
                
        public async System.Threading.Tasks.Task<string> EchoAsync(string message) {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)this.InvokeTaskAsync("Echo", new object[] {
                        message}));
            return ((string)(results[0]));
        }
        
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public async System.Threading.Tasks.Task<byte[]> EchoBytesAsync(byte[] message) {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)this.InvokeTaskAsync("EchoBytes", new object[] {
                        message}));
            return ((byte[])(results[0]));
        }
        
        public async System.Threading.Tasks.Task<string> SecureEchoAsync(string message) {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)this.InvokeTaskAsync("SecureEcho", new object[] {
                        message}));
            return ((string)(results[0]));
        }
        
        public async System.Threading.Tasks.Task<TalleRex.Core.ServerHealth> GetHealthAsync() {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)this.InvokeTaskAsync("GetHealth", new object[0]));
            return ((TalleRex.Core.ServerHealth)(results[0]));
        }
        
        public async System.Threading.Tasks.Task ResetEncryptionKeyAsync() {
            await ((System.Threading.Tasks.Task<object[]>)this.InvokeTaskAsync("ResetEncryptionKey", new object[0]));
        }
        
        public async System.Threading.Tasks.Task ResetServerConnectionInfosAsync(bool force = false) {
            await ((System.Threading.Tasks.Task<object[]>)this.InvokeTaskAsync("ResetServerConnectionInfos", new object[] {
                        force}));
        }
        
        public async System.Threading.Tasks.Task SetServerBindingsAsync(Bindings? bindings, [Optional] int? HttpPort, [Optional] int? HttpsPort, [Optional] int? NetTcpPort, [Optional] X509Certificate httpsCertificate, [Optional] X509Certificate tcpCertificate, [Optional] bool? allowUnsafeCertificates) {
            await ((System.Threading.Tasks.Task<object[]>)this.InvokeTaskAsync("SetServerBindings", new object[] {
                        bindings,
                        HttpPort,
                        HttpsPort,
                        NetTcpPort,
                        httpsCertificate,
                        tcpCertificate,
                        allowUnsafeCertificates}));
        }

        public async System.Threading.Tasks.Task TouchAsync() {
            await ((System.Threading.Tasks.Task<object[]>)this.InvokeTaskAsync("Touch", new object[0]));
        }

        public async System.Threading.Tasks.Task KeepAliveAsync([System.Xml.Serialization.XmlElementAttribute(typeof(global::TalleRex.Providers.XmlTimeSpan))] TimeSpan keepAlive1) {
            await ((System.Threading.Tasks.Task<object[]>)this.InvokeTaskAsync("KeepAlive", new object[] {
                        keepAlive1}));
        }
    }
}
