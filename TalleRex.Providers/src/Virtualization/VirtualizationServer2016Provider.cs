#pragma warning disable 1591

namespace TalleRex.Providers.Virtualization
{
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    public partial class VirtualizationServer2016 : TalleRex.Core.Web.HostingServiceProviderWebServiceProxy, IVirtualizationServer2016Contract {
        #region operation RenameSnapshot
        public async System.Threading.Tasks.Task<JobResult> RenameSnapshotAsync(string vmId, string snapshotId, string name) {
            // The operation name string and the argument order are what identify the call, so
            // renaming a method or reordering its parameters in C# leaves the request unchanged,
            // while editing this string or the array order changes it.
            object[] results = await this.InvokeTaskAsync("RenameSnapshot", new object[] {
                        vmId,
                        snapshotId,
                        name});
            // Only the first returned element is read. An empty array throws
            // IndexOutOfRangeException, and an element of another type throws
            // InvalidCastException, instead of yielding a default.
            return ((JobResult)(results[0]));
        }
        #endregion

        #region operation ApplySnapshot
        /// <summary>
        /// Same shape as RenameSnapshotAsync, with the new name dropped, so the array holds two
        /// elements.
        /// </summary>
        public async System.Threading.Tasks.Task<JobResult> ApplySnapshotAsync(string vmId, string snapshotId) {
            object[] results = await this.InvokeTaskAsync("ApplySnapshot", new object[] {
                        vmId,
                        snapshotId});
            return ((JobResult)(results[0]));
        }
        #endregion

        #region operation DeleteSnapshot
        public async System.Threading.Tasks.Task<JobResult> DeleteSnapshotAsync(string vmId, string snapshotId) {
            object[] results = await this.InvokeTaskAsync("DeleteSnapshot", new object[] {
                        vmId,
                        snapshotId});
            return ((JobResult)(results[0]));
        }
        #endregion

        #region operation DeleteSnapshotSubtree
        /// <summary>
        /// Differs from DeleteSnapshotAsync only in the operation name sent. The two arguments are
        /// identical.
        /// </summary>
        public async System.Threading.Tasks.Task<JobResult> DeleteSnapshotSubtreeAsync(string vmId, string snapshotId) {
            object[] results = await this.InvokeTaskAsync("DeleteSnapshotSubtree", new object[] {
                        vmId,
                        snapshotId});
            return ((JobResult)(results[0]));
        }
        #endregion

        #region operation GetSnapshotThumbnailImage
        /// <summary>
        /// The size value is placed in the array as is, boxed if it is a value type, after the two
        /// identifiers.
        /// </summary>
        public async System.Threading.Tasks.Task<byte[]> GetSnapshotThumbnailImageAsync(string vmId, string snapshotId, ThumbnailSize size) {
            object[] results = await this.InvokeTaskAsync("GetSnapshotThumbnailImage", new object[] {
                        vmId,
                        snapshotId,
                        size});
            // A reference-type cast, so a null first element comes back as null rather than
            // throwing.
            return ((byte[])(results[0]));
        }
        #endregion

        #region operation GetKvpExchangeData
        public async System.Threading.Tasks.Task<KvpExchangeDataItem[]> GetKvpExchangeDataAsync(string vmId) {
            object[] results = await this.InvokeTaskAsync("GetKvpExchangeData", new object[] {
                        vmId});
            return ((KvpExchangeDataItem[])(results[0]));
        }
        #endregion

        #region operation GetExternalSwitches
        /// <summary>
        /// Takes one string like GetSwitchesAsync and sends a one-element array under a different
        /// operation name.
        /// </summary>
        public async System.Threading.Tasks.Task<VirtualSwitch[]> GetExternalSwitchesAsync(string computerName) {
            object[] results = await this.InvokeTaskAsync("GetExternalSwitches", new object[] {
                        computerName});
            return ((VirtualSwitch[])(results[0]));
        }
        #endregion

        #region operation GetSwitches
        public async System.Threading.Tasks.Task<VirtualSwitch[]> GetSwitchesAsync(string server) {
            object[] results = await this.InvokeTaskAsync("GetSwitches", new object[] {
                        server});
            return ((VirtualSwitch[])(results[0]));
        }
        #endregion

        #region operation SwitchExists
        public async System.Threading.Tasks.Task<bool> SwitchExistsAsync(string server, string switchId) {
            object[] results = await this.InvokeTaskAsync("SwitchExists", new object[] {
                        server,
                        switchId});
            // This unboxing cast needs a boxed bool in results[0]. A null element throws
            // NullReferenceException here instead of reading as false.
            return ((bool)(results[0]));
        }
        #endregion

        #region operation CreateSwitch
        public async System.Threading.Tasks.Task<VirtualSwitch> CreateSwitchAsync(string server, string name) {
            object[] results = await this.InvokeTaskAsync("CreateSwitch", new object[] {
                        server,
                        name});
            return ((VirtualSwitch)(results[0]));
        }
        #endregion

        #region operation DeleteSwitch
        /// <summary>
        /// The returned element is cast straight to ReturnCode, so it must already be that type.
        /// </summary>
        public async System.Threading.Tasks.Task<ReturnCode> DeleteSwitchAsync(string server, string switchId) {
            object[] results = await this.InvokeTaskAsync("DeleteSwitch", new object[] {
                        server,
                        switchId});
            return ((ReturnCode)(results[0]));
        }
        #endregion

        #region operation GetInsertedDVD
        /// <summary>
        /// A string cast, so a null first element is returned unchanged to the caller.
        /// </summary>
        public async System.Threading.Tasks.Task<string> GetInsertedDVDAsync(string vmId) {
            object[] results = await this.InvokeTaskAsync("GetInsertedDVD", new object[] {
                        vmId});
            return ((string)(results[0]));
        }
        #endregion

        #region operation InsertDVD
        /// <summary>
        /// isoPath is forwarded untouched as the second argument. Nothing here checks it for null
        /// or empty.
        /// </summary>
        public async System.Threading.Tasks.Task<JobResult> InsertDVDAsync(string vmId, string isoPath) {
            object[] results = await this.InvokeTaskAsync("InsertDVD", new object[] {
                        vmId,
                        isoPath});
            return ((JobResult)(results[0]));
        }
        #endregion

        #region operation EjectDVD
        public async System.Threading.Tasks.Task<JobResult> EjectDVDAsync(string vmId) {
            object[] results = await this.InvokeTaskAsync("EjectDVD", new object[] {
                        vmId});
            // Same one-argument pattern as GetInsertedDVDAsync, but the first element is cast to
            // JobResult.
            return ((JobResult)(results[0]));
        }
        #endregion
    }
}

#pragma warning restore 1591
