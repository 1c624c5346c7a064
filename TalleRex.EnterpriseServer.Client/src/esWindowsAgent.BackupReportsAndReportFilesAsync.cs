namespace TalleRex.EnterpriseServer {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Xml.Serialization;
    using TalleRex.Core.Web;

    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [SecurityPolicyAttribute("ServerPolicy")]
    [System.ComponentModel.ToolboxItemAttribute(false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Web.Services.WebServiceBindingAttribute(Name="esWindowsAgentSoap", Namespace="http://smbsaas/TalleRex/enterpriseserver")]
    public partial class esWindowsAgent : ServiceProxy, IesWindowsAgentContract {
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public async System.Threading.Tasks.Task<System.Nullable<System.DateTime>> GetLatestDeviceBackupReportDateAsync() {
            object[] results = await this.InvokeTaskAsync("GetLatestDeviceBackupReportDate", new object[0]);
            return ((System.Nullable<System.DateTime>)(results[0]));
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportEvent[]> GetBackupReportEventsAsync(TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportViewType viewType, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> userId, System.DateTime start, System.DateTime end) {
            object[] results = await this.InvokeTaskAsync("GetBackupReportEvents", new object[] {
                        viewType,
                        userId,
                        start,
                        end});
            return ((TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportEvent[])(results[0]));
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<System.Data.DataTable> GetBackupReportObjectsByDateAsync([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> userId, System.DateTime date, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> result, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> category, TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportMetric metric) {
            object[] results = await this.InvokeTaskAsync("GetBackupReportObjectsByDate", new object[] {
                        userId,
                        date,
                        result,
                        category,
                        metric});
            return ((System.Data.DataTable)(results[0]));
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<System.Data.DataTable> GetBackupReportObjectCopiesAsync(int deviceId, int objectId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> result) {
            object[] results = await this.InvokeTaskAsync("GetBackupReportObjectCopies", new object[] {
                        deviceId,
                        objectId,
                        result});
            return ((System.Data.DataTable)(results[0]));
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<System.Data.DataTable> GetObjectHistoryAsync(int deviceId, System.Guid objectId, System.DateTime date) {
            object[] results = await this.InvokeTaskAsync("GetObjectHistory", new object[] {
                        deviceId,
                        objectId,
                        date});
            return ((System.Data.DataTable)(results[0]));
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<System.Data.DataTable> GetObjectBriefHistoryAsync(int deviceId, System.Guid objectId, System.DateTime date) {
            object[] results = await this.InvokeTaskAsync("GetObjectBriefHistory", new object[] {
                        deviceId,
                        objectId,
                        date});
            return ((System.Data.DataTable)(results[0]));
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.WindowsAgent.BackupRestorePoint[]> GetBackupReportCopyRestorePointsAsync(int deviceId, int copyId) {
            object[] results = await this.InvokeTaskAsync("GetBackupReportCopyRestorePoints", new object[] {
                        deviceId,
                        copyId});
            return ((TalleRex.EnterpriseServer.Base.WindowsAgent.BackupRestorePoint[])(results[0]));
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.WindowsAgent.BackupJob> GetBackupJobAsync(int deviceId, System.Guid id) {
            object[] results = await this.InvokeTaskAsync("GetBackupJob", new object[] {
                        deviceId,
                        id});
            return ((TalleRex.EnterpriseServer.Base.WindowsAgent.BackupJob)(results[0]));
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.WindowsAgent.BackupJobSession> GetBackupJobSessionAsync(int deviceId, System.Guid id) {
            object[] results = await this.InvokeTaskAsync("GetBackupJobSession", new object[] {
                        deviceId,
                        id});
            return ((TalleRex.EnterpriseServer.Base.WindowsAgent.BackupJobSession)(results[0]));
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.WindowsAgent.BackupStorage> GetBackupStorageAsync(int deviceId, System.Guid sessionId) {
            object[] results = await this.InvokeTaskAsync("GetBackupStorage", new object[] {
                        deviceId,
                        sessionId});
            return ((TalleRex.EnterpriseServer.Base.WindowsAgent.BackupStorage)(results[0]));
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.WindowsAgent.BackupRestorePointWithObject[]> GetBackupRestorePointsAsync(int deviceId, System.Guid storageId, System.DateTime date) {
            object[] results = await this.InvokeTaskAsync("GetBackupRestorePoints", new object[] {
                        deviceId,
                        storageId,
                        date});
            return ((TalleRex.EnterpriseServer.Base.WindowsAgent.BackupRestorePointWithObject[])(results[0]));
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportNotificationSettings> GetNotificationSettingsAsync(int userId) {
            object[] results = await this.InvokeTaskAsync("GetNotificationSettings", new object[] {
                        userId});
            return ((TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportNotificationSettings)(results[0]));
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task SetNotificationSettingsAsync(int userId, TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportNotificationSettings settings) {
            await this.InvokeTaskAsync("SetNotificationSettings", new object[] {
                        userId,
                        settings});
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportObjectHistoryItem> GetLastBackupReportObjectHistoryItemAsync(int deviceId, System.Guid objectId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<System.DateTime> date) {
            object[] results = await this.InvokeTaskAsync("GetLastBackupReportObjectHistoryItem", new object[] {
                        deviceId,
                        objectId,
                        date});
            return ((TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportObjectHistoryItem)(results[0]));
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task SetLastBackupReportObjectHistoryItemAsync(int deviceId, System.Guid objectId, TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportObjectHistoryItem item) {
            await this.InvokeTaskAsync("SetLastBackupReportObjectHistoryItem", new object[] {
                        deviceId,
                        objectId,
                        item});
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteAd.RemoteAdUser[]> GetOrgUserRemoteUsersAsync(int itemId, int orgUserId) {
            object[] results = await this.InvokeTaskAsync("GetOrgUserRemoteUsers", new object[] {
                        itemId,
                        orgUserId});
            return ((TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteAd.RemoteAdUser[])(results[0]));
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> GenerateDevicesReportFileAsync(int itemId, int packageId, string directory, string file, bool excludeDeviceStorage, int organizationLocationId) {
            object[] results = await this.InvokeTaskAsync("GenerateDevicesReportFile", new object[] {
                        itemId,
                        packageId,
                        directory,
                        file,
                        excludeDeviceStorage,
                        organizationLocationId});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> GenerateUnknownLocationsDevicesReportFileAsync(int itemId, int packageId, string directory, string file) {
            object[] results = await this.InvokeTaskAsync("GenerateUnknownLocationsDevicesReportFile", new object[] {
                        itemId,
                        packageId,
                        directory,
                        file});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> GenerateMissingUpdatesReportFileAsync(int itemId, int packageId, string directory, string file) {
            object[] results = await this.InvokeTaskAsync("GenerateMissingUpdatesReportFile", new object[] {
                        itemId,
                        packageId,
                        directory,
                        file});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> GenerateDevicesSoftwareReportFileAsync(int itemId, int packageId, string directory, string file) {
            object[] results = await this.InvokeTaskAsync("GenerateDevicesSoftwareReportFile", new object[] {
                        itemId,
                        packageId,
                        directory,
                        file});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.WindowsAgent.AzureIoT.DeviceTwin> GetIoTTwinAsync(int deviceId) {
            object[] results = await this.InvokeTaskAsync("GetIoTTwin", new object[] {
                        deviceId});
            return ((TalleRex.EnterpriseServer.Base.WindowsAgent.AzureIoT.DeviceTwin)(results[0]));
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task UpdateIoTDesiredPropiertiesAsync(int deviceId, TalleRex.EnterpriseServer.Base.WindowsAgent.AzureIoT.TwinProperty[] desiredProperties) {
            await this.InvokeTaskAsync("UpdateIoTDesiredProperies", new object[] {
                        deviceId,
                        desiredProperties});
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<DeviceInfo[]> GetAdSyncEnabledDevicesAsync(int itemId) {
            object[] results = await this.InvokeTaskAsync("GetAdSyncEnabledDevices", new object[] {
                        itemId});
            return ((DeviceInfo[])(results[0]));
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<System.Data.DataTable> GetWinAgentSettingsDataSourceAsync(System.Nullable<int> itemId) {
            object[] results = await this.InvokeTaskAsync("GetWinAgentSettingsDataSource", new object[] {
                        itemId});
            return ((System.Data.DataTable)(results[0]));
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.WindowsAgent.WinAgentSettings> GetWinAgentSettingsAsync(int id) {
            object[] results = await this.InvokeTaskAsync("GetWinAgentSettings", new object[] {
                        id});
            return ((TalleRex.EnterpriseServer.Base.WindowsAgent.WinAgentSettings)(results[0]));
        }
    }
}
