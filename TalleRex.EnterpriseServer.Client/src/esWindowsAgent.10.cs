namespace TalleRex.EnterpriseServer {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.ComponentModel;
    using TalleRex.Core.Web;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Services.WebServiceBindingAttribute(Name="esWindowsAgentSoap", Namespace="http://smbsaas/TalleRex/enterpriseserver")]
    [SecurityPolicyAttribute("ServerPolicy")]
    public class esWindowsAgent : ServiceProxy, TalleRex.EnterpriseServer.IesWindowsAgentContract {
        
        /// <remarks/>
        public async System.Threading.Tasks.Task DeleteDeviceCommandAsync(int id) {
            await this.InvokeTaskAsync("DeleteDeviceCommand", new object[] {
                        id});
        }
        /// <remarks/>
        public async System.Threading.Tasks.Task UnmapDrivesAsync(int id) {
            await this.InvokeTaskAsync("UnmapDrives", new object[] {
                        id});
        }
        /// <remarks/>
        public async System.Threading.Tasks.Task RemapDrivesAsync(int id) {
            await this.InvokeTaskAsync("RemapDrives", new object[] {
                        id});
        }
        /// <remarks/>
        public async System.Threading.Tasks.Task<int> SetDeviceAntivirusStatusAsync(System.Guid guid, string status) {
            object[] results = await this.InvokeTaskAsync("SetDeviceAntivirusStatus", new object[] {
                        guid,
                        status});
            return ((int)(results[0]));
        }
        /// <remarks/>
        public async System.Threading.Tasks.Task<int> SetDeviceApiKeyAsync(System.Guid guid, string apiKey) {
            object[] results = await this.InvokeTaskAsync("SetDeviceApiKey", new object[] {
                        guid,
                        apiKey});
            return ((int)(results[0]));
        }
        /// <remarks/>
        public async System.Threading.Tasks.Task<string> GetLatestAgentVersionNumberAsync() {
            object[] results = await this.InvokeTaskAsync("GetLatestAgentVersionNumber", new object[0]);
            return ((string)(results[0]));
        }
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteAd.RemoteAdUsersPaged> GetRemoteAdUsersPagedAsync(int deviceId, bool isImported, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool withInfo) {
            object[] results = await this.InvokeTaskAsync("GetRemoteAdUsersPaged", new object[] {
                        deviceId,
                        isImported,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        maximumRows,
                        withInfo});
            return ((TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteAd.RemoteAdUsersPaged)(results[0]));
        }
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteAd.RemoteAdUser> GetRemoteAdUserAsync(int deviceId, int userId) {
            object[] results = await this.InvokeTaskAsync("GetRemoteAdUser", new object[] {
                        deviceId,
                        userId});
            return ((TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteAd.RemoteAdUser)(results[0]));
        }
        /// <remarks/>
        public async System.Threading.Tasks.Task UpdateRemoteAdUsersAsync(int deviceId, TalleRex.Providers.HostedSolution.OrganizationUser[] users) {
            await this.InvokeTaskAsync("UpdateRemoteAdUsers", new object[] {
                        deviceId,
                        users});
        }
        /// <remarks/>
        public async System.Threading.Tasks.Task SetDeviceRemoteAdAsync(int deviceId, bool isEnabled) {
            await this.InvokeTaskAsync("SetDeviceRemoteAd", new object[] {
                        deviceId,
                        isEnabled});
        }
        /// <remarks/>
        public async System.Threading.Tasks.Task ImportRemoteAdUsersAsync(int deviceId, int[] userIds) {
            await this.InvokeTaskAsync("ImportRemoteAdUsers", new object[] {
                        deviceId,
                        userIds});
        }
        /// <remarks/>
        public async System.Threading.Tasks.Task DetachRemoteAdUsersAsync(int deviceId, int[] userIds) {
            await this.InvokeTaskAsync("DetachRemoteAdUsers", new object[] {
                        deviceId,
                        userIds});
        }
        /// <remarks/>
        public async System.Threading.Tasks.Task AddNewRemoteUsersAsync(int deviceId, int[] userIds, string domainName, int levelId) {
            await this.InvokeTaskAsync("AddNewRemoteUsers", new object[] {
                        deviceId,
                        userIds,
                        domainName,
                        levelId});
        }
        /// <remarks/>
        public async System.Threading.Tasks.Task MergeOnlineRemoteUsersAsync(int deviceId, int remoteUserId, int localUserId) {
            await this.InvokeTaskAsync("MergeOnlineRemoteUsers", new object[] {
                        deviceId,
                        remoteUserId,
                        localUserId});
        }
    }
}
