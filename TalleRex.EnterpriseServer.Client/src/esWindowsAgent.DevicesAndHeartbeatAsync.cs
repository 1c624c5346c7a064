/*
 * Asynchronous client calls to remote operations for device telemetry, device and device-user
 * lookup, device registration and heartbeats. Each method puts its parameters, in declaration
 * order, into an object array, awaits InvokeTaskAsync with the operation's name, and casts the
 * first element of the returned array to its own result type. This part of the class declares no
 * fields, so these methods share no state here and each call stands alone. The DebuggerStepThrough
 * attribute makes the debugger step over these wrappers.
 */
namespace TalleRex.EnterpriseServer {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using TalleRex.Core.Web;
    
    
    /// <remarks/>
    public partial class esWindowsAgent : ServiceProxy, IesWindowsAgentContract {
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.WindowsAgent.TelemetryInfo[]> GetTelemetryAsync(int deviceId, System.DateTime dateStart, System.DateTime dateEnd) {
            // The array carries no parameter names, so values can only be matched by position;
            // reordering the array or the parameters would send the two dates to each other's
            // slots without any compile error.
            object[] results = await this.InvokeTaskAsync("GetTelemetry", new object[] {
                        deviceId,
                        dateStart,
                        dateEnd});
            // Only the first element of the results is read. Casting a null element to an array
            // type succeeds, so a null reply comes back as a null array rather than an exception.
            return ((TalleRex.EnterpriseServer.Base.WindowsAgent.TelemetryInfo[])(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<string> GetGeoLocationApiKeyAsync() {
            // An empty array is passed for an operation that takes no parameters.
            object[] results = await this.InvokeTaskAsync("GetGeoLocationApiKey", new object[0]);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<bool> IsRemoteAdUserAsync(int accountId) {
            object[] results = await this.InvokeTaskAsync("IsRemoteAdUser", new object[] {
                        accountId});
            // Unboxing to bool throws NullReferenceException if results[0] is null, and
            // InvalidCastException if it holds another type, unlike the reference-type casts,
            // which pass null through.
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<string> GetDownloadAgentUrlAsync() {
            object[] results = await this.InvokeTaskAsync("GetDownloadAgentUrl", new object[0]);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<DeviceInfo> GetDeviceAsync(System.Guid guid, bool withInfo) {
            // guid comes before withInfo, mirroring the parameter list.
            object[] results = await this.InvokeTaskAsync("GetDevice", new object[] {
                        guid,
                        withInfo});
            return ((DeviceInfo)(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<DeviceInfo[]> GetDevicesByAccountIdAsync(int accountId) {
            object[] results = await this.InvokeTaskAsync("GetDevicesByAccountId", new object[] {
                        accountId});
            return ((DeviceInfo[])(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<DeviceInfo> GetDeviceByIdAsync(int id, bool withInfo) {
            // Same shape as GetDevice, but the device is picked by its integer id instead of its
            // Guid.
            object[] results = await this.InvokeTaskAsync("GetDeviceById", new object[] {
                        id,
                        withInfo});
            return ((DeviceInfo)(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<DevicesPaged> GetDevicesPagedAsync(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool deleted, int organizationLocationId, System.Nullable<int> settingId) {
            // All nine values must stay in this exact order. Several are ints or strings sitting
            // side by side, so a swap still compiles. A settingId with no value is boxed as a null
            // reference in the array.
            object[] results = await this.InvokeTaskAsync("GetDevicesPaged", new object[] {
                        itemId,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        maximumRows,
                        deleted,
                        organizationLocationId,
                        settingId});
            return ((DevicesPaged)(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<DeviceUserInfo> GetDeviceUserAsync(System.Guid deviceUserGuid) {
            object[] results = await this.InvokeTaskAsync("GetDeviceUser", new object[] {
                        deviceUserGuid});
            return ((DeviceUserInfo)(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<DeviceUserInfo[]> GetDeviceUsersAsync(int deviceId, int itemId) {
            object[] results = await this.InvokeTaskAsync("GetDeviceUsers", new object[] {
                        deviceId,
                        itemId});
            return ((DeviceUserInfo[])(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<int> RegisterDeviceAsync(System.Guid userGuid, System.Guid deviceGuid, TalleRex.Providers.WinAgent.DeviceType deviceType, string userName, string deviceName, int itemId, int accountId, bool needAzureIoT, bool firstHeartbeat, System.Nullable<int> settingId) {
            // needAzureIoT and firstHeartbeat are adjacent bools, and itemId and accountId are
            // adjacent ints, so swapping either pair compiles but sends each value in the other's
            // position. A null settingId becomes a null array element.
            object[] results = await this.InvokeTaskAsync("RegisterDevice", new object[] {
                        userGuid,
                        deviceGuid,
                        deviceType,
                        userName,
                        deviceName,
                        itemId,
                        accountId,
                        needAzureIoT,
                        firstHeartbeat,
                        settingId});
            // The int unboxing throws if the reply element is null or is not a boxed int.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<int> UpdateLastHeartbeatAsync(System.Guid deviceGuid) {
            // Only the device Guid is sent; no user is identified here, unlike LightHeartbeat.
            object[] results = await this.InvokeTaskAsync("UpdateLastHeartbeat", new object[] {
                        deviceGuid});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<int> LightHeartbeatAsync(System.Guid deviceGuid, System.Nullable<System.Guid> userGuid) {
            // A null userGuid is boxed as a null reference, so the array element is null rather
            // than Guid.Empty.
            object[] results = await this.InvokeTaskAsync("LightHeartbeat", new object[] {
                        deviceGuid,
                        userGuid});
            // As with the other int results, a null reply element makes this unboxing throw
            // instead of returning zero.
            return ((int)(results[0]));
        }
    }
}
