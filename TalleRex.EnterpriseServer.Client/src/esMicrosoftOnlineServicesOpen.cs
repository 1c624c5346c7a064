namespace TalleRex.EnterpriseServer {
    using System.Diagnostics;
    using System.ComponentModel;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;
    using TalleRex.Core.Web;
    using TalleRex.EnterpriseServer.Base;
    using TalleRex.EnterpriseServer.Base.HostedSolution;
    using TalleRex.EnterpriseServer.Base.Scheduling;
    using TalleRex.EnterpriseServer.Base.RDS;
    
    
    /// <remarks/>
    [GeneratedCode("TalleRex", "2.0.0.2586")]
    [SecurityPolicy("CommonPolicy")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [WebServiceBinding(Name="esMicrosoftOnlineServicesOpenSoap", Namespace="http://smbsaas/TalleRex/enterpriseserver/")]
    [ToolboxItem(false)]
    public class esMicrosoftOnlineServicesOpen : ServiceProxy, IesMicrosoftOnlineServicesOpenContract {
        
        /// <remarks/>
        public esMicrosoftOnlineServicesOpen() {
            this.Url = "http://localhost/esMicrosoftOnlineServicesOpen.asmx";
            this.Configure(null);
        }
        
        /// <remarks/>
        public esMicrosoftOnlineServicesOpen(IServiceProxyConfiguration config) {
            this.Url = "http://localhost/esMicrosoftOnlineServicesOpen.asmx";
            this.Configure(config);
        }
        
        /// <remarks/>
        [SoapDocumentMethod("http://smbsaas/TalleRex/enterpriseserver/GetMSCloudAgreementForm", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElement(DataType="base64Binary")]
        public byte[] GetMSCloudAgreementForm(string acceptanceId) {
            object[] results = this.Invoke("GetMSCloudAgreementForm", new object[] {
                        acceptanceId});
            return ((byte[])(results[0]));
        }
        
        /// <remarks/>
		[SoapDocumentMethod("http://smbsaas/TalleRex/enterpriseserver/GetCloudAgreementPdf", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		[return: XmlElement(DataType = "base64Binary")]
		public byte[] GetCloudAgreementPdf(string id) {
			object[] results = this.Invoke("GetCloudAgreementPdf", new object[] {
						id});
			return ((byte[])(results[0]));
		}
		
		/// <remarks/>
		[SoapDocumentMethod("http://smbsaas/TalleRex/enterpriseserver/AcceptCloudAgreement", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		[return: XmlElement(DataType = "base64Binary")]
		public byte[] AcceptCloudAgreement(TalleRex.EnterpriseServer.Base.o365.MSCloudAgreement.CloudAgreementAcceptance acceptance) {
			object[] results = this.Invoke("AcceptCloudAgreement", new object[] {
						acceptance});
			return ((byte[])(results[0]));
		}
		
		/// <remarks/>
		[SoapDocumentMethod("http://smbsaas/TalleRex/enterpriseserver/PressDomainAccessTokenLink", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		[return: XmlElement(DataType = "base64Binary")]
		public byte[] PressDomainAccessTokenLink(System.Guid id) {
			object[] results = this.Invoke("PressDomainAccessTokenLink", new object[] {
						id});
			return ((byte[])(results[0]));
		}
		
		/// <remarks/>
		[return: XmlElement(DataType="base64Binary")]
		public async System.Threading.Tasks.Task<byte[]> GetMSCloudAgreementFormAsync(string acceptanceId) {
			object[] results = await this.InvokeTaskAsync("GetMSCloudAgreementForm", new object[] {
						acceptanceId});
			return ((byte[])(results[0]));
		}
		
		/// <remarks/>
		[return: XmlElement(DataType = "base64Binary")]
		public async System.Threading.Tasks.Task<byte[]> GetCloudAgreementPdfAsync(string id) {
			object[] results = await this.InvokeTaskAsync("GetCloudAgreementPdf", new object[] {
						id});
			return ((byte[])(results[0]));
		}
		
		/// <remarks/>
		[return: XmlElement(DataType = "base64Binary")]
		public async System.Threading.Tasks.Task<byte[]> AcceptCloudAgreementAsync(TalleRex.EnterpriseServer.Base.o365.MSCloudAgreement.CloudAgreementAcceptance acceptance) {
			object[] results = await this.InvokeTaskAsync("AcceptCloudAgreement", new object[] {
						acceptance});
			return ((byte[])(results[0]));
		}
		
		/// <remarks/>
		[return: XmlElement(DataType = "base64Binary")]
		public async System.Threading.Tasks.Task<byte[]> PressDomainAccessTokenLinkAsync(System.Guid id) {
			object[] results = await this.InvokeTaskAsync("PressDomainAccessTokenLink", new object[] {
						id});
			return ((byte[])(results[0]));
		}
    }
}
