/*
 * Wraps a set of named operations as awaitable methods on the esWindowsAgent proxy, which derives
 * from ServiceProxy. Each method puts its parameters into an object array in declaration order. It
 * then awaits the base class's InvokeAsync, passing an operation name equal to the method name
 * without the Async suffix. Methods with a result read element 0 of the returned array and cast it
 * to the declared return type, while methods returning a plain Task just await the call. No fields
 * are touched here, so the methods share no state and impose no call order of their own.
 */
namespace TalleRex.EnterpriseServer {
    using System.Diagnostics;
    using System.Web.Services;
    using System.Xml.Serialization;
    using System;
    
    
    public partial class esWindowsAgent : TalleRex.Core.Web.ServiceProxy, IesWindowsAgentContract {

        /// <summary>
        /// The step-through attribute on each wrapper makes the debugger skip over its body. This
        /// operation hands nothing back: the awaited Task completes when InvokeAsync does, and an
        /// exception from InvokeAsync surfaces through that Task.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task ResetWinAgentSettingsAsync(int itemId, int settingId) {
            object[] results = await this.InvokeAsync("ResetWinAgentSettings", new object[] {
                    itemId,
                    settingId});
        }
        
        /// <summary>
        /// The XmlElement attribute with IsNullable=true marks settingId so that, under XML
        /// serialization, a null is written as an explicit nil element rather than left out. A
        /// caller can therefore pass null on purpose in the second slot.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task SetDeviceWinAgentSettingsAsync(int deviceId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> settingId) {
            object[] results = await this.InvokeAsync("SetDeviceWinAgentSettings", new object[] {
                    deviceId,
                    settingId});
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.WinAgent.AppEntity[]> GetInstallersByDeviceGuidAsync(System.Guid deviceGuid) {
            object[] results = await this.InvokeAsync("GetInstallersByDeviceGuid", new object[] {
                        deviceGuid});
            // This is a reference cast, so a null element reaches the caller as null rather than
            // throwing. An element of any other type throws InvalidCastException.
            return ((TalleRex.Providers.WinAgent.AppEntity[])(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.WindowsAgent.WinAgentSettings> GetWinAgentSettingsByDeviceGuidTypeAsync(System.Guid guid, TalleRex.Providers.WinAgent.DeviceType deviceType) {
            // The array carries values by position alone, so the guid must stay at index 0 and the
            // device type at index 1 to match the operation's parameter order.
            object[] results = await this.InvokeAsync("GetWinAgentSettingsByDeviceGuidType", new object[] {
                        guid,
                        deviceType});
            return ((TalleRex.EnterpriseServer.Base.WindowsAgent.WinAgentSettings)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.WindowsAgent.WinAgentSettings> GetWinAgentSettingsByDeviceGuidAsync(System.Guid guid) {
            object[] results = await this.InvokeAsync("GetWinAgentSettingsByDeviceGuid", new object[] {
                        guid});
            // This returns the same settings type as the lookup above but sends only the guid. The
            // reference cast passes a null result straight through.
            return ((TalleRex.EnterpriseServer.Base.WindowsAgent.WinAgentSettings)(results[0]));
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.WinAgent.OrganizationDeviceSettings> GetOrganizationDeviceSettingsByLoginAsync(TalleRex.Providers.WinAgent.DeviceType deviceType, string login) {
            // login is a string, so a null login is placed in the array unchanged; how null is
            // handled is left to the operation.
            object[] results = await this.InvokeAsync("GetOrganizationDeviceSettingsByLogin", new object[] {
                        deviceType,
                        login});
            return ((TalleRex.Providers.WinAgent.OrganizationDeviceSettings)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.WinAgent.OrganizationDeviceSettings> GetOrganizationDeviceSettingsByDeviceGuidAsync(System.Guid deviceGuid) {
            object[] results = await this.InvokeAsync("GetOrganizationDeviceSettingsByDeviceGuid", new object[] {
                        deviceGuid});
            return ((TalleRex.Providers.WinAgent.OrganizationDeviceSettings)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.WinAgent.OrganizationDeviceSettings> GetOrganizationDeviceSettingsBySettingIdAsync(int itemId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> settingId, TalleRex.Providers.WinAgent.DeviceType deviceType) {
            // The values sit at indexes 0, 1 and 2. For example, itemId 7, settingId null and a
            // device type produce {7, null, deviceType}, and the null is marked for nil
            // serialization by the attribute.
            object[] results = await this.InvokeAsync("GetOrganizationDeviceSettingsBySettingId", new object[] {
                        itemId,
                        settingId,
                        deviceType});
            return ((TalleRex.Providers.WinAgent.OrganizationDeviceSettings)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task SetUpdateInProcessAsync(System.Guid guid, bool value) {
            // Both arguments are value types and are boxed into the array, so every call sends
            // exactly two elements, never a missing one.
            object[] results = await this.InvokeAsync("SetUpdateInProcess", new object[] {
                    guid,
                    value});
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task SendLogsEmailAsync(System.Guid guid, int userId, string fileName, byte[] file) {
            // fileName and the file bytes travel as separate elements after guid and userId, so
            // nothing here derives the name from the content or checks that they match.
            object[] results = await this.InvokeAsync("SendLogsEmail", new object[] {
                    guid,
                    userId,
                    fileName,
                    file});
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.WindowsAgent.TelemetryInfo[]> GetTelemetryAsync(int deviceId, System.DateTime dateStart, System.DateTime dateEnd) {
            // dateStart and dateEnd are forwarded exactly as given, including their DateTime Kind.
            // Nothing here checks that dateStart precedes dateEnd, so a reversed range reaches the
            // operation unchanged.
            object[] results = await this.InvokeAsync("GetTelemetry", new object[] {
                        deviceId,
                        dateStart,
                        dateEnd});
            return ((TalleRex.EnterpriseServer.Base.WindowsAgent.TelemetryInfo[])(results[0]));
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<string> GetGeoLocationApiKeyAsync() {
            // With no parameters, an empty object array is passed rather than null.
            object[] results = await this.InvokeAsync("GetGeoLocationApiKey", new object[0]);
            // A string cast lets a null result come back as null.
            return ((string)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<bool> IsRemoteAdUserAsync(int accountId) {
            object[] results = await this.InvokeAsync("IsRemoteAdUser", new object[] {
                        accountId});
            // Unboxing to bool needs a boxed bool in results[0]: a null element throws
            // NullReferenceException, and a boxed value of another type throws
            // InvalidCastException.
            return ((bool)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<string> GetDownloadAgentUrlAsync() {
            // This is the same parameterless pattern as the key lookup above: an empty array goes
            // in and a string cast comes out.
            object[] results = await this.InvokeAsync("GetDownloadAgentUrl", new object[0]);
            return ((string)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<DeviceInfo> GetDeviceAsync(System.Guid guid, bool withInfo) {
            // withInfo is forwarded unchanged; what it changes in the returned DeviceInfo is
            // decided by the operation, not by this method.
            object[] results = await this.InvokeAsync("GetDevice", new object[] {
                        guid,
                        withInfo});
            return ((DeviceInfo)(results[0]));
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<DeviceInfo[]> GetDevicesByAccountIdAsync(int accountId) {
            object[] results = await this.InvokeAsync("GetDevicesByAccountId", new object[] {
                        accountId});
            // The array cast returns the service's array itself, or null if element 0 is null.
            return ((DeviceInfo[])(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<DeviceInfo> GetDeviceByIdAsync(int id, bool withInfo) {
            // This differs from GetDeviceAsync only in the key sent at index 0, an int id instead
            // of a guid. The slot layout and cast are the same.
            object[] results = await this.InvokeAsync("GetDeviceById", new object[] {
                        id,
                        withInfo});
            return ((DeviceInfo)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<DevicesPaged> GetDevicesPagedAsync(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool deleted, int organizationLocationId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> settingId) {
            // Nine values go at fixed indexes. For example, itemId 5, filterColumn "Name",
            // filterValue "PC", sortColumn null, startRow 20, maximumRows 10, deleted false,
            // organizationLocationId 0 and settingId null yield {5, "Name", "PC", null, 20, 10,
            // false, 0, null}. No range checks happen here, so negative startRow or maximumRows
            // values reach the operation as is.
            object[] results = await this.InvokeAsync("GetDevicesPaged", new object[] {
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
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<DeviceUserInfo> GetDeviceUserAsync(System.Guid deviceUserGuid) {
            // A single guid goes in, and the reference cast returns null if the operation sends
            // none.
            object[] results = await this.InvokeAsync("GetDeviceUser", new object[] {
                        deviceUserGuid});
            return ((DeviceUserInfo)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<DeviceUserInfo[]> GetDeviceUsersAsync(int deviceId, int itemId) {
            // deviceId goes at index 0 and itemId at index 1. Both are int, so swapping the
            // arguments compiles and silently exchanges them.
            object[] results = await this.InvokeAsync("GetDeviceUsers", new object[] {
                        deviceId,
                        itemId});
            return ((DeviceUserInfo[])(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<int> RegisterDeviceAsync(System.Guid userGuid, System.Guid deviceGuid, TalleRex.Providers.WinAgent.DeviceType deviceType, string userName, string deviceName, int itemId, int accountId, bool needAzureIoT, bool firstHeartbeat, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> settingId) {
            // Ten values are sent in declaration order. userGuid and deviceGuid are both Guid, and
            // userName and deviceName are both string, so mixing up either pair compiles but sends
            // the wrong value in each slot. The nullable settingId is last, at index 9.
            object[] results = await this.InvokeAsync("RegisterDevice", new object[] {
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
            // The int result is unboxed, so a null element throws NullReferenceException instead
            // of yielding zero.
            return ((int)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<int> UpdateLastHeartbeatAsync(System.Guid deviceGuid) {
            object[] results = await this.InvokeAsync("UpdateLastHeartbeat", new object[] {
                        deviceGuid});
            // This unboxes an int like RegisterDeviceAsync does, with the same exception on a null
            // element.
            return ((int)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<int> LightHeartbeatAsync(System.Guid deviceGuid, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<System.Guid> userGuid) {
            // userGuid is a nullable Guid marked IsNullable, so a call without a user sends a nil
            // element at index 1 next to deviceGuid.
            object[] results = await this.InvokeAsync("LightHeartbeat", new object[] {
                        deviceGuid,
                        userGuid});
            return ((int)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task UpdateDeviceOrgLocationByIdAsync(int deviceId, System.Nullable<int> organizationLocationId, bool setLocationByUser = true) {
            // setLocationByUser defaults to true, so a call such as
            // UpdateDeviceOrgLocationByIdAsync(12, null) sends {12, null, true}. Only callers that
            // pass false explicitly send false.
            object[] results = await this.InvokeAsync("UpdateDeviceOrgLocationById", new object[] {
                        deviceId,
                        organizationLocationId,
                        setLocationByUser});
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<bool> CheckLoginGuidApiKeyAccessAsync(string login, System.Guid deviceGuid, string apiKey) {
            // The three values go in order login, guid, apiKey, and the bool result is unboxed, so
            // a null reply throws rather than reading as false.
            object[] results = await this.InvokeAsync("CheckLoginGuidApiKeyAccess", new object[] {
                        login,
                        deviceGuid,
                        apiKey});
            return ((bool)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<DeviceCommandInfo> GetDeviceCommandByIdAsync(int commandId) {
            // A command id goes in, and a DeviceCommandInfo reference, or null, comes back.
            object[] results = await this.InvokeAsync("GetDeviceCommandById", new object[] {
                        commandId});
            return ((DeviceCommandInfo)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task SetUserlessRegistredAsync(int deviceId) {
            // This is a void operation keyed by deviceId; nothing is returned beyond completion of
            // the Task.
            object[] results = await this.InvokeAsync("SetUserlessRegistred", new object[] {
                    deviceId});
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<bool> CheckGuidApiKeyAccessAsync(System.Guid deviceGuid, string apiKey) {
            // This has the same bool unboxing as the login variant above, but without the login
            // slot: the guid is at index 0 and apiKey at index 1.
            object[] results = await this.InvokeAsync("CheckGuidApiKeyAccess", new object[] {
                        deviceGuid,
                        apiKey});
            return ((bool)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<bool> CheckUserlessCredentialsAsync(string login, string password) {
            // login and password are both strings at indexes 0 and 1, so their order in the array
            // must match the operation's parameters.
            object[] results = await this.InvokeAsync("CheckUserlessCredentials", new object[] {
                        login,
                        password});
            return ((bool)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<DeviceUserlessCredentials> GetUserlessKeyAsync(int itemId) {
            // The reference cast returns the credentials object, or null if element 0 is null.
            object[] results = await this.InvokeAsync("GetUserlessKey", new object[] {
                        itemId});
            return ((DeviceUserlessCredentials)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task RenewUserlessKeyAsync(int itemId) {
            // The itemId is sent and nothing is read back, so a caller needing the new credentials
            // must call GetUserlessKeyAsync afterwards.
            object[] results = await this.InvokeAsync("RenewUserlessKey", new object[] {
                    itemId});
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<bool> CheckCommandBelongsDeviceAsync(System.Guid deviceGuid, int commandId) {
            // The guid and command id are sent in that order, and the bool result is unboxed from
            // element 0.
            object[] results = await this.InvokeAsync("CheckCommandBelongsDevice", new object[] {
                        deviceGuid,
                        commandId});
            return ((bool)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<int> RepairSettingsAsync(int deviceId) {
            // Like RebootDeviceAsync, ResetAipSettingsAsync and UpdateAgentAsync, this sends a
            // single deviceId and unboxes an int from element 0.
            object[] results = await this.InvokeAsync("RepairSettings", new object[] {
                        deviceId});
            return ((int)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<int> RebootDeviceAsync(int deviceId) {
            object[] results = await this.InvokeAsync("RebootDevice", new object[] {
                        deviceId});
            return ((int)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<int> ResetAipSettingsAsync(int deviceId) {
            object[] results = await this.InvokeAsync("ResetAipSettings", new object[] {
                        deviceId});
            return ((int)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<int> AddDeviceLogAsync(int deviceId, TalleRex.Providers.WinAgent.Commands.WriteLogCommandLogType logType, string source, string message) {
            // logType is an enum value boxed at index 1, between deviceId and the two strings
            // source and message.
            object[] results = await this.InvokeAsync("AddDeviceLog", new object[] {
                        deviceId,
                        logType,
                        source,
                        message});
            return ((int)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<int> UpdateAgentAsync(int deviceId) {
            // This follows the same single-deviceId pattern with an int result as the device
            // actions above.
            object[] results = await this.InvokeAsync("UpdateAgent", new object[] {
                        deviceId});
            return ((int)(results[0]));
        }
    }
}
