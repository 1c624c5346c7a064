namespace TalleRex.Providers.Virtualization {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using System.Web.Services;
    using System;
    using System.Web.Services.Protocols;
    using TalleRex.Core.Web;
    
    
    /// <remarks/>
    [SecurityPolicy("ServerPolicy")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Services.WebServiceBindingAttribute(Name="VirtualizationServer2016Soap", Namespace="http://elvilio/TalleRex/server/")]
    public partial class VirtualizationServer2016 : TalleRex.Core.Web.HostingServiceProviderWebServiceProxy, IVirtualizationServer2016Contract {
        
        /// <remarks/>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
        public async System.Threading.Tasks.Task<KvpExchangeDataItem[]> GetKVPItemsAsync(string vmId) {
            object[] results = await InvokeTaskAsync("GetKVPItems", new object[] {
                        vmId});
            return ((KvpExchangeDataItem[])(results[0]));
        }
        
        /// <remarks/>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
        public async System.Threading.Tasks.Task<KvpExchangeDataItem[]> GetStandardKVPItemsAsync(string vmId) {
            object[] results = await InvokeTaskAsync("GetStandardKVPItems", new object[] {
                        vmId});
            return ((KvpExchangeDataItem[])(results[0]));
        }
        
        /// <remarks/>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
        public async System.Threading.Tasks.Task<JobResult> AddKVPItemsAsync(string vmId, KvpExchangeDataItem[] items) {
            object[] results = await InvokeTaskAsync("AddKVPItems", new object[] {
                        vmId,
                        items});
            return ((JobResult)(results[0]));
        }
        
        /// <remarks/>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
        public async System.Threading.Tasks.Task<JobResult> RemoveKVPItemsAsync(string vmId, string[] itemNames) {
            object[] results = await InvokeTaskAsync("RemoveKVPItems", new object[] {
                        vmId,
                        itemNames});
            return ((JobResult)(results[0]));
        }
        
        /// <remarks/>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
        public async System.Threading.Tasks.Task<JobResult> ModifyKVPItemsAsync(string vmId, KvpExchangeDataItem[] items) {
            object[] results = await InvokeTaskAsync("ModifyKVPItems", new object[] {
                        vmId,
                        items});
            return ((JobResult)(results[0]));
        }
        
        /// <remarks/>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
        public async System.Threading.Tasks.Task<VirtualHardDiskInfo> GetVirtualHardDiskInfoAsync(string server, string vhdPath) {
            object[] results = await InvokeTaskAsync("GetVirtualHardDiskInfo", new object[] {
                        server,
                        vhdPath});
            return ((VirtualHardDiskInfo)(results[0]));
        }
        
        /// <remarks/>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
        public async System.Threading.Tasks.Task<MountedDiskInfo> MountVirtualHardDiskAsync(string server, string vhdPath) {
            object[] results = await InvokeTaskAsync("MountVirtualHardDisk", new object[] {
                        server,
                        vhdPath});
            return ((MountedDiskInfo)(results[0]));
        }
        
        /// <remarks/>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
        public async System.Threading.Tasks.Task<ReturnCode> UnmountVirtualHardDiskAsync(string server, string vhdPath) {
            object[] results = await InvokeTaskAsync("UnmountVirtualHardDisk", new object[] {
                        server,
                        vhdPath});
            return ((ReturnCode)(results[0]));
        }
        
        /// <remarks/>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
        public async System.Threading.Tasks.Task<JobResult> ExpandVirtualHardDiskAsync(string server, string vhdPath, ulong sizeGB) {
            object[] results = await InvokeTaskAsync("ExpandVirtualHardDisk", new object[] {
                        server,
                        vhdPath,
                        sizeGB});
            return ((JobResult)(results[0]));
        }
        
        /// <remarks/>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
        public async System.Threading.Tasks.Task<JobResult> ConvertVirtualHardDiskAsync(string server, string sourcePath, string destinationPath, VirtualHardDiskType diskType) {
            object[] results = await InvokeTaskAsync("ConvertVirtualHardDisk", new object[] {
                        server,
                        sourcePath,
                        destinationPath,
                        diskType});
            return ((JobResult)(results[0]));
        }
        
        /// <remarks/>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
        public async System.Threading.Tasks.Task DeleteRemoteFileAsync(string server, string path) {
            await InvokeTaskAsync("DeleteRemoteFile", new object[] {
                        server,
                        path});
        }
        
        /// <remarks/>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
        public async System.Threading.Tasks.Task ExpandDiskVolumeAsync(string server, string diskAddress, string volumeName) {
            await InvokeTaskAsync("ExpandDiskVolume", new object[] {
                        server,
                        diskAddress,
                        volumeName});
        }
        
        /// <remarks/>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
        public async System.Threading.Tasks.Task<string> ReadRemoteFileAsync(string server, string path) {
            object[] results = await InvokeTaskAsync("ReadRemoteFile", new object[] {
                        server,
                        path});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
        public async System.Threading.Tasks.Task WriteRemoteFileAsync(string server, string path, string content) {
            await InvokeTaskAsync("WriteRemoteFile", new object[] {
                        server,
                        path,
                        content});
        }
    }
}
