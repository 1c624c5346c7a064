/*
 * Exposes a set of remote operations as awaitable methods on the esWindowsAgent proxy, each
 * forwarding to the InvokeAsync inherited from ServiceProxy. Every method passes two things: an
 * operation name from nameof on the matching member without the Async suffix, and an object array
 * holding its arguments in parameter order. Methods with a result use the generic InvokeAsync<T>
 * and return its value unchanged. The rest await the non-generic overload and finish when it does.
 * No fields are read or written here, so the methods share no state and need no particular call
 * order.
 */
namespace TalleRex.EnterpriseServer {
    using System;
    using System.Web.Services;
    using System.Xml.Serialization;
    using System.Runtime.CompilerServices;
    using TalleRex.Core.Web;
    using System.Threading.Tasks;
    
    public partial class esWindowsAgent : ServiceProxy, IesWindowsAgentContract {

        /// <summary>
        /// Because the name comes from nameof, renaming the matching member also changes the
        /// operation name this wrapper sends, and a misspelled name fails at compile time rather
        /// than at run time.
        /// </summary>
        public async Task<int> InstallUpdatesAsync(int deviceId) {
            return await this.InvokeAsync<int>(nameof(InstallUpdates), new object[] {
                        deviceId});
        }
        
        /// <summary>
        /// The int result is returned exactly as InvokeAsync&lt;int&gt; produces it; this wrapper
        /// neither checks nor maps it.
        /// </summary>
        public async Task<int> SendDeleteDeviceCommandAsync(int deviceId) {
            return await this.InvokeAsync<int>(nameof(SendDeleteDeviceCommand), new object[] {
                        deviceId});
        }
        
        /// <summary>
        /// The command object goes into the array as is, after deviceId. The array order mirrors
        /// the parameter list, so swapping the two entries would send each value in the other's
        /// position.
        /// </summary>
        public async Task<int> SendFirewallCommandAsync(int deviceId, TalleRex.Providers.WinAgent.FirewallCommand command) {
            return await this.InvokeAsync<int>(nameof(SendFirewallCommand), new object[] {
                        deviceId,
                        command});
        }
        
        /// <summary>
        /// A null info is still placed in the array, as a null element; nothing here validates it.
        /// </summary>
        public async Task<int> SetInfoAsync(int deviceId, string info) {
            return await this.InvokeAsync<int>(nameof(SetInfo), new object[] {
                        deviceId,
                        info});
        }
        
        /// <summary>
        /// The address string is forwarded without parsing or checking.
        /// </summary>
        public async Task<int> GetLocationByIPAddressAsync(string ipAddress) {
            return await this.InvokeAsync<int>(nameof(GetLocationByIPAddress), new object[] {
                        ipAddress});
        }
        
        /// <summary>
        /// Unlike most methods here, the device is identified by a Guid rather than an int id; the
        /// Guid is boxed into the argument array.
        /// </summary>
        public async Task DeleteDeviceAsync(System.Guid guid) {
            await this.InvokeAsync(nameof(DeleteDevice), new object[] {
                        guid});
        }
        
        /// <summary>
        /// Methods that return a plain Task complete when InvokeAsync completes; if that task
        /// faults, await rethrows the exception to the caller.
        /// </summary>
        public async Task RenameDeviceAsync(int deviceId, string name) {
            await this.InvokeAsync(nameof(RenameDevice), new object[] {
                        deviceId,
                        name});
        }
        
        public async Task ReinstallScreenConnectClientAsync(int id) {
            await this.InvokeAsync(nameof(ReinstallScreenConnectClient), new object[] {
                        id});
        }
        
        public async Task SendLogsAsync(int id) {
            await this.InvokeAsync(nameof(SendLogs), new object[] {
                        id});
        }
        
        public async Task SetFriendlyNameAsync(int deviceId, string friendlyName) {
            await this.InvokeAsync(nameof(SetFriendlyName), new object[] {
                        deviceId,
                        friendlyName});
        }
        
        public async Task UpdateDeviceNameAsync(int deviceId, string name) {
            await this.InvokeAsync(nameof(UpdateDeviceName), new object[] {
                        deviceId,
                        name});
        }
        
        /// <summary>
        /// The array result is returned as InvokeAsync produces it; nothing here decides whether it
        /// may be null or empty.
        /// </summary>
        public async Task<DeviceCommandInfo[]> GetDeviceCommandsAsync(int deviceId, System.Guid deviceUserGuid) {
            return await this.InvokeAsync<DeviceCommandInfo[]>(nameof(GetDeviceCommands), new object[] {
                        deviceId,
                        deviceUserGuid});
        }
        
