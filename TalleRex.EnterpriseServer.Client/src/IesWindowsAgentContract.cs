#region Using directives
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using System;
using System.ServiceModel;
using System.CodeDom.Compiler;
using System.Data;
using TalleRex.Providers.WinAgent;
using TalleRex.Providers.WinAgent.Commands;
using TalleRex.Providers.HostedSolution;
using TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteAd;
using TalleRex.EnterpriseServer.Base.WindowsAgent.AzureIoT;
using TalleRex.Providers.Common;
#endregion

namespace TalleRex.EnterpriseServer
{
    [ServiceContract(Namespace = "http://smbsaas/TalleRex/enterpriseserver", Name = "esWindowsAgent")]
    [GeneratedCode("TalleRex", "2.0.0.2586")]
    public interface IesWindowsAgentContract
    {
        [OperationContract]
        DeviceTwin GetIoTTwin(int deviceId);
        [OperationContract]
        void UpdateIoTDesiredProperies(int deviceId, TwinProperty[] desiredProperties);

        [OperationContract]
        DataTable GetWinAgentSettingsDataSource(int? itemId);
        [OperationContract]
        WinAgentSettings GetWinAgentSettings(int id);
        [OperationContract]
        WinAgentSettings GetWinAgentSettingsDefault();
        [OperationContract]
        int CreateOrUpdateWinAgentSettings(WinAgentSettings settings);
        [OperationContract]
        void DeleteWinAgentSettings(int id);
        [OperationContract]
        void ResetWinAgentSettings(int itemId, int settingId);
        [OperationContract]
        void SetDeviceWinAgentSettings(int deviceId, int? settingId);
        [OperationContract]
        AppEntity[] GetInstallersByDeviceGuid(Guid deviceGuid);
        [OperationContract]
        WinAgentSettings GetWinAgentSettingsByDeviceGuidType(Guid guid, DeviceType deviceType);
        [OperationContract]
        WinAgentSettings GetWinAgentSettingsByDeviceGuid(Guid guid);
        [OperationContract]
        OrganizationDeviceSettings GetOrganizationDeviceSettingsByLogin(DeviceType deviceType, string login);
        [OperationContract]
        OrganizationDeviceSettings GetOrganizationDeviceSettingsByDeviceGuid(Guid deviceGuid);
        [OperationContract]
        OrganizationDeviceSettings GetOrganizationDeviceSettingsBySettingId(int itemId, int? settingId, DeviceType deviceType);

        [OperationContract]
        void SetUpdateInProcess(Guid guid, bool value);
        [OperationContract]
        void SendLogsEmail(Guid guid, int userId, string fileName, byte[] file);

