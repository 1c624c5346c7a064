namespace TalleRex.EnterpriseServer
{
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    using System.Threading.Tasks;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="esVirtualizationServer2016Soap", Namespace="http://smbsaas/TalleRex/enterpriseserver")]
    [System.ComponentModel.ToolboxItemAttribute(false)]
    [TalleRex.Core.Web.SecurityPolicy("ServerPolicy")]
    public partial class esVirtualizationServer2016 : TalleRex.Core.Web.ServiceProxy, IesVirtualizationServer2016Contract {
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetUsersForImportNetwork", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public UserInfo[] GetUsersForImportNetwork(int serviceId) {
            object[] results = this.Invoke("GetUsersForImportNetwork", new object[] {
                        serviceId});
            return ((UserInfo[])(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<UserInfo[]> GetUsersForImportNetworkAsync(int serviceId) {
            object[] results = await this.InvokeTaskAsync("GetUsersForImportNetwork", new object[] {
                        serviceId});
            return ((UserInfo[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetPackagesForImportNetwork", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public PackageInfo[] GetPackagesForImportNetwork(int serviceId, int userId) {
            object[] results = this.Invoke("GetPackagesForImportNetwork", new object[] {
                        serviceId,
                        userId});
            return ((PackageInfo[])(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<PackageInfo[]> GetPackagesForImportNetworkAsync(int serviceId, int userId) {
            object[] results = await this.InvokeTaskAsync("GetPackagesForImportNetwork", new object[] {
                        serviceId,
                        userId});
            return ((PackageInfo[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/ImportVirtualNetwork", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ImportVirtualNetwork(int serviceId, string networkName, int userId, int packageId) {
            this.Invoke("ImportVirtualNetwork", new object[] {
                        serviceId,
                        networkName,
                        userId,
                        packageId});
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task ImportVirtualNetworkAsync(int serviceId, string networkName, int userId, int packageId) {
            await this.InvokeTaskAsync("ImportVirtualNetwork", new object[] {
                        serviceId,
                        networkName,
                        userId,
                        packageId});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/IsVirtualNetworkEnabled", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool IsVirtualNetworkEnabled(int packageId) {
            object[] results = this.Invoke("IsVirtualNetworkEnabled", new object[] {
                        packageId});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<bool> IsVirtualNetworkEnabledAsync(int packageId) {
            object[] results = await this.InvokeTaskAsync("IsVirtualNetworkEnabled", new object[] {
                        packageId});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/IsVirtualNetworkEnabledByServiceId", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool IsVirtualNetworkEnabledByServiceId(int serviceId) {
            object[] results = this.Invoke("IsVirtualNetworkEnabledByServiceId", new object[] {
                        serviceId});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<bool> IsVirtualNetworkEnabledByServiceIdAsync(int serviceId) {
            object[] results = await this.InvokeTaskAsync("IsVirtualNetworkEnabledByServiceId", new object[] {
                        serviceId});
            return ((bool)(results[0]));
        }
    }
}