        public async Task<DeviceCommandInfo[]> GetDeviceCommandsByDeviceIdAsync(int deviceId) {
            return await this.InvokeAsync<DeviceCommandInfo[]>(nameof(GetDeviceCommandsByDeviceId), new object[] {
                        deviceId});
        }
        
        public async Task DeleteDeviceCommandAsync(int id) {
            await this.InvokeAsync(nameof(DeleteDeviceCommand), new object[] {
                        id});
        }
        
        public async Task UnmapDrivesAsync(int id) {
            await this.InvokeAsync(nameof(UnmapDrives), new object[] {
                        id});
        }
        
        public async Task RemapDrivesAsync(int id) {
            await this.InvokeAsync(nameof(RemapDrives), new object[] {
                        id});
        }
        
        /// <summary>
        /// The Guid-keyed setters return the int from InvokeAsync&lt;int&gt; unchanged, just as the
        /// deviceId-keyed ones do.
        /// </summary>
        public async Task<int> SetDeviceAntivirusStatusAsync(System.Guid guid, string status) {
            return await this.InvokeAsync<int>(nameof(SetDeviceAntivirusStatus), new object[] {
                        guid,
                        status});
        }
        
        /// <summary>
        /// The key string is forwarded as given, with no trimming or checks.
        /// </summary>
        public async Task<int> SetDeviceApiKeyAsync(System.Guid guid, string apiKey) {
            return await this.InvokeAsync<int>(nameof(SetDeviceApiKey), new object[] {
                        guid,
                        apiKey});
        }
        
        /// <summary>
        /// With no parameters, this call passes an empty array (new object[0]) rather than null.
        /// </summary>
        public async Task<string> GetLatestAgentVersionNumberAsync() {
            return await this.InvokeAsync<string>(nameof(GetLatestAgentVersionNumber), new object[0]);
        }
        
        /// <summary>
        /// All eight values go into the array in parameter order. For example, startRow 20 and
        /// maximumRows 10 land at zero-based positions 5 and 6, and the bool flags are boxed like
        /// the ints. Paging, filtering and sorting are left to whatever consumes these values; this
        /// wrapper only forwards them.
        /// </summary>
        public async Task<TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteAd.RemoteAdUsersPaged> GetRemoteAdUsersPagedAsync(int deviceId, bool isImported, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool withInfo) {
            return await this.InvokeAsync<TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteAd.RemoteAdUsersPaged>(nameof(GetRemoteAdUsersPaged), new object[] {
                        deviceId,
                        isImported,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        maximumRows,
                        withInfo});
        }
        
        public async Task<TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteAd.RemoteAdUser> GetRemoteAdUserAsync(int deviceId, int userId) {
            return await this.InvokeAsync<TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteAd.RemoteAdUser>(nameof(GetRemoteAdUser), new object[] {
                        deviceId,
                        userId});
        }
        
        /// <summary>
        /// The users array becomes a single element of the argument array rather than being spread
        /// into it, so the call still carries exactly two arguments.
        /// </summary>
        public async Task UpdateRemoteAdUsersAsync(int deviceId, TalleRex.Providers.HostedSolution.OrganizationUser[] users) {
            await this.InvokeAsync(nameof(UpdateRemoteAdUsers), new object[] {
                        deviceId,
                        users});
        }
        
        public async Task SetDeviceRemoteAdAsync(int deviceId, bool isEnabled) {
            await this.InvokeAsync(nameof(SetDeviceRemoteAd), new object[] {
                        deviceId,
                        isEnabled});
        }
        
        /// <summary>
        /// The userIds array is forwarded as one element, whether it is empty, null or full; no ids
        /// are checked or deduplicated here.
        /// </summary>
        public async Task ImportRemoteAdUsersAsync(int deviceId, int[] userIds) {
            await this.InvokeAsync(nameof(ImportRemoteAdUsers), new object[] {
                        deviceId,
                        userIds});
        }
        
        public async Task DetachRemoteAdUsersAsync(int deviceId, int[] userIds) {
            await this.InvokeAsync(nameof(DetachRemoteAdUsers), new object[] {
                        deviceId,
                        userIds});
        }
        
        /// <summary>
        /// levelId follows domainName in the array. Both are forwarded without checks, so a null
        /// domainName becomes a null element.
        /// </summary>
        public async Task AddNewRemoteUsersAsync(int deviceId, int[] userIds, string domainName, int levelId) {
            await this.InvokeAsync(nameof(AddNewRemoteUsers), new object[] {
                        deviceId,
                        userIds,
                        domainName,
                        levelId});
        }
        
        /// <summary>
        /// remoteUserId comes before localUserId in the array. Because both are int, swapping them
        /// would still compile and would silently send the ids in reversed roles.
        /// </summary>
        public async Task MapRemoteAdUsersAsync(int deviceId, int remoteUserId, int localUserId) {
            await this.InvokeAsync(nameof(MapRemoteAdUsers), new object[] {
                        deviceId,
                        remoteUserId,
                        localUserId});
        }
        
