namespace TalleRex.EnterpriseServer
{
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    using TalleRex.Providers.Virtualization;
    


    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [TalleRex.Core.Web.SecurityPolicy("ServerPolicy")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Services.WebServiceBindingAttribute(Name="esVirtualizationServer2016Soap", Namespace="http://smbsaas/TalleRex/enterpriseserver")]
    public partial class esVirtualizationServer2016 : TalleRex.Core.Web.ServiceProxy, IesVirtualizationServer2016Contract
    {
        public esVirtualizationServer2016()
        {
            this.Url = "http://localhost/esVirtualizationServer2016.asmx";
            this.Configure( null);
        }

        public esVirtualizationServer2016( TalleRex.Core.Web.IServiceProxyConfiguration config)
        {
            this.Url = "http://localhost/esVirtualizationServer2016.asmx";
            this.Configure(config);
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/IsScVmmEnabled", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool IsScVmmEnabled(int packageId) {
            object[] results = this.Invoke("IsScVmmEnabled", new object[] {
                        packageId});
            return ((bool)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetAvailabilitySets", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] GetAvailabilitySets(int packageId) {
            object[] results = this.Invoke("GetAvailabilitySets", new object[] {
                        packageId});
            return ((string[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/ConnectToScmmServer", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool ConnectToScmmServer(int serviceId, string server) {
            object[] results = this.Invoke("ConnectToScmmServer", new object[] {
                        serviceId,
                        server});
            return ((bool)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetPerformanceMetrics", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public PerformanceMetric[] GetPerformanceMetrics(int itemId, string vmId, PerformanceMetricCounter counter) {
            object[] results = this.Invoke("GetPerformanceMetrics", new object[] {
                        itemId,
                        vmId,
                        counter});
            return ((PerformanceMetric[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetStorageSupportedServices", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServiceInfo[] GetStorageSupportedServices() {
            object[] results = this.Invoke("GetStorageSupportedServices", new object[0]);
            return ((ServiceInfo[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetScVmmTemplates", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ScvmmVmTemplate[] GetScVmmTemplates(int packageId) {
            object[] results = this.Invoke("GetScVmmTemplates", new object[] {
                        packageId});
            return ((ScvmmVmTemplate[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetScVmmTemplatesByServiceId", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ScvmmVmTemplate[] GetScVmmTemplatesByServiceId(int serviceId) {
            object[] results = this.Invoke("GetScVmmTemplatesByServiceId", new object[] {
                        serviceId});
            return ((ScvmmVmTemplate[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetVmTemplates", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public VmTemplate[] GetVmTemplates() {
            object[] results = this.Invoke("GetVmTemplates", new object[0]);
            return ((VmTemplate[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetVmTemplatesByPackageId", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public VmTemplate[] GetVmTemplatesByPackageId(int packageId) {
            object[] results = this.Invoke("GetVmTemplatesByPackageId", new object[] {
                        packageId});
            return ((VmTemplate[])(results[0]));
        }


        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/AnyVmTemplate", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool AnyVmTemplate() {
            object[] results = this.Invoke("AnyVmTemplate", new object[0]);
            return ((bool)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetVmTemplateById", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public VmTemplate GetVmTemplateById(int id) {
            object[] results = this.Invoke("GetVmTemplateById", new object[] {
                        id});
            return ((VmTemplate)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/SetVmTemplate", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int SetVmTemplate(VmTemplate template) {
            object[] results = this.Invoke("SetVmTemplate", new object[] {
                        template});
            return ((int)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/DeleteVmTemplate", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteVmTemplate(int id) {
            this.Invoke("DeleteVmTemplate", new object[] {
                        id});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetServers", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] GetServers(int packageId) {
            object[] results = this.Invoke("GetServers", new object[] {
                        packageId});
            return ((string[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetVmServer", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetVmServer(int packageId, string vmId) {
            object[] results = this.Invoke("GetVmServer", new object[] {
                        packageId,
                        vmId});
            return ((string)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetVirtualMachines", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public VirtualMachineMetaItemsPaged GetVirtualMachines(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool recursive) {
            object[] results = this.Invoke("GetVirtualMachines", new object[] {
                        packageId,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        maximumRows,
                        recursive});
            return ((VirtualMachineMetaItemsPaged)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetVirtualMachinesByServiceId", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public VirtualMachine[] GetVirtualMachinesByServiceId(int serviceId) {
            object[] results = this.Invoke("GetVirtualMachinesByServiceId", new object[] {
                        serviceId});
            return ((VirtualMachine[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetVirtualMachinesBySpaceId", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public VirtualMachineMetaItem[] GetVirtualMachinesBySpaceId(int serviceId) {
            object[] results = this.Invoke("GetVirtualMachinesBySpaceId", new object[] {
                        serviceId});
            return ((VirtualMachineMetaItem[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetVirtualMachineItem", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public VirtualMachine GetVirtualMachineItem(int itemId) {
            object[] results = this.Invoke("GetVirtualMachineItem", new object[] {
                        itemId});
            return ((VirtualMachine)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/EvaluateVirtualMachineTemplate", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string EvaluateVirtualMachineTemplate(int itemId, string template) {
            object[] results = this.Invoke("EvaluateVirtualMachineTemplate", new object[] {
                        itemId,
                        template});
            return ((string)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetExternalNetworkDetails", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public NetworkAdapterDetails GetExternalNetworkDetails(int packageId) {
            object[] results = this.Invoke("GetExternalNetworkDetails", new object[] {
                        packageId});
            return ((NetworkAdapterDetails)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetPackagePrivateIPAddressesPaged", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public PrivateIPAddressesPaged GetPackagePrivateIPAddressesPaged(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows) {
            object[] results = this.Invoke("GetPackagePrivateIPAddressesPaged", new object[] {
                        packageId,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        maximumRows});
            return ((PrivateIPAddressesPaged)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetPackagePrivateIPAddresses", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public PrivateIPAddress[] GetPackagePrivateIPAddresses(int packageId) {
            object[] results = this.Invoke("GetPackagePrivateIPAddresses", new object[] {
                        packageId});
            return ((PrivateIPAddress[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetPrivateNetworkDetails", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public NetworkAdapterDetails GetPrivateNetworkDetails(int packageId) {
            object[] results = this.Invoke("GetPrivateNetworkDetails", new object[] {
                        packageId});
            return ((NetworkAdapterDetails)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetSpaceUserPermissions", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public VirtualMachinePermission[] GetSpaceUserPermissions(int packageId) {
            object[] results = this.Invoke("GetSpaceUserPermissions", new object[] {
                        packageId});
            return ((VirtualMachinePermission[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/UpdateSpaceUserPermissions", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int UpdateSpaceUserPermissions(int packageId, VirtualMachinePermission[] permissions) {
            object[] results = this.Invoke("UpdateSpaceUserPermissions", new object[] {
                        packageId,
                        permissions});
            return ((int)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetSpaceAuditLog", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public LogRecord[] GetSpaceAuditLog(int packageId, System.DateTime startPeriod, System.DateTime endPeriod, int severity, string sortColumn, int startRow, int maximumRows) {
            object[] results = this.Invoke("GetSpaceAuditLog", new object[] {
                        packageId,
                        startPeriod,
                        endPeriod,
                        severity,
                        sortColumn,
                        startRow,
                        maximumRows});
            return ((LogRecord[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetVirtualMachineAuditLog", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public LogRecord[] GetVirtualMachineAuditLog(int itemId, System.DateTime startPeriod, System.DateTime endPeriod, int severity, string sortColumn, int startRow, int maximumRows) {
            object[] results = this.Invoke("GetVirtualMachineAuditLog", new object[] {
                        itemId,
                        startPeriod,
                        endPeriod,
                        severity,
                        sortColumn,
                        startRow,
                        maximumRows});
            return ((LogRecord[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetOperatingSystemTemplates", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public LibraryItem[] GetOperatingSystemTemplates(int packageId) {
            object[] results = this.Invoke("GetOperatingSystemTemplates", new object[] {
                        packageId});
            return ((LibraryItem[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetOperatingSystemTemplatesByServiceId", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public LibraryItem[] GetOperatingSystemTemplatesByServiceId(int serviceId) {
            object[] results = this.Invoke("GetOperatingSystemTemplatesByServiceId", new object[] {
                        serviceId});
            return ((LibraryItem[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetMaximumCpuCoresNumber", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int GetMaximumCpuCoresNumber(int packageId, string server) {
            object[] results = this.Invoke("GetMaximumCpuCoresNumber", new object[] {
                        packageId,
                        server});
            return ((int)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetDefaultExportPath", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetDefaultExportPath(int itemId) {
            object[] results = this.Invoke("GetDefaultExportPath", new object[] {
                        itemId});
            return ((string)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetOperatingSystemTemplateDiskSize", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ResultObjects.IntResult GetOperatingSystemTemplateDiskSize(int packageId, string server, string osTemplateFile) {
            object[] results = this.Invoke("GetOperatingSystemTemplateDiskSize", new object[] {
                        packageId,
                        server,
                        osTemplateFile});
            return ((TalleRex.Providers.ResultObjects.IntResult)(results[0]));
        }
        
       

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/CreateDefaultVirtualMachine", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ResultObjects.IntResult CreateDefaultVirtualMachine(int packageId, string server, string hostname, string osTemplate, string password, string summaryLetterEmail) {
            object[] results = this.Invoke("CreateDefaultVirtualMachine", new object[] {
                        packageId,
                        server,
                        hostname,
                        osTemplate,
                        password,
                        summaryLetterEmail});
            return ((TalleRex.Providers.ResultObjects.IntResult)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/CreateVirtualMachine", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ResultObjects.IntResult CreateVirtualMachine(
            int packageId, 
            string server, 
            string hostname, 
            string osTemplateFile, 
            string password, 
            string summaryLetterEmail, 
            int cpuCores, 
            int ramMB, 
            int hddGB,
            int hddIOPSmin,
            int hddIOPSmax,
            int snapshots, 
            bool dvdInstalled, 
            bool bootFromCD, 
            bool numLock, 
            int externalAddressesNumber, 
            bool randomExternalAddresses, 
            int[] externalAddresses, 
            int privateAddressesNumber,
            bool randomPrivateAddresses, 
            string[] privateAddresses, 
            VirtualMachine otherSettings, 
            string[] availabilitySets,
            string scvmmTemplateId) {
            object[] results = this.Invoke("CreateVirtualMachine", new object[] {
                        packageId,
                        server,
                        hostname,
                        osTemplateFile,
                        password,
                        summaryLetterEmail,
                        cpuCores,
                        ramMB,
                        hddGB,
                        hddIOPSmin,
                        hddIOPSmax,
                        snapshots,
                        dvdInstalled,
                        bootFromCD,
                        numLock,
                        externalAddressesNumber,
                        randomExternalAddresses,
                        externalAddresses,
                        privateAddressesNumber,
                        randomPrivateAddresses,
                        privateAddresses,
                        otherSettings,
                        availabilitySets,
                        scvmmTemplateId});
            return ((TalleRex.Providers.ResultObjects.IntResult)(results[0]));
        }
    }
}
