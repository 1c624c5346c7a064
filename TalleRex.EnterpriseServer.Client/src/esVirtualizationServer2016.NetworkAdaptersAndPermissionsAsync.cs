namespace TalleRex.EnterpriseServer {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    using System.ServiceModel;
    using System.Threading.Tasks;
    using System.ServiceModel.Channels;
    using TalleRex.Core.Web;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Web.Services.WebServiceBindingAttribute(Name="esVirtualizationServer2016Soap", Namespace="http://smbsaas/TalleRex/enterpriseserver")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.ToolboxItem(false)]
    [SecurityPolicyAttribute("ServerPolicy")]
    public partial class esVirtualizationServer2016 : TalleRex.Core.Web.ServiceProxy, IesVirtualizationServer2016Contract {
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async Task<TalleRex.Providers.Common.ResultObject> DeleteSnapshotAsync(int itemId, string snapshotId) {
            object[] results = await this.InvokeTaskAsync("DeleteSnapshot", new object[] {
                        itemId,
                        snapshotId});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async Task<TalleRex.Providers.Common.ResultObject> DeleteSnapshotSubtreeAsync(int itemId, string snapshotId) {
            object[] results = await this.InvokeTaskAsync("DeleteSnapshotSubtree", new object[] {
                        itemId,
                        snapshotId});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async Task<byte[]> GetSnapshotThumbnailAsync(int itemId, string snapshotId, TalleRex.Providers.Virtualization.ThumbnailSize size) {
            object[] results = await this.InvokeTaskAsync("GetSnapshotThumbnail", new object[] {
                        itemId,
                        snapshotId,
                        size});
            return ((byte[])(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async Task<NetworkAdapterDetails> GetExternalNetworkAdapterDetailsAsync(int itemId) {
            object[] results = await this.InvokeTaskAsync("GetExternalNetworkAdapterDetails", new object[] {
                        itemId});
            return ((NetworkAdapterDetails)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async Task<TalleRex.Providers.Common.ResultObject> AddVirtualMachineExternalIPAddressesAsync(int itemId, bool selectRandom, int addressesNumber, int[] addressId) {
            object[] results = await this.InvokeTaskAsync("AddVirtualMachineExternalIPAddresses", new object[] {
                        itemId,
                        selectRandom,
                        addressesNumber,
                        addressId});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async Task<TalleRex.Providers.Common.ResultObject> SetVirtualMachinePrimaryExternalIPAddressAsync(int itemId, int addressId) {
            object[] results = await this.InvokeTaskAsync("SetVirtualMachinePrimaryExternalIPAddress", new object[] {
                        itemId,
                        addressId});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async Task<TalleRex.Providers.Common.ResultObject> DeleteVirtualMachineExternalIPAddressesAsync(int itemId, int[] addressId) {
            object[] results = await this.InvokeTaskAsync("DeleteVirtualMachineExternalIPAddresses", new object[] {
                        itemId,
                        addressId});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async Task<NetworkAdapterDetails> GetPrivateNetworkAdapterDetailsAsync(int itemId) {
            object[] results = await this.InvokeTaskAsync("GetPrivateNetworkAdapterDetails", new object[] {
                        itemId});
            return ((NetworkAdapterDetails)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async Task<TalleRex.Providers.Common.ResultObject> AddVirtualMachinePrivateIPAddressesAsync(int itemId, bool selectRandom, int addressesNumber, string[] addresses) {
            object[] results = await this.InvokeTaskAsync("AddVirtualMachinePrivateIPAddresses", new object[] {
                        itemId,
                        selectRandom,
                        addressesNumber,
                        addresses});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async Task<TalleRex.Providers.Common.ResultObject> SetVirtualMachinePrimaryPrivateIPAddressAsync(int itemId, int addressId) {
            object[] results = await this.InvokeTaskAsync("SetVirtualMachinePrimaryPrivateIPAddress", new object[] {
                        itemId,
                        addressId});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async Task<TalleRex.Providers.Common.ResultObject> DeleteVirtualMachinePrivateIPAddressesAsync(int itemId, int[] addressId) {
            object[] results = await this.InvokeTaskAsync("DeleteVirtualMachinePrivateIPAddresses", new object[] {
                        itemId,
                        addressId});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async Task<VirtualMachinePermission[]> GetVirtualMachinePermissionsAsync(int itemId) {
            object[] results = await this.InvokeTaskAsync("GetVirtualMachinePermissions", new object[] {
                        itemId});
            return ((VirtualMachinePermission[])(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async Task<int> UpdateVirtualMachineUserPermissionsAsync(int itemId, VirtualMachinePermission[] permissions) {
            object[] results = await this.InvokeTaskAsync("UpdateVirtualMachineUserPermissions", new object[] {
                        itemId,
                        permissions});
            return ((int)(results[0]));
        }
    }
}