        public async Task UnmapRemoteAdUsersAsync(int deviceId, int remoteUserId) {
            await this.InvokeAsync(nameof(UnmapRemoteAdUsers), new object[] {
                        deviceId,
                        remoteUserId});
        }
        
        public async Task SetDeviceSettingsAsync(int deviceId, TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceSettings settings) {
            await this.InvokeAsync(nameof(SetDeviceSettings), new object[] {
                        deviceId,
                        settings});
        }
        
        public async Task<TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceSettings> GetDeviceSettingsWithPoliciesAsync(int deviceId) {
            return await this.InvokeAsync<TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceSettings>(nameof(GetDeviceSettingsWithPolicies), new object[] {
                        deviceId});
        }
        
        /// <summary>
        /// The Guid, the bool outcome and the message travel as three positional arguments. The
        /// next method has the same shape and argument order but a different operation name.
        /// </summary>
        public async Task UpdateDeviceSettingsAdLastLoginResultAsync(System.Guid guid, bool result, string message) {
            await this.InvokeAsync(nameof(UpdateDeviceSettingsAdLastLoginResult), new object[] {
                        guid,
                        result,
                        message});
        }
        
        public async Task UpdateDeviceSettingsVeeamLastConnectResultAsync(System.Guid guid, bool result, string message) {
            await this.InvokeAsync(nameof(UpdateDeviceSettingsVeeamLastConnectResult), new object[] {
                        guid,
                        result,
                        message});
        }
        
        public async Task<TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceSettings> GetDeviceSettingsByGuidAsync(System.Guid guid) {
            return await this.InvokeAsync<TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceSettings>(nameof(GetDeviceSettingsByGuid), new object[] {
                        guid});
        }
        
        public async Task ForceFullBackupSyncAsync(int deviceId) {
            await this.InvokeAsync(nameof(ForceFullBackupSync), new object[] {
                        deviceId});
        }
        
        /// <summary>
        /// The package object is forwarded as one argument after deviceGuid, with no inspection
        /// here.
        /// </summary>
        public async Task SyncBackupsAsync(System.Guid deviceGuid, TalleRex.EnterpriseServer.Base.WindowsAgent.BackupPackage package) {
            await this.InvokeAsync(nameof(SyncBackups), new object[] {
                        deviceGuid,
                        package});
        }
        
        public async Task<TalleRex.EnterpriseServer.Base.WindowsAgent.BackupTimeMark> GetBackupTimeMarkAsync(System.Guid deviceGuid) {
            return await this.InvokeAsync<TalleRex.EnterpriseServer.Base.WindowsAgent.BackupTimeMark>(nameof(GetBackupTimeMark), new object[] {
                        deviceGuid});
        }
        
        /// <summary>
        /// Like GetLatestAgentVersionNumberAsync, this takes no arguments and sends an empty array.
        /// </summary>
        public async Task<UserInfo[]> GetDeviceBackupUsersAsync() {
            return await this.InvokeAsync<UserInfo[]>(nameof(GetDeviceBackupUsers), new object[0]);
        }
        
        /// <summary>
        /// XmlElementAttribute with IsNullable set to true is the System.Xml.Serialization marker
        /// for writing a null value as an xsi:nil element instead of leaving the element out. The
        /// nullable userId itself is boxed as null or as an int.
        /// </summary>
        public async Task<System.Data.DataTable> GetDeviceBackupMetricsAsync([XmlElementAttribute(IsNullable=true)] System.Nullable<int> userId) {
            return await this.InvokeAsync<System.Data.DataTable>(nameof(GetDeviceBackupMetrics), new object[] {
                        userId});
        }
        
        /// <summary>
        /// userId may be null as in the method above; metric is placed after it in the array.
        /// </summary>
        public async Task<System.Data.DataTable> GetDeviceBackupMetricDetailsAsync([XmlElementAttribute(IsNullable=true)] System.Nullable<int> userId, TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportMetric metric) {
            return await this.InvokeAsync<System.Data.DataTable>(nameof(GetDeviceBackupMetricDetails), new object[] {
                        userId,
                        metric});
        }
        
        /// <summary>
        /// The DateTime is boxed into the array with its Kind unchanged; no time zone conversion
        /// happens in this wrapper.
        /// </summary>
        public async Task<TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportPolicy> GetBackupReportPolicyByDateAsync([XmlElementAttribute(IsNullable=true)] System.Nullable<int> userId, System.DateTime date) {
            return await this.InvokeAsync<TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportPolicy>(nameof(GetBackupReportPolicyByDate), new object[] {
                        userId,
                        date});
        }
    }
}
