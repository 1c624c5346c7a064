/*
 * Async client calls for remote device operations, covering account mapping, device settings,
 * backup sync and backup reports. Every method packs its parameters into an object array in
 * declaration order and awaits the inherited InvokeTaskAsync with a fixed operation name. Methods
 * that return a value cast the first element of the returned array to the declared type. No state
 * is kept between calls, so they can run in any order.
 */
namespace TalleRex.EnterpriseServer {
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    public partial class esWindowsAgent : TalleRex.Core.Web.ServiceProxy , IesWindowsAgentContract {

        /// <remarks/>
        public async System.Threading.Tasks.Task MapRemoteAdUsersAsync(int deviceId, int remoteUserId, int localUserId) {
            // The array order (deviceId, remoteUserId, localUserId) follows the parameter order.
            // Any exception from InvokeTaskAsync reaches the caller through the awaited task.
            await this.InvokeTaskAsync("MapRemoteAdUsers", new object[] {
                        deviceId,
                        remoteUserId,
                        localUserId});
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task UnmapRemoteAdUsersAsync(int deviceId, int remoteUserId) {
            // Only the two ids are sent; there is no local user id when removing a mapping.
            await this.InvokeTaskAsync("UnmapRemoteAdUsers", new object[] {
                        deviceId,
                        remoteUserId});
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task SetDeviceSettingsAsync(int deviceId, TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceSettings settings) {
            await this.InvokeTaskAsync("SetDeviceSettings", new object[] {
                        deviceId,
                        settings});
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceSettings> GetDeviceSettingsWithPoliciesAsync(int deviceId) {
            // Settings are looked up by the integer device id here, while
            // GetDeviceSettingsByGuidAsync uses the Guid key.
            object[] results = await this.InvokeTaskAsync("GetDeviceSettingsWithPolicies", new object[] {
                        deviceId});
            // If the results array is empty, this index throws IndexOutOfRangeException. A null
            // first element casts to null, and any other type throws InvalidCastException.
            return ((TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceSettings)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task UpdateDeviceSettingsAdLastLoginResultAsync(System.Guid guid, bool result, string message) {
            // This call is keyed by device Guid rather than by int id. The message string goes
            // into the array unchanged, even when it is null.
            await this.InvokeTaskAsync("UpdateDeviceSettingsAdLastLoginResult", new object[] {
                        guid,
                        result,
                        message});
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task UpdateDeviceSettingsVeeamLastConnectResultAsync(System.Guid guid, bool result, string message) {
            // This has the same shape as the previous call, with the Guid, flag and message in
            // that order, under a different operation name.
            await this.InvokeTaskAsync("UpdateDeviceSettingsVeeamLastConnectResult", new object[] {
                        guid,
                        result,
                        message});
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceSettings> GetDeviceSettingsByGuidAsync(System.Guid guid) {
            object[] results = await this.InvokeTaskAsync("GetDeviceSettingsByGuid", new object[] {
                        guid});
            return ((TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceSettings)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task ForceFullBackupSyncAsync(int deviceId) {
            // Only the int id is sent; no package or Guid is passed here.
            await this.InvokeTaskAsync("ForceFullBackupSync", new object[] {
                        deviceId});
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task SyncBackupsAsync(System.Guid deviceGuid, TalleRex.EnterpriseServer.Base.WindowsAgent.BackupPackage package) {
            // The package object is placed in the array as is, next to the device Guid.
            await this.InvokeTaskAsync("SyncBackups", new object[] {
                        deviceGuid,
                        package});
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.WindowsAgent.BackupTimeMark> GetBackupTimeMarkAsync(System.Guid deviceGuid) {
            object[] results = await this.InvokeTaskAsync("GetBackupTimeMark", new object[] {
                        deviceGuid});
            // The cast throws InvalidCastException if the first element is not a BackupTimeMark.
            return ((TalleRex.EnterpriseServer.Base.WindowsAgent.BackupTimeMark)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<UserInfo[]> GetDeviceBackupUsersAsync() {
            // An empty array means the operation is called with no arguments.
            object[] results = await this.InvokeTaskAsync("GetDeviceBackupUsers", new object[0]);
            return ((UserInfo[])(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<System.Data.DataTable> GetDeviceBackupMetricsAsync(System.Nullable<int> userId) {
            // A userId without a value boxes to a null reference, so the array holds null rather
            // than a Nullable wrapper.
            object[] results = await this.InvokeTaskAsync("GetDeviceBackupMetrics", new object[] {
                        userId});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<System.Data.DataTable> GetDeviceBackupMetricDetailsAsync(System.Nullable<int> userId, TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportMetric metric) {
            // The userId follows the same null-boxing rule, and metric is the second element.
            object[] results = await this.InvokeTaskAsync("GetDeviceBackupMetricDetails", new object[] {
                        userId,
                        metric});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportPolicy> GetDeviceBackupReportPolicyAsync(System.Nullable<int> userId, System.DateTime date) {
            // The DateTime is boxed as the second element after the possibly-null userId.
            object[] results = await this.InvokeTaskAsync("GetDeviceBackupReportPolicy", new object[] {
                        userId,
                        date});
            return ((TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportPolicy)(results[0]));
        }
    }
}
