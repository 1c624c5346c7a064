#pragma warning disable 1591

namespace TalleRex.Core.Web {
	using System;
	using System.Web.Services;
	using System.Diagnostics;
	using System.Web.Services.Protocols;
	using System.Xml.Serialization;
	using System.ComponentModel;
	using TalleRex;
	using TalleRex.Core;

	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "1.1.0.0")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Web.Services.WebServiceBindingAttribute(Name="ServerInfoSoap", Namespace="http://elvilio/TalleRex/server/")]
	[System.ComponentModel.ToolboxItemAttribute(false)]
	public class ServerInfo : ServiceProxy, IServerInfoContract {
		
		public ServerInfo() {
			this.Url = "http://localhost/ServerInfo.asmx";
			Configure(null);
		}
		public ServerInfo(IServiceProxyConfiguration config) {
			this.Url = "http://localhost/ServerInfo.asmx";
			Configure(config);
		}
		
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetServerInfo", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[SafeBindings]
		[Cynedex10Compatible]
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

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/SecureEcho", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[Encrypted]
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

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/ResetEncryptionKey", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[Authenticated]
		public void ResetEncryptionKey() {
			this.Invoke("ResetEncryptionKey", new object[0]);
		}
		
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/ResetServerConnectionInfos", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[Authenticated]
		public void ResetServerConnectionInfos(bool force = false) {
			this.Invoke("ResetServerConnectionInfos", new object[] { force});
		}
		
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/SetServerBindings", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[Authenticated]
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

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/KeepAlive", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[Authenticated]
		public void KeepAlive([System.Xml.Serialization.XmlElementAttribute(typeof(TalleRex.Providers.XmlTimeSpan))] TimeSpan keepAlive1) {
			this.Invoke("KeepAlive", new object[] {
						keepAlive1});
		}
		

		
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/UpgradeServerTo1p1", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[Cynedex10Compatible]
		public void UpgradeServerTo1p1(Providers.Common.ProxySettings proxySettings, string password) {
			this.Invoke("UpgradeServerTo1p1", new object[] {
						proxySettings,
						password});
		}
		
		public ServerInfo(string url) : this() {
			ServerUrl = Paths.BaseUrl(url);
		}
	}
}