        [OperationContract]
        TelemetryInfo[] GetTelemetry(int deviceId, DateTime dateStart, DateTime dateEnd);
        [OperationContract]
        string GetGeoLocationApiKey();
        [OperationContract]
        bool IsRemoteAdUser(int accountId);
        [OperationContract]
        string GetDownloadAgentUrl();
        [OperationContract]
        DeviceInfo GetDevice(Guid guid, bool withInfo);
        [OperationContract]
        DeviceInfo[] GetDevicesByAccountId(int accountId);
        [OperationContract]
        DeviceInfo GetDeviceById(int id, bool withInfo);
        [OperationContract]
        DevicesPaged GetDevicesPaged(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool deleted, int organizationLocationId, int? settingId);
        [OperationContract]
        DeviceUserInfo GetDeviceUser(Guid deviceUserGuid);
        [OperationContract]
        DeviceUserInfo[] GetDeviceUsers(int deviceId, int itemId);
        [OperationContract]
        int RegisterDevice(Guid userGuid, Guid deviceGuid, DeviceType deviceType, string userName, string deviceName, int itemId, int accountId, bool needAzureIoT, bool firstHeartbeat, int? settingId);
        [OperationContract]
        int UpdateLastHeartbeat(Guid deviceGuid);
        [OperationContract]
        int LightHeartbeat(Guid deviceGuid, Guid? userGuid);
        [OperationContract]
        void UpdateDeviceOrgLocationById(int deviceId, int? organizationLocationId, bool setLocationByUser = true);
        [OperationContract]
        bool CheckLoginGuidApiKeyAccess(string login, Guid deviceGuid, string apiKey);
        [OperationContract]
        DeviceCommandInfo GetDeviceCommandById(int commandId);
        [OperationContract]
        void SetUserlessRegistred(int deviceId);
        [OperationContract]
        bool CheckGuidApiKeyAccess(Guid deviceGuid, string apiKey);
        [OperationContract]
        bool CheckUserlessCredentials(string login, string password);
        [OperationContract]
        DeviceUserlessCredentials GetUserlessKey(int itemId);
        [OperationContract]
        void RenewUserlessKey(int itemId);
        [OperationContract]
        bool CheckCommandBelongsDevice(Guid deviceGuid, int commandId);
        [OperationContract]
        int RepairSettings(int deviceId);
        [OperationContract]
        int RebootDevice(int deviceId);
        [OperationContract]
        int ResetAipSettings(int deviceId);
        [OperationContract]
        int AddDeviceLog(int deviceId, WriteLogCommandLogType logType, string source, string message);
        [OperationContract]
        int UpdateAgent(int deviceId);
        [OperationContract]
        int InstallUpdates(int deviceId);
        [OperationContract]
        int SendDeleteDeviceCommand(int deviceId);
        [OperationContract]
        int SendFirewallCommand(int deviceId, FirewallCommand command);
        [OperationContract]
        int SetInfo(int deviceId, string info);
        [OperationContract]
        int GetLocationByIPAddress(string ipAddress);
        [OperationContract]
        void DeleteDevice(Guid guid);
        [OperationContract]
        void RenameDevice(int deviceId, string name);
        [OperationContract]
        void ReinstallScreenConnectClient(int id);
        [OperationContract]
        void SendLogs(int id);
        [OperationContract]
        void SetFriendlyName(int deviceId, string friendlyName);
        [OperationContract]
        void UpdateDeviceName(int deviceId, string name);
        [OperationContract]
        DeviceCommandInfo[] GetDeviceCommands(int deviceId, Guid deviceUserGuid);
        [OperationContract]
        DeviceCommandInfo[] GetDeviceCommandsByDeviceId(int deviceId);
        [OperationContract]
        void DeleteDeviceCommand(int id);
        [OperationContract]
        void UnmapDrives(int id);
        [OperationContract]
        void RemapDrives(int id);
        [OperationContract]
        int SetDeviceAntivirusStatus(Guid guid, string status);
        [OperationContract]
        int SetDeviceApiKey(Guid guid, string apiKey);
        [OperationContract]
        string GetLatestAgentVersionNumber();
        [OperationContract]
        RemoteAdUsersPaged GetRemoteAdUsersPaged(int deviceId, bool isImported, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool withInfo);
        [OperationContract]
        RemoteAdUser GetRemoteAdUser(int deviceId, int userId);
        [OperationContract]
        void UpdateRemoteAdUsers(int deviceId, OrganizationUser[] users);
        [OperationContract]
        void SetDeviceRemoteAd(int deviceId, bool isEnabled);
        [OperationContract]
        void ImportRemoteAdUsers(int deviceId, int[] userIds);
        [OperationContract]
        void DetachRemoteAdUsers(int deviceId, int[] userIds);
        [OperationContract]
        void AddNewRemoteUsers(int deviceId, int[] userIds, string domainName, int levelId);
        [OperationContract]
        void MapRemoteAdUsers(int deviceId, int remoteUserId, int localUserId);
        [OperationContract]
        void UnmapRemoteAdUsers(int deviceId, int remoteUserId);
        [OperationContract]
        void SetDeviceSettings(int deviceId, DeviceSettings settings);
        [OperationContract]
        DeviceSettings GetDeviceSettingsWithPolicies(int deviceId);
        [OperationContract]
        void UpdateDeviceSettingsAdLastLoginResult(Guid guid, bool result, string message);
        [OperationContract]
        void UpdateDeviceSettingsVeeamLastConnectResult(Guid guid, bool result, string message);
        [OperationContract]
        DeviceSettings GetDeviceSettingsByGuid(Guid guid);
        [OperationContract]
        void ForceFullBackupSync(int deviceId);
        [OperationContract]
        void SyncBackups(Guid deviceGuid, BackupPackage package);
        [OperationContract]
        BackupTimeMark GetBackupTimeMark(Guid deviceGuid);
        [OperationContract]
        UserInfo[] GetDeviceBackupUsers();
        [OperationContract]
        DataTable GetDeviceBackupMetrics(int? userId);
        [OperationContract]
        DataTable GetDeviceBackupMetricDetails(int? userId, BackupReportMetric metric);
        [OperationContract]
        BackupReportPolicy GetBackupReportPolicyByDate(int? userId, DateTime date);
        [OperationContract]
        DateTime? GetLatestDeviceBackupReportDate();
        [OperationContract]
        BackupReportEvent[] GetBackupReportEvents(BackupReportViewType viewType, int? userId, DateTime start, DateTime end);
        [OperationContract]
        DataTable GetBackupReportObjectsByDate(int? userId, DateTime date, int? result, int? category, BackupReportMetric metric);
        [OperationContract]
        DataTable GetBackupReportObjectCopies(int deviceId, int objectId, int? result);
        [OperationContract]
        DataTable GetObjectHistory(int deviceId, Guid objectId, DateTime date);
        [OperationContract]
        DataTable GetObjectBriefHistory(int deviceId, Guid objectId, DateTime date);
        [OperationContract]
        BackupRestorePoint[] GetBackupReportCopyRestorePoints(int deviceId, int copyId);
        [OperationContract]
        BackupJob GetBackupJob(int deviceId, Guid id);
        [OperationContract]
        BackupJobSession GetBackupJobSession(int deviceId, Guid id);
        [OperationContract]
        BackupStorage GetBackupStorage(int deviceId, Guid sessionId);
        [OperationContract]
        BackupRestorePointWithObject[] GetBackupRestorePoints(int deviceId, Guid storageId, DateTime date);
        [OperationContract]
        BackupReportNotificationSettings GetNotificationSettings(int userId);
        [OperationContract]
        void SetNotificationSettings(int userId, BackupReportNotificationSettings settings);
        [OperationContract]
        BackupReportObjectHistoryItem GetLastBackupReportObjectHistoryItem(int deviceId, Guid objectId, DateTime? date);
        [OperationContract]
        void SetLastBackupReportObjectHistoryItem(int deviceId, Guid objectId, BackupReportObjectHistoryItem item);
        [OperationContract]
        RemoteAdUser[] GetOrgUserRemoteUsers(int itemId, int orgUserId);

        [OperationContract]
        ResultObject GenerateDevicesReportFile(int itemId, int packageId, string directory, string file, bool excludeDeviceStorage, int organizationLocationId);
        [OperationContract]
        ResultObject GenerateUnknownLocationsDevicesReportFile(int itemId, int packageId, string directory, string file);
        [OperationContract]
        ResultObject GenerateMissingUpdatesReportFile(int itemId, int packageId, string directory, string file);
        [OperationContract]
        ResultObject GenerateDevicesSoftwareReportFile(int itemId, int packageId, string directory, string file);

        [OperationContract]
        DeviceInfo[] GetAdSyncEnabledDevices(int itemId);

    }
}
