namespace TalleRex.EnterpriseServer
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Web.Services;
    using System.Xml.Serialization;
    using global::TalleRex.Providers;
    using global::TalleRex.Providers.Common;
	using global::TalleRex.Providers.Virtualization;


    // 
    // Hyper-V2016
    //

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Web.Services.WebServiceBindingAttribute(Name = "esVirtualizationServer2016Soap", Namespace = "http://elvilio/TalleRex/enterpriseserver")]
    [TalleRex.Core.Web.SecurityPolicy("ServerPolicy")]
    [System.ComponentModel.ToolboxItem(false)]
    public partial class esVirtualizationServer2016 : TalleRex.Core.Web.ServiceProxy, IesVirtualizationServer2016Contract
    {
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> ChangeAdministratorPasswordAsync(int itemId, string password)
        {
            System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Common.ResultObject> ___taskCompletion = new System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Common.ResultObject>();
            try
            {
                this.InvokeAsync("ChangeAdministratorPassword", new object[] {
                        itemId,
                        password}, this.ChangeAdministratorPasswordOperationCompleted, ___taskCompletion);
            }
            catch (System.Exception ___ex)
            {
                ___taskCompletion.SetException(___ex);
            }
            return ___taskCompletion.Task;
        }

        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.Virtualization.VirtualMachine> GetVirtualMachineConfigurationDetailsAsync(int itemId)
        {
            System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Virtualization.VirtualMachine> ___taskCompletion = new System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Virtualization.VirtualMachine>();
            try
            {
                this.InvokeAsync("GetVirtualMachineConfigurationDetails", new object[] {
                        itemId}, this.GetVirtualMachineConfigurationDetailsOperationCompleted, ___taskCompletion);
            }
            catch (System.Exception ___ex)
            {
                ___taskCompletion.SetException(___ex);
            }
            return ___taskCompletion.Task;
        }

        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> UpdateVirtualMachineConfigurationAsync(int itemId, int cpuCores, int ramMB, int hddGB, int hddIOPSmin, int hddIOPSmax, int snapshots, bool dvdInstalled, bool bootFromCD, bool numLock, TalleRex.Providers.Virtualization.VirtualMachine otherSettings)
        {
            System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Common.ResultObject> ___taskCompletion = new System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Common.ResultObject>();
            try
            {
                this.InvokeAsync("UpdateVirtualMachineConfiguration", new object[] {
                        itemId,
                        cpuCores,
                        ramMB,
                        hddGB,
                        hddIOPSmin,
                        hddIOPSmax,
                        snapshots,
                        dvdInstalled,
                        bootFromCD,
                        numLock,
                        otherSettings}, this.UpdateVirtualMachineConfigurationOperationCompleted, ___taskCompletion);
            }
            catch (System.Exception ___ex)
            {
                ___taskCompletion.SetException(___ex);
            }
            return ___taskCompletion.Task;
        }

        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.Virtualization.LibraryItem> GetInsertedDvdDiskAsync(int itemId)
        {
            System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Virtualization.LibraryItem> ___taskCompletion = new System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Virtualization.LibraryItem>();
            try
            {
                this.InvokeAsync("GetInsertedDvdDisk", new object[] {
                        itemId}, this.GetInsertedDvdDiskOperationCompleted, ___taskCompletion);
            }
            catch (System.Exception ___ex)
            {
                ___taskCompletion.SetException(___ex);
            }
            return ___taskCompletion.Task;
        }

        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.Virtualization.LibraryItem[]> GetLibraryDisksAsync(int itemId)
        {
            System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Virtualization.LibraryItem[]> ___taskCompletion = new System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Virtualization.LibraryItem[]>();
            try
            {
                this.InvokeAsync("GetLibraryDisks", new object[] {
                        itemId}, this.GetLibraryDisksOperationCompleted, ___taskCompletion);
            }
            catch (System.Exception ___ex)
            {
                ___taskCompletion.SetException(___ex);
            }
            return ___taskCompletion.Task;
        }

        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> InsertDvdDiskAsync(int itemId, string isoPath)
        {
            System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Common.ResultObject> ___taskCompletion = new System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Common.ResultObject>();
            try
            {
                this.InvokeAsync("InsertDvdDisk", new object[] {
                        itemId,
                        isoPath}, this.InsertDvdDiskOperationCompleted, ___taskCompletion);
            }
            catch (System.Exception ___ex)
            {
                ___taskCompletion.SetException(___ex);
            }
            return ___taskCompletion.Task;
        }

        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> EjectDvdDiskAsync(int itemId)
        {
            System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Common.ResultObject> ___taskCompletion = new System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Common.ResultObject>();
            try
            {
                this.InvokeAsync("EjectDvdDisk", new object[] {
                        itemId}, this.EjectDvdDiskOperationCompleted, ___taskCompletion);
            }
            catch (System.Exception ___ex)
            {
                ___taskCompletion.SetException(___ex);
            }
            return ___taskCompletion.Task;
        }

        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.Virtualization.VirtualMachineSnapshot[]> GetVirtualMachineSnapshotsAsync(int itemId)
        {
            System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Virtualization.VirtualMachineSnapshot[]> ___taskCompletion = new System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Virtualization.VirtualMachineSnapshot[]>();
            try
            {
                this.InvokeAsync("GetVirtualMachineSnapshots", new object[] {
                        itemId}, this.GetVirtualMachineSnapshotsOperationCompleted, ___taskCompletion);
            }
            catch (System.Exception ___ex)
            {
                ___taskCompletion.SetException(___ex);
            }
            return ___taskCompletion.Task;
        }

        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.Virtualization.VirtualMachineSnapshot> GetSnapshotAsync(int itemId, string snaphostId)
        {
            System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Virtualization.VirtualMachineSnapshot> ___taskCompletion = new System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Virtualization.VirtualMachineSnapshot>();
            try
            {
                this.InvokeAsync("GetSnapshot", new object[] {
                        itemId,
                        snaphostId}, this.GetSnapshotOperationCompleted, ___taskCompletion);
            }
            catch (System.Exception ___ex)
            {
                ___taskCompletion.SetException(___ex);
            }
            return ___taskCompletion.Task;
        }

        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> CreateSnapshotAsync(int itemId)
        {
            System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Common.ResultObject> ___taskCompletion = new System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Common.ResultObject>();
            try
            {
                this.InvokeAsync("CreateSnapshot", new object[] {
                        itemId}, this.CreateSnapshotOperationCompleted, ___taskCompletion);
            }
            catch (System.Exception ___ex)
            {
                ___taskCompletion.SetException(___ex);
            }
            return ___taskCompletion.Task;
        }

        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> ApplySnapshotAsync(int itemId, string snapshotId)
        {
            System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Common.ResultObject> ___taskCompletion = new System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Common.ResultObject>();
            try
            {
                this.InvokeAsync("ApplySnapshot", new object[] {
                        itemId,
                        snapshotId}, this.ApplySnapshotOperationCompleted, ___taskCompletion);
            }
            catch (System.Exception ___ex)
            {
                ___taskCompletion.SetException(___ex);
            }
            return ___taskCompletion.Task;
        }

        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> RenameSnapshotAsync(int itemId, string snapshotId, string newName)
        {
            System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Common.ResultObject> ___taskCompletion = new System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Common.ResultObject>();
            try
            {
                this.InvokeAsync("RenameSnapshot", new object[] {
                        itemId,
                        snapshotId,
                        newName}, this.RenameSnapshotOperationCompleted, ___taskCompletion);
            }
            catch (System.Exception ___ex)
            {
                ___taskCompletion.SetException(___ex);
            }
            return ___taskCompletion.Task;
        }

        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> DeleteSnapshotAsync(int itemId, string snapshotId)
        {
            System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Common.ResultObject> ___taskCompletion = new System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Common.ResultObject>();
            try
            {
                this.InvokeAsync("DeleteSnapshot", new object[] {
                        itemId,
                        snapshotId}, this.DeleteSnapshotOperationCompleted, ___taskCompletion);
            }
            catch (System.Exception ___ex)
            {
                ___taskCompletion.SetException(___ex);
            }
            return ___taskCompletion.Task;
        }

        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> DeleteSnapshotSubtreeAsync(int itemId, string snapshotId)
        {
            System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Common.ResultObject> ___taskCompletion = new System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Common.ResultObject>();
            try
            {
                this.InvokeAsync("DeleteSnapshotSubtree", new object[] {
                        itemId,
                        snapshotId}, this.DeleteSnapshotSubtreeOperationCompleted, ___taskCompletion);
            }
            catch (System.Exception ___ex)
            {
                ___taskCompletion.SetException(___ex);
            }
            return ___taskCompletion.Task;
        }

        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [return: System.Xml.Serialization.XmlElementAttribute(DataType = "base64Binary")]
        public System.Threading.Tasks.Task<byte[]> GetSnapshotThumbnailAsync(int itemId, string snapshotId, TalleRex.Providers.Virtualization.ThumbnailSize size)
    {
        System.Threading.Tasks.TaskCompletionSource<byte[]> ___taskCompletion = new System.Threading.Tasks.TaskCompletionSource<byte[]>();
            try
            {
                this.InvokeAsync("GetSnapshotThumbnail", new object[] {
                        itemId,
                        snapshotId,
                        size}, this.GetSnapshotThumbnailOperationCompleted, ___taskCompletion);
            }
            catch (System.Exception ___ex)
            {
                ___taskCompletion.SetException(___ex);
            }
            return ___taskCompletion.Task;
        }

        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<NetworkAdapterDetails> GetExternalNetworkAdapterDetailsAsync(int itemId)
        {
            System.Threading.Tasks.TaskCompletionSource<NetworkAdapterDetails> ___taskCompletion = new System.Threading.Tasks.TaskCompletionSource<NetworkAdapterDetails>();
            try
            {
                this.InvokeAsync("GetExternalNetworkAdapterDetails", new object[] {
                        itemId}, this.GetExternalNetworkAdapterDetailsOperationCompleted, ___taskCompletion);
            }
            catch (System.Exception ___ex)
            {
                ___taskCompletion.SetException(___ex);
            }
            return ___taskCompletion.Task;
        }

        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> AddVirtualMachineExternalIPAddressesAsync(int itemId, bool selectRandom, int addressesNumber, int[] addressId)
        {
            System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Common.ResultObject> ___taskCompletion = new System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Common.ResultObject>();
            try
            {
                this.InvokeAsync("AddVirtualMachineExternalIPAddresses", new object[] {
                        itemId,
                        selectRandom,
                        addressesNumber,
                        addressId}, this.AddVirtualMachineExternalIPAddressesOperationCompleted, ___taskCompletion);
            }
            catch (System.Exception ___ex)
            {
                ___taskCompletion.SetException(___ex);
            }
            return ___taskCompletion.Task;
        }

        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> SetVirtualMachinePrimaryExternalIPAddressAsync(int itemId, int addressId)
        {
            System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Common.ResultObject> ___taskCompletion = new System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Common.ResultObject>();
            try
            {
                this.InvokeAsync("SetVirtualMachinePrimaryExternalIPAddress", new object[] {
                        itemId,
                        addressId}, this.SetVirtualMachinePrimaryExternalIPAddressOperationCompleted, ___taskCompletion);
            }
            catch (System.Exception ___ex)
            {
                ___taskCompletion.SetException(___ex);
            }
            return ___taskCompletion.Task;
        }

        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> DeleteVirtualMachineExternalIPAddressesAsync(int itemId, int[] addressId)
        {
            System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Common.ResultObject> ___taskCompletion = new System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Common.ResultObject>();
            try
            {
                this.InvokeAsync("DeleteVirtualMachineExternalIPAddresses", new object[] {
                        itemId,
                        addressId}, this.DeleteVirtualMachineExternalIPAddressesOperationCompleted, ___taskCompletion);
            }
            catch (System.Exception ___ex)
            {
                ___taskCompletion.SetException(___ex);
            }
            return ___taskCompletion.Task;
        }

        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<NetworkAdapterDetails> GetPrivateNetworkAdapterDetailsAsync(int itemId)
        {
            System.Threading.Tasks.TaskCompletionSource<NetworkAdapterDetails> ___taskCompletion = new System.Threading.Tasks.TaskCompletionSource<NetworkAdapterDetails>();
            try
            {
                this.InvokeAsync("GetPrivateNetworkAdapterDetails", new object[] {
                        itemId}, this.GetPrivateNetworkAdapterDetailsOperationCompleted, ___taskCompletion);
            }
            catch (System.Exception ___ex)
            {
                ___taskCompletion.SetException(___ex);
            }
            return ___taskCompletion.Task;
        }

        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> AddVirtualMachinePrivateIPAddressesAsync(int itemId, bool selectRandom, int addressesNumber, string[] addresses)
        {
            System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Common.ResultObject> ___taskCompletion = new System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Common.ResultObject>();
            try
            {
                this.InvokeAsync("AddVirtualMachinePrivateIPAddresses", new object[] {
                        itemId,
                        selectRandom,
                        addressesNumber,
                        addresses}, this.AddVirtualMachinePrivateIPAddressesOperationCompleted, ___taskCompletion);
            }
            catch (System.Exception ___ex)
            {
                ___taskCompletion.SetException(___ex);
            }
            return ___taskCompletion.Task;
        }

        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> SetVirtualMachinePrimaryPrivateIPAddressAsync(int itemId, int addressId)
        {
            System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Common.ResultObject> ___taskCompletion = new System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Common.ResultObject>();
            try
            {
                this.InvokeAsync("SetVirtualMachinePrimaryPrivateIPAddress", new object[] {
                        itemId,
                        addressId}, this.SetVirtualMachinePrimaryPrivateIPAddressOperationCompleted, ___taskCompletion);
            }
            catch (System.Exception ___ex)
            {
                ___taskCompletion.SetException(___ex);
            }
            return ___taskCompletion.Task;
        }

        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> DeleteVirtualMachinePrivateIPAddressesAsync(int itemId, int[] addressId)
        {
            System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Common.ResultObject> ___taskCompletion = new System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Common.ResultObject>();
            try
            {
                this.InvokeAsync("DeleteVirtualMachinePrivateIPAddresses", new object[] {
                        itemId,
                        addressId}, this.DeleteVirtualMachinePrivateIPAddressesOperationCompleted, ___taskCompletion);
            }
            catch (System.Exception ___ex)
            {
                ___taskCompletion.SetException(___ex);
            }
            return ___taskCompletion.Task;
        }

        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<VirtualMachinePermission[]> GetVirtualMachinePermissionsAsync(int itemId)
        {
            System.Threading.Tasks.TaskCompletionSource<VirtualMachinePermission[]> ___taskCompletion = new System.Threading.Tasks.TaskCompletionSource<VirtualMachinePermission[]>();
            try
            {
                this.InvokeAsync("GetVirtualMachinePermissions", new object[] {
                        itemId}, this.GetVirtualMachinePermissionsOperationCompleted, ___taskCompletion);
            }
            catch (System.Exception ___ex)
            {
                ___taskCompletion.SetException(___ex);
            }
            return ___taskCompletion.Task;
        }

        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<int> UpdateVirtualMachineUserPermissionsAsync(int itemId, VirtualMachinePermission[] permissions)
        {
            System.Threading.Tasks.TaskCompletionSource<int> ___taskCompletion = new System.Threading.Tasks.TaskCompletionSource<int>();
            try
            {
                this.InvokeAsync("UpdateVirtualMachineUserPermissions", new object[] {
                        itemId,
                        permissions}, this.UpdateVirtualMachineUserPermissionsOperationCompleted, ___taskCompletion);
            }
            catch (System.Exception ___ex)
            {
                ___taskCompletion.SetException(___ex);
            }
            return ___taskCompletion.Task;
        }

        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.Virtualization.VirtualSwitch[]> GetExternalSwitchesAsync(int serviceId, string computerName)
        {
            System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Virtualization.VirtualSwitch[]> ___taskCompletion = new System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Virtualization.VirtualSwitch[]>();
            try
            {
                this.InvokeAsync("GetExternalSwitches", new object[] {
                        serviceId,
                        computerName}, this.GetExternalSwitchesOperationCompleted, ___taskCompletion);
            }
            catch (System.Exception ___ex)
            {
                ___taskCompletion.SetException(___ex);
            }
            return ___taskCompletion.Task;
        }

        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> DeleteVirtualMachineAsync(int itemId, bool saveFiles, bool exportVps, string exportPath)
        {
            System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Common.ResultObject> ___taskCompletion = new System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Common.ResultObject>();
            try
            {
                this.InvokeAsync("DeleteVirtualMachine", new object[] {
                        itemId,
                        saveFiles,
                        exportVps,
                        exportPath}, this.DeleteVirtualMachineOperationCompleted, ___taskCompletion);
            }
            catch (System.Exception ___ex)
            {
                ___taskCompletion.SetException(___ex);
            }
            return ___taskCompletion.Task;
        }

        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<int> ReinstallVirtualMachineAsync(int itemId, string adminPassword, bool preserveVirtualDiskFiles, bool saveVirtualDisk, bool exportVps, string exportPath)
        {
            System.Threading.Tasks.TaskCompletionSource<int> ___taskCompletion = new System.Threading.Tasks.TaskCompletionSource<int>();
            try
            {
                this.InvokeAsync("ReinstallVirtualMachine", new object[] {
                        itemId,
                        adminPassword,
                        preserveVirtualDiskFiles,
                        saveVirtualDisk,
                        exportVps,
                        exportPath}, this.ReinstallVirtualMachineOperationCompleted, ___taskCompletion);
            }
            catch (System.Exception ___ex)
            {
                ___taskCompletion.SetException(___ex);
            }
            return ___taskCompletion.Task;
        }

        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<string> GetVirtualMachineSummaryTextAsync(int itemId)
        {
            System.Threading.Tasks.TaskCompletionSource<string> ___taskCompletion = new System.Threading.Tasks.TaskCompletionSource<string>();
            try
            {
                this.InvokeAsync("GetVirtualMachineSummaryText", new object[] {
                        itemId}, this.GetVirtualMachineSummaryTextOperationCompleted, ___taskCompletion);
            }
            catch (System.Exception ___ex)
            {
                ___taskCompletion.SetException(___ex);
            }
            return ___taskCompletion.Task;
        }

        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> SendVirtualMachineSummaryLetterAsync(int itemId, string to, string bcc)
        {
            System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Common.ResultObject> ___taskCompletion = new System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Common.ResultObject>();
            try
            {
                this.InvokeAsync("SendVirtualMachineSummaryLetter", new object[] {
                        itemId,
                        to,
                        bcc}, this.SendVirtualMachineSummaryLetterOperationCompleted, ___taskCompletion);
            }
            catch (System.Exception ___ex)
            {
                ___taskCompletion.SetException(___ex);
            }
            return ___taskCompletion.Task;
        }

        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.Virtualization.CertificateInfo[]> GetCertificatesAsync(int serviceId, string remoteServer)
        {
            System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Virtualization.CertificateInfo[]> ___taskCompletion = new System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Virtualization.CertificateInfo[]>();
            try
            {
                this.InvokeAsync("GetCertificates", new object[] {
                        serviceId,
                        remoteServer}, this.GetCertificatesOperationCompleted, ___taskCompletion);
            }
            catch (System.Exception ___ex)
            {
                ___taskCompletion.SetException(___ex);
            }
            return ___taskCompletion.Task;
        }

        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> SetReplicaServerAsync(int serviceId, string remoteServer, string thumbprint, string storagePath)
        {
            System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Common.ResultObject> ___taskCompletion = new System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Common.ResultObject>();
            try
            {
                this.InvokeAsync("SetReplicaServer", new object[] {
                        serviceId,
                        remoteServer,
                        thumbprint,
                        storagePath}, this.SetReplicaServerOperationCompleted, ___taskCompletion);
            }
            catch (System.Exception ___ex)
            {
                ___taskCompletion.SetException(___ex);
            }
            return ___taskCompletion.Task;
        }

        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> UnsetReplicaServerAsync(int serviceId, string remoteServer)
        {
            System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Common.ResultObject> ___taskCompletion = new System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Common.ResultObject>();
            try
            {
                this.InvokeAsync("UnsetReplicaServer", new object[] {
                        serviceId,
                        remoteServer}, this.UnsetReplicaServerOperationCompleted, ___taskCompletion);
            }
            catch (System.Exception ___ex)
            {
                ___taskCompletion.SetException(___ex);
            }
            return ___taskCompletion.Task;
        }

        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.Virtualization.ReplicationServerInfo> GetReplicaServerAsync(int serviceId, string remoteServer)
        {
            System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Virtualization.ReplicationServerInfo> ___taskCompletion = new System.Threading.Tasks.TaskCompletionSource<TalleRex.Providers.Virtualization.ReplicationServerInfo>();
            try
            {
                this.InvokeAsync("GetReplicaServer", new object[] {
                        serviceId,
                        remoteServer}, this.GetReplicaServerOperationCompleted, ___taskCompletion);
            }
            catch (System.Exception ___ex)
            {
                ___taskCompletion.SetException(___ex);
            }
            return ___taskCompletion.Task;
        }
    }
}

#pragma warning restore 1591
