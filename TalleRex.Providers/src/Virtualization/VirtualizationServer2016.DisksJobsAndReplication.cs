namespace TalleRex.Providers.Virtualization {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Threading.Tasks;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="VirtualizationServer2016Soap", Namespace="http://elvilio/TalleRex/server/")]
    [TalleRex.Core.Web.SecurityPolicyAttribute("ServerPolicy")]
    [System.ComponentModel.ToolboxItem(false)]
    public partial class VirtualizationServer2016 : TalleRex.Core.Web.HostingServiceProviderWebServiceProxy, IVirtualizationServer2016Contract {
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/ExpandVirtualHardDisk", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public JobResult ExpandVirtualHardDisk(string server, string vhdPath, ulong sizeGB) {
            object[] results = this.Invoke("ExpandVirtualHardDisk", new object[] {
                        server,
                        vhdPath,
                        sizeGB});
            return ((JobResult)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/ConvertVirtualHardDisk", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public JobResult ConvertVirtualHardDisk(string server, string sourcePath, string destinationPath, VirtualHardDiskType diskType) {
            object[] results = this.Invoke("ConvertVirtualHardDisk", new object[] {
                        server,
                        sourcePath,
                        destinationPath,
                        diskType});
            return ((JobResult)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/DeleteRemoteFile", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteRemoteFile(string server, string path) {
            this.Invoke("DeleteRemoteFile", new object[] {
                        server,
                        path});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/ExpandDiskVolume", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ExpandDiskVolume(string server, string diskAddress, string volumeName) {
            this.Invoke("ExpandDiskVolume", new object[] {
                        server,
                        diskAddress,
                        volumeName});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/ReadRemoteFile", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ReadRemoteFile(string server, string path) {
            object[] results = this.Invoke("ReadRemoteFile", new object[] {
                        server,
                        path});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/WriteRemoteFile", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void WriteRemoteFile(string server, string path, string content) {
            this.Invoke("WriteRemoteFile", new object[] {
                        server,
                        path,
                        content});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetJob", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ConcreteJob GetJob(string jobId) {
            object[] results = this.Invoke("GetJob", new object[] {
                        jobId});
            return ((ConcreteJob)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetAllJobs", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ConcreteJob[] GetAllJobs() {
            object[] results = this.Invoke("GetAllJobs", new object[0]);
            return ((ConcreteJob[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/ChangeJobState", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ChangeJobStateReturnCode ChangeJobState(string jobId, ConcreteJobRequestedState newState) {
            object[] results = this.Invoke("ChangeJobState", new object[] {
                        jobId,
                        newState});
            return ((ChangeJobStateReturnCode)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetProcessorCoresNumber", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int GetProcessorCoresNumber(string server) {
            object[] results = this.Invoke("GetProcessorCoresNumber", new object[] {
                        server});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetCertificates", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CertificateInfo[] GetCertificates(string remoteServer) {
            object[] results = this.Invoke("GetCertificates", new object[] {
                        remoteServer});
            return ((CertificateInfo[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/SetReplicaServer", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetReplicaServer(string remoteServer, string thumbprint, string storagePath) {
            this.Invoke("SetReplicaServer", new object[] {
                        remoteServer,
                        thumbprint,
                        storagePath});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/UnsetReplicaServer", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UnsetReplicaServer(string remoteServer) {
            this.Invoke("UnsetReplicaServer", new object[] {
                        remoteServer});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetReplicaServer", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ReplicationServerInfo GetReplicaServer(string remoteServer) {
            object[] results = this.Invoke("GetReplicaServer", new object[] {
                        remoteServer});
            return ((ReplicationServerInfo)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/EnableVmReplication", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void EnableVmReplication(string vmId, string replicaServer, VmReplication replication) {
            this.Invoke("EnableVmReplication", new object[] {
                        vmId,
                        replicaServer,
                        replication});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/SetVmReplication", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetVmReplication(string vmId, string replicaServer, VmReplication replication) {
            this.Invoke("SetVmReplication", new object[] {
                        vmId,
                        replicaServer,
                        replication});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/TestReplicationServer", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void TestReplicationServer(string vmId, string replicaServer, string localThumbprint) {
            this.Invoke("TestReplicationServer", new object[] {
                        vmId,
                        replicaServer,
                        localThumbprint});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/StartInitialReplication", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void StartInitialReplication(string vmId) {
            this.Invoke("StartInitialReplication", new object[] {
                        vmId});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetReplication", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public VmReplication GetReplication(string vmId) {
            object[] results = this.Invoke("GetReplication", new object[] {
                        vmId});
            return ((VmReplication)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/DisableVmReplication", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DisableVmReplication(string vmId) {
            this.Invoke("DisableVmReplication", new object[] {
                        vmId});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetReplicationInfo", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ReplicationDetailInfo GetReplicationInfo(string vmId) {
            object[] results = this.Invoke("GetReplicationInfo", new object[] {
                        vmId});
            return ((ReplicationDetailInfo)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/PauseReplication", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void PauseReplication(string vmId) {
            this.Invoke("PauseReplication", new object[] {
                        vmId});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/ResumeReplication", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ResumeReplication(string vmId) {
            this.Invoke("ResumeReplication", new object[] {
                        vmId});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/ConnectToScmmServer", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool ConnectToScmmServer(string server) {
            object[] results = this.Invoke("ConnectToScmmServer", new object[] {
                        server});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetAvailabilitySets", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] GetAvailabilitySets() {
            object[] results = this.Invoke("GetAvailabilitySets", new object[0]);
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/SetAvailabilitySet", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetAvailabilitySet(string vm, string[] sets) {
            this.Invoke("SetAvailabilitySet", new object[] {
                        vm,
                        sets});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetVmAvailabilitySets", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] GetVmAvailabilitySets(string vm) {
            object[] results = this.Invoke("GetVmAvailabilitySets", new object[] {
                        vm});
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/SetCustomerSubnets", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetCustomerSubnets(string customer, SubnetVlan[] subnets) {
            this.Invoke("SetCustomerSubnets", new object[] {
                        customer,
                        subnets});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetPortProfiles", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public PortProfile[] GetPortProfiles() {
            object[] results = this.Invoke("GetPortProfiles", new object[0]);
            return ((PortProfile[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/SetVirtualNetwork", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetVirtualNetwork(string customer, string vmId) {
            this.Invoke("SetVirtualNetwork", new object[] {
                        customer,
                        vmId});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetVirtualNetworkSubnets", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public VirtualNetworkSubnets[] GetVirtualNetworkSubnets() {
            object[] results = this.Invoke("GetVirtualNetworkSubnets", new object[0]);
            return ((VirtualNetworkSubnets[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetVirtualNetworkSubnetsByName", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public VirtualNetworkSubnets GetVirtualNetworkSubnetsByName(string name) {
            object[] results = this.Invoke("GetVirtualNetworkSubnetsByName", new object[] {
                        name});
            return ((VirtualNetworkSubnets)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetScvmmTemplates", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ScvmmVmTemplate[] GetScvmmTemplates() {
            object[] results = this.Invoke("GetScvmmTemplates", new object[0]);
            return ((ScvmmVmTemplate[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetPerformanceMetrics", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public PerformanceMetric[] GetPerformanceMetrics(string vmId, PerformanceMetricCounter counter) {
            object[] results = this.Invoke("GetPerformanceMetrics", new object[] {
                        vmId,
                        counter});
            return ((PerformanceMetric[])(results[0]));
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<string> GetVmServerAsync(string vmId) {
            return System.Threading.Tasks.Task<string>.Factory.FromAsync(this.BeginGetVmServer, this.EndGetVmServer, vmId, null);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<string[]> GetServersAsync() {
            return System.Threading.Tasks.Task<string[]>.Factory.FromAsync(this.BeginGetServers, this.EndGetServers, null);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<VirtualMachine> GetVirtualMachineAsync(string vmId) {
            return System.Threading.Tasks.Task<VirtualMachine>.Factory.FromAsync(this.BeginGetVirtualMachine, this.EndGetVirtualMachine, vmId, null);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<VirtualMachine> GetVirtualMachineExAsync(string vmId) {
            return System.Threading.Tasks.Task<VirtualMachine>.Factory.FromAsync(this.BeginGetVirtualMachineEx, this.EndGetVirtualMachineEx, vmId, null);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<VirtualMachine[]> GetVirtualMachinesAsync() {
            return System.Threading.Tasks.Task<VirtualMachine[]>.Factory.FromAsync(this.BeginGetVirtualMachines, this.EndGetVirtualMachines, null);
        }
        
        /// <remarks/>
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public System.Threading.Tasks.Task<byte[]> GetVirtualMachineThumbnailImageAsync(string vmId, ThumbnailSize size) {
            return System.Threading.Tasks.Task<byte[]>.Factory.FromAsync(this.BeginGetVirtualMachineThumbnailImage, this.EndGetVirtualMachineThumbnailImage, vmId, size, null);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<VirtualMachine> CreateVirtualMachineAsync(string server, VirtualMachine vm) {
            return System.Threading.Tasks.Task<VirtualMachine>.Factory.FromAsync(this.BeginCreateVirtualMachine, this.EndCreateVirtualMachine, server, vm, null);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<VirtualMachine> UpdateVirtualMachineAsync(VirtualMachine vm) {
            return System.Threading.Tasks.Task<VirtualMachine>.Factory.FromAsync(this.BeginUpdateVirtualMachine, this.EndUpdateVirtualMachine, vm, null);
        }
    }
}
