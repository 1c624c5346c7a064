#pragma warning disable 1591

namespace TalleRex.EnterpriseServer {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="esWindowsAgentSoap", Namespace="http://smbsaas/TalleRex/enterpriseserver")]
    [System.ComponentModel.ToolboxItemAttribute(false)]
    [TalleRex.Core.Web.SecurityPolicyAttribute("ServerPolicy")]
    public partial class esWindowsAgent : TalleRex.Core.Web.ServiceProxy, IesWindowsAgentContract {
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task UpdateDeviceOrgLocationById(int deviceId, System.Nullable<int> organizationLocationId, bool setLocationByUser) {
            object[] results = await this.InvokeTaskAsync("UpdateDeviceOrgLocationById", new object[] {
                        deviceId,
                        organizationLocationId,
                        setLocationByUser});
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<bool> CheckLoginGuidApiKeyAccess(string login, System.Guid deviceGuid, string apiKey) {
            object[] results = await this.InvokeTaskAsync("CheckLoginGuidApiKeyAccess", new object[] {
                        login,
                        deviceGuid,
                        apiKey});
            return ((bool)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<DeviceCommandInfo> GetDeviceCommandById(int commandId) {
            object[] results = await this.InvokeTaskAsync("GetDeviceCommandById", new object[] {
                        commandId});
            return ((DeviceCommandInfo)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task SetUserlessRegistred(int deviceId) {
            object[] results = await this.InvokeTaskAsync("SetUserlessRegistred", new object[] {
                        deviceId});
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<bool> CheckGuidApiKeyAccess(System.Guid deviceGuid, string apiKey) {
            object[] results = await this.InvokeTaskAsync("CheckGuidApiKeyAccess", new object[] {
                        deviceGuid,
                        apiKey});
            return ((bool)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<bool> CheckUserlessCredentials(string login, string password) {
            object[] results = await this.InvokeTaskAsync("CheckUserlessCredentials", new object[] {
                        login,
                        password});
            return ((bool)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<DeviceUserlessCredentials> GetUserlessKey(int itemId) {
            object[] results = await this.InvokeTaskAsync("GetUserlessKey", new object[] {
                        itemId});
            return ((DeviceUserlessCredentials)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task RenewUserlessKey(int itemId) {
            object[] results = await this.InvokeTaskAsync("RenewUserlessKey", new object[] {
                        itemId});
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<bool> CheckCommandBelongsDevice(System.Guid deviceGuid, int commandId) {
            object[] results = await this.InvokeTaskAsync("CheckCommandBelongsDevice", new object[] {
                        deviceGuid,
                        commandId});
            return ((bool)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<int> RepairSettings(int deviceId) {
            object[] results = await this.InvokeTaskAsync("RepairSettings", new object[] {
                        deviceId});
            return ((int)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<int> RebootDevice(int deviceId) {
            object[] results = await this.InvokeTaskAsync("RebootDevice", new object[] {
                        deviceId});
            return ((int)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<int> ResetAipSettings(int deviceId) {
            object[] results = await this.InvokeTaskAsync("ResetAipSettings", new object[] {
                        deviceId});
            return ((int)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<int> AddDeviceLog(int deviceId, TalleRex.Providers.WinAgent.Commands.WriteLogCommandLogType logType, string source, string message) {
            object[] results = await this.InvokeTaskAsync("AddDeviceLog", new object[] {
                        deviceId,
                        logType,
                        source,
                        message});
            return ((int)(results[0]));
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<int> SendTroubleTicket(int deviceId) {
            object[] results = await this.InvokeTaskAsync("SendTroubleTicket", new object[] {
                        deviceId});
            return ((int)(results[0]));
        }
    }
}

#pragma warning restore 1591
