namespace TalleRex.Providers.Virtualization {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [TalleRex.Core.Web.SecurityPolicyAttribute("ServerPolicy")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Services.WebServiceBindingAttribute(Name="VirtualizationServer2016Soap", Namespace="http://elvilio/TalleRex/server/")]
    public partial class VirtualizationServer2016 : TalleRex.Core.Web.HostingServiceProviderWebServiceProxy, IVirtualizationServer2016Contract {
        
        public VirtualizationServer2016() {
            this.Url = "http://localhost/VirtualizationServer2016.asmx";
            this.Configure(null);
        }

        public VirtualizationServer2016(TalleRex.Core.Web.IServiceProxyConfiguration config) {
            this.Url = "http://localhost/VirtualizationServer2016.asmx";
            this.Configure(config);
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetVmServer", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetVmServer(string vmId) {
            object[] results = this.Invoke("GetVmServer", new object[] {
                        vmId});
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetServers", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] GetServers() {
            object[] results = this.Invoke("GetServers", new object[0]);
            return ((string[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetVirtualMachine", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public VirtualMachine GetVirtualMachine(string vmId) {
            object[] results = this.Invoke("GetVirtualMachine", new object[] {
                        vmId});
            return ((VirtualMachine)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetVirtualMachineEx", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public VirtualMachine GetVirtualMachineEx(string vmId) {
            object[] results = this.Invoke("GetVirtualMachineEx", new object[] {
                        vmId});
            return ((VirtualMachine)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetVirtualMachines", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public VirtualMachine[] GetVirtualMachines() {
            object[] results = this.Invoke("GetVirtualMachines", new object[0]);
            return ((VirtualMachine[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetVirtualMachineThumbnailImage", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] GetVirtualMachineThumbnailImage(string vmId, ThumbnailSize size) {
            object[] results = this.Invoke("GetVirtualMachineThumbnailImage", new object[] {
                        vmId,
                        size});
            return ((byte[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/CreateVirtualMachine", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public VirtualMachine CreateVirtualMachine(string server, VirtualMachine vm) {
            object[] results = this.Invoke("CreateVirtualMachine", new object[] {
                        server,
                        vm});
            return ((VirtualMachine)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/UpdateVirtualMachine", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public VirtualMachine UpdateVirtualMachine(VirtualMachine vm) {
            object[] results = this.Invoke("UpdateVirtualMachine", new object[] {
                        vm});
            return ((VirtualMachine)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/ChangeVirtualMachineState", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public JobResult ChangeVirtualMachineState(string vmId, VirtualMachineRequestedState newState) {
            object[] results = this.Invoke("ChangeVirtualMachineState", new object[] {
                        vmId,
                        newState});
            return ((JobResult)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/ShutDownVirtualMachine", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ReturnCode ShutDownVirtualMachine(string vmId, bool force, string reason) {
            object[] results = this.Invoke("ShutDownVirtualMachine", new object[] {
                        vmId,
                        force,
                        reason});
            return ((ReturnCode)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetVirtualMachineJobs", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ConcreteJob[] GetVirtualMachineJobs(string vmId) {
            object[] results = this.Invoke("GetVirtualMachineJobs", new object[] {
                        vmId});
            return ((ConcreteJob[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/RenameVirtualMachine", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public JobResult RenameVirtualMachine(string vmId, string name) {
            object[] results = this.Invoke("RenameVirtualMachine", new object[] {
                        vmId,
                        name});
            return ((JobResult)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/DeleteVirtualMachine", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public JobResult DeleteVirtualMachine(string vmId) {
            object[] results = this.Invoke("DeleteVirtualMachine", new object[] {
                        vmId});
            return ((JobResult)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/DeleteVirtualMachineEx", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public JobResult DeleteVirtualMachineEx(string vmId) {
            object[] results = this.Invoke("DeleteVirtualMachineEx", new object[] {
                        vmId});
            return ((JobResult)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/ExportVirtualMachine", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public JobResult ExportVirtualMachine(string vmId, string exportPath) {
            object[] results = this.Invoke("ExportVirtualMachine", new object[] {
                        vmId,
                        exportPath});
            return ((JobResult)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetVirtualMachineSnapshots", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public VirtualMachineSnapshot[] GetVirtualMachineSnapshots(string vmId) {
            object[] results = this.Invoke("GetVirtualMachineSnapshots", new object[] {
                        vmId});
            return ((VirtualMachineSnapshot[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetSnapshot", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public VirtualMachineSnapshot GetSnapshot(string vmId, string snapshotId) {
            object[] results = this.Invoke("GetSnapshot", new object[] {
                        vmId,
                        snapshotId});
            return ((VirtualMachineSnapshot)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/CreateSnapshot", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public JobResult CreateSnapshot(string vmId) {
            object[] results = this.Invoke("CreateSnapshot", new object[] {
                        vmId});
            return ((JobResult)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/RenameSnapshot", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public JobResult RenameSnapshot(string vmId, string snapshotId, string name) {
            object[] results = this.Invoke("RenameSnapshot", new object[] {
                        vmId,
                        snapshotId,
                        name});
            return ((JobResult)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/ApplySnapshot", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public JobResult ApplySnapshot(string vmId, string snapshotId) {
            object[] results = this.Invoke("ApplySnapshot", new object[] {
                        vmId,
                        snapshotId});
            return ((JobResult)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/DeleteSnapshot", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public JobResult DeleteSnapshot(string vmId, string snapshotId) {
            object[] results = this.Invoke("DeleteSnapshot", new object[] {
                        vmId,
                        snapshotId});
            return ((JobResult)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/DeleteSnapshotSubtree", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public JobResult DeleteSnapshotSubtree(string vmId, string snapshotId) {
            object[] results = this.Invoke("DeleteSnapshotSubtree", new object[] {
                        vmId,
                        snapshotId});
            return ((JobResult)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetSnapshotThumbnailImage", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] GetSnapshotThumbnailImage(string vmId, string snapshotId, ThumbnailSize size) {
            object[] results = this.Invoke("GetSnapshotThumbnailImage", new object[] {
                        vmId,
                        snapshotId,
                        size});
            return ((byte[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetExternalSwitches", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public VirtualSwitch[] GetExternalSwitches(string computerName) {
            object[] results = this.Invoke("GetExternalSwitches", new object[] {
                        computerName});
            return ((VirtualSwitch[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetSwitches", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public VirtualSwitch[] GetSwitches(string server) {
            object[] results = this.Invoke("GetSwitches", new object[] {
                        server});
            return ((VirtualSwitch[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/SwitchExists", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool SwitchExists(string server, string switchId) {
            object[] results = this.Invoke("SwitchExists", new object[] {
                        server,
                        switchId});
            return ((bool)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/CreateSwitch", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public VirtualSwitch CreateSwitch(string server, string name) {
            object[] results = this.Invoke("CreateSwitch", new object[] {
                        server,
                        name});
            return ((VirtualSwitch)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/DeleteSwitch", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ReturnCode DeleteSwitch(string server, string switchId) {
            object[] results = this.Invoke("DeleteSwitch", new object[] {
                        server,
                        switchId});
            return ((ReturnCode)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetInsertedDVD", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetInsertedDVD(string vmId) {
            object[] results = this.Invoke("GetInsertedDVD", new object[] {
                        vmId});
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/InsertDVD", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public JobResult InsertDVD(string vmId, string isoPath) {
            object[] results = this.Invoke("InsertDVD", new object[] {
                        vmId,
                        isoPath});
            return ((JobResult)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/EjectDVD", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public JobResult EjectDVD(string vmId) {
            object[] results = this.Invoke("EjectDVD", new object[] {
                        vmId});
            return ((JobResult)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetKVPItems", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public KvpExchangeDataItem[] GetKVPItems(string vmId) {
            object[] results = this.Invoke("GetKVPItems", new object[] {
                        vmId});
            return ((KvpExchangeDataItem[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetStandardKVPItems", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public KvpExchangeDataItem[] GetStandardKVPItems(string vmId) {
            object[] results = this.Invoke("GetStandardKVPItems", new object[] {
                        vmId});
            return ((KvpExchangeDataItem[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/AddKVPItems", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public JobResult AddKVPItems(string vmId, KvpExchangeDataItem[] items) {
            object[] results = this.Invoke("AddKVPItems", new object[] {
                        vmId,
                        items});
            return ((JobResult)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/RemoveKVPItems", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public JobResult RemoveKVPItems(string vmId, string[] itemNames) {
            object[] results = this.Invoke("RemoveKVPItems", new object[] {
                        vmId,
                        itemNames});
            return ((JobResult)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/ModifyKVPItems", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public JobResult ModifyKVPItems(string vmId, KvpExchangeDataItem[] items) {
            object[] results = this.Invoke("ModifyKVPItems", new object[] {
                        vmId,
                        items});
            return ((JobResult)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetVirtualHardDiskInfo", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public VirtualHardDiskInfo GetVirtualHardDiskInfo(string server, string vhdPath) {
            object[] results = this.Invoke("GetVirtualHardDiskInfo", new object[] {
                        server,
                        vhdPath});
            return ((VirtualHardDiskInfo)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/MountVirtualHardDisk", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MountedDiskInfo MountVirtualHardDisk(string server, string vhdPath) {
            object[] results = this.Invoke("MountVirtualHardDisk", new object[] {
                        server,
                        vhdPath});
            return ((MountedDiskInfo)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/UnmountVirtualHardDisk", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ReturnCode UnmountVirtualHardDisk(string server, string vhdPath) {
            object[] results = this.Invoke("UnmountVirtualHardDisk", new object[] {
                        server,
                        vhdPath});
            return ((ReturnCode)(results[0]));
        }
    }
}
