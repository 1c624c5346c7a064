/*
 * Asynchronous client calls for a virtualization server's configuration, DVD drive and snapshot
 * operations, each forwarding to one remote operation through the inherited InvokeTaskAsync. Every
 * method packs its arguments into an object array in a fixed order, sends it with the operation
 * name as a string, awaits the reply and casts the first returned element to its own result type.
 * The methods keep no state of their own beyond the proxy they extend, and none of them needs
 * another to be called first.
 */
namespace TalleRex.EnterpriseServer {
    using System;
    using TalleRex.Core.Web;
    using System.ServiceModel;
    using System.Threading.Tasks;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using TalleRex.Providers.Common;
    using TalleRex.Providers.OS;
    using TalleRex.Providers.Virtualization;
    
    
    public partial class esVirtualizationServer2016 : TalleRex.Core.Web.ServiceProxy, IesVirtualizationServer2016Contract {
        
        public async Task<ResultObject> ChangeAdministratorPasswordAsync(int itemId, string password) {
            // Only the operation name string and the order of the array's elements go into the
            // call, not the C# parameter names, so reordering entries here sends values to the
            // wrong remote parameters.
            object[] results = await this.InvokeTaskAsync("ChangeAdministratorPassword", new object[] {
                        itemId,
                        password});
            // A null first element casts to a null ResultObject. An element of another type throws
            // InvalidCastException, and an empty results array throws IndexOutOfRangeException
            // before the cast runs.
            return ((ResultObject)(results[0]));
        }
        
        public async Task<VirtualMachine> GetVirtualMachineConfigurationDetailsAsync(int itemId) {
            object[] results = await this.InvokeTaskAsync("GetVirtualMachineConfigurationDetails", new object[] {
                        itemId});
            return ((VirtualMachine)(results[0]));
        }
        
        public async Task<ResultObject> UpdateVirtualMachineConfigurationAsync(int itemId, int cpuCores, int ramMB, int hddGB, int hddIOPSmin, int hddIOPSmax, int snapshots, bool dvdInstalled, bool bootFromCD, bool numLock, VirtualMachine otherSettings) {
            // Ten of the eleven values are ints or bools, so swapping two of them, such as ramMB
            // and hddGB, still compiles. For cpuCores 2 and ramMB 4096 the array starts itemId, 2,
            // 4096, and nothing but position tells those values apart.
            object[] results = await this.InvokeTaskAsync("UpdateVirtualMachineConfiguration", new object[] {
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
                        otherSettings});
            return ((ResultObject)(results[0]));
        }
        
        public async Task<LibraryItem> GetInsertedDvdDiskAsync(int itemId) {
            object[] results = await this.InvokeTaskAsync("GetInsertedDvdDisk", new object[] {
                        itemId});
            return ((LibraryItem)(results[0]));
        }
        
        public async Task<LibraryItem[]> GetLibraryDisksAsync(int itemId) {
            object[] results = await this.InvokeTaskAsync("GetLibraryDisks", new object[] {
                        itemId});
            // The whole disk list comes back as the single first element, so a null there yields a
            // null array rather than an empty one.
            return ((LibraryItem[])(results[0]));
        }
        
        public async Task<ResultObject> InsertDvdDiskAsync(int itemId, string isoPath) {
            object[] results = await this.InvokeTaskAsync("InsertDvdDisk", new object[] {
                        itemId,
                        isoPath});
            return ((ResultObject)(results[0]));
        }
        
        public async Task<ResultObject> EjectDvdDiskAsync(int itemId) {
            object[] results = await this.InvokeTaskAsync("EjectDvdDisk", new object[] {
                        itemId});
            return ((ResultObject)(results[0]));
        }
        
        public async Task<VirtualMachineSnapshot[]> GetVirtualMachineSnapshotsAsync(int itemId) {
            object[] results = await this.InvokeTaskAsync("GetVirtualMachineSnapshots", new object[] {
                        itemId});
            return ((VirtualMachineSnapshot[])(results[0]));
        }
        
        public async Task<VirtualMachineSnapshot> GetSnapshotAsync(int itemId, string snaphostId) {
            // The snapshot identifier goes second, after itemId, in the same order that
            // ApplySnapshot and RenameSnapshot use.
            object[] results = await this.InvokeTaskAsync("GetSnapshot", new object[] {
                        itemId,
                        snaphostId});
            return ((VirtualMachineSnapshot)(results[0]));
        }
        
        public async Task<ResultObject> CreateSnapshotAsync(int itemId) {
            object[] results = await this.InvokeTaskAsync("CreateSnapshot", new object[] {
                        itemId});
            return ((ResultObject)(results[0]));
        }
        
        public async Task<ResultObject> ApplySnapshotAsync(int itemId, string snapshotId) {
            object[] results = await this.InvokeTaskAsync("ApplySnapshot", new object[] {
                        itemId,
                        snapshotId});
            return ((ResultObject)(results[0]));
        }
        
        public async Task<ResultObject> RenameSnapshotAsync(int itemId, string snapshotId, string newName) {
            // newName goes third, after the snapshot identifier. Both are strings, so exchanging
            // them would still compile and would send the identifier as the new name.
            object[] results = await this.InvokeTaskAsync("RenameSnapshot", new object[] {
                        itemId,
                        snapshotId,
                        newName});
            return ((ResultObject)(results[0]));
        }
    }
}
