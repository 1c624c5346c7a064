namespace TalleRex.Providers.Virtualization {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using TalleRex.Core.Web;
    
    
    /// <remarks/>
    using System.Threading.Tasks;
    [TalleRex.Core.Web.SecurityPolicyAttribute("ServerPolicy")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Services.WebServiceBindingAttribute(Name="VirtualizationServer2016Soap", Namespace="http://smbsaas/TalleRex/server/")]
    public partial class VirtualizationServer2016 : TalleRex.Core.Web.HostingServiceProviderWebServiceProxy, IVirtualizationServer2016Contract {

        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://smbsaas/TalleRex/server/GetVirtualMachineThumbnailImage", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/")]
        public async System.Threading.Tasks.Task<byte[]> GetVirtualMachineThumbnailImageAsync(string vmId, ThumbnailSize size) {
            object[] results = await this.InvokeTaskAsync("GetVirtualMachineThumbnailImage", new object[] {
                        vmId,
                        size});
            return ((byte[])(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://smbsaas/TalleRex/server/CreateVirtualMachine", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/")]
        public async System.Threading.Tasks.Task<VirtualMachine> CreateVirtualMachineAsync(string server, VirtualMachine vm) {
            object[] results = await this.InvokeTaskAsync("CreateVirtualMachine", new object[] {
                        server,
                        vm});
            return ((VirtualMachine)(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://smbsaas/TalleRex/server/UpdateVirtualMachine", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/")]
        public async System.Threading.Tasks.Task<VirtualMachine> UpdateVirtualMachineAsync(VirtualMachine vm) {
            object[] results = await this.InvokeTaskAsync("UpdateVirtualMachine", new object[] {
                        vm});
            return ((VirtualMachine)(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://smbsaas/TalleRex/server/ChangeVirtualMachineState", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/")]
        public async System.Threading.Tasks.Task<JobResult> ChangeVirtualMachineStateAsync(string vmId, VirtualMachineRequestedState newState) {
            object[] results = await this.InvokeTaskAsync("ChangeVirtualMachineState", new object[] {
                        vmId,
                        newState});
            return ((JobResult)(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://smbsaas/TalleRex/server/ShutDownVirtualMachine", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/")]
        public async System.Threading.Tasks.Task<TalleRex.Providers.Virtualization.ReturnCode> ShutDownVirtualMachineAsync(string vmId, bool force, string reason) {
            object[] results = await this.InvokeTaskAsync("ShutDownVirtualMachine", new object[] {
                        vmId,
                        force,
                        reason});
            return ((TalleRex.Providers.Virtualization.ReturnCode)(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://smbsaas/TalleRex/server/GetVirtualMachineJobs", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/")]
        public async System.Threading.Tasks.Task<TalleRex.Providers.Virtualization.ConcreteJob[]> GetVirtualMachineJobsAsync(string vmId) {
            object[] results = await this.InvokeTaskAsync("GetVirtualMachineJobs", new object[] {
                        vmId});
            return ((TalleRex.Providers.Virtualization.ConcreteJob[])(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://smbsaas/TalleRex/server/RenameVirtualMachine", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/")]
        public async System.Threading.Tasks.Task<JobResult> RenameVirtualMachineAsync(string vmId, string name) {
            object[] results = await this.InvokeTaskAsync("RenameVirtualMachine", new object[] {
                        vmId,
                        name});
            return ((JobResult)(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://smbsaas/TalleRex/server/DeleteVirtualMachine", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/")]
        public async System.Threading.Tasks.Task<JobResult> DeleteVirtualMachineAsync(string vmId) {
            object[] results = await this.InvokeTaskAsync("DeleteVirtualMachine", new object[] {
                        vmId});
            return ((JobResult)(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://smbsaas/TalleRex/server/DeleteVirtualMachineEx", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/")]
        public async System.Threading.Tasks.Task<JobResult> DeleteVirtualMachineExAsync(string vmId) {
            object[] results = await this.InvokeTaskAsync("DeleteVirtualMachineEx", new object[] {
                        vmId});
            return ((JobResult)(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://smbsaas/TalleRex/server/ExportVirtualMachine", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/")]
        public async System.Threading.Tasks.Task<JobResult> ExportVirtualMachineAsync(string vmId, string exportPath) {
            object[] results = await this.InvokeTaskAsync("ExportVirtualMachine", new object[] {
                        vmId,
                        exportPath});
            return ((JobResult)(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://smbsaas/TalleRex/server/GetVirtualMachineSnapshots", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/")]
        public async System.Threading.Tasks.Task<TalleRex.Providers.Virtualization.VirtualMachineSnapshot[]> GetVirtualMachineSnapshotsAsync(string vmId) {
            object[] results = await this.InvokeTaskAsync("GetVirtualMachineSnapshots", new object[] {
                        vmId});
            return ((TalleRex.Providers.Virtualization.VirtualMachineSnapshot[])(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://smbsaas/TalleRex/server/GetSnapshot", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/")]
        public async System.Threading.Tasks.Task<VirtualMachineSnapshot> GetSnapshotAsync(string vmId, string snapshotId) {
            object[] results = await this.InvokeTaskAsync("GetSnapshot", new object[] {
                        vmId,
                        snapshotId});
            return ((VirtualMachineSnapshot)(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://smbsaas/TalleRex/server/CreateSnapshot", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/")]
        public async System.Threading.Tasks.Task<JobResult> CreateSnapshotAsync(string vmId) {
            object[] results = await this.InvokeTaskAsync("CreateSnapshot", new object[] {
                        vmId});
            return ((JobResult)(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://smbsaas/TalleRex/server/ApplyVirtualMachineSnapshot", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/")]
        public async System.Threading.Tasks.Task<JobResult> ApplyVirtualMachineSnapshotAsync(string vmId, string snapshotId, string name) {
            object[] results = await this.InvokeTaskAsync("ApplyVirtualMachineSnapshot", new object[] {
                        vmId,
                        snapshotId,
                        name});
            return ((JobResult)(results[0]));
        }
    }
}
