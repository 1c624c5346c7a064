/*
 * Declares the contract for managing agent devices. It covers registration and heartbeats, access
 * checks by API key or userless credentials, and a command queue per device and per device user.
 * It also covers device settings, collections of agent settings, backup sync and backup reports,
 * and report exports to files or memory streams. Some calls identify a device by its Guid and
 * others by an int deviceId, and GetDevice is overloaded for both. Many calls take an itemId that
 * scopes lists, settings and reports.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Microsoft.Azure.Devices;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.ServiceBus.Messaging;

using TalleRex.Server.Data;
using TalleRex.Core;
using TalleRex.Core.Common;
using TalleRex.Core.Common.Providers.Base.WinAgent;
using TalleRex.Core.Common.Providers.Base.WinAgent.Commands;
using TalleRex.Core.Common.ResultObjects;
using TalleRex.CoreEnterpriseServer;
using Base = TalleRex.CoreEnterpriseServer.Base;

namespace TalleRex.EnterpriseServer
{
    public interface IWindowsAgentController
    {
        #region Common
        string GetDownloadAgentUrl();
        DeviceInfo GetDevice(Guid guid, bool withInfo);
        /// <summary>
        /// Overload of the Guid lookup by int id, with withInfo playing the same role in both.
        /// </summary>
        DeviceInfo GetDevice(int id, bool withInfo);
        DeviceInfo GetDeviceWithoutCheckAccessAndNoInfo(int id);
        /// <summary>
        /// deleted is a nullable bool, so it has three states: true, false and null.
        /// organizationLocationId defaults to -1 and settingId to null.
        /// </summary>
        DevicesPaged GetDevicesPaged(
            int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool? deleted, int organizationLocationId = -1, int? settingId = null);

        DeviceUserInfo GetDeviceUser(Guid deviceUserGuid);
        List<DeviceUserInfo> GetDeviceUsers(int deviceId, int itemId);

        #region Registration device
        /// <summary>
        /// needAzureIoT and firstHeartbeat are chosen by the caller at registration. settingId is
        /// nullable, so registration can go ahead with no agent setting chosen.
        /// </summary>
        int RegisterDevice(
            Guid userGuid, Guid deviceGuid, DeviceType deviceType, string userName,
            string deviceName, int itemId, int accountId, bool needAzureIoT,
            bool firstHeartbeat, int? settingId);

        int UpdateLastHeartbeat(Guid deviceGuid);
        /// <summary>
        /// userGuid is nullable, so a light heartbeat can be sent without a device user.
        /// </summary>
        int LightHeartbeat(Guid deviceGuid, Guid? userGuid);
        void UpdateDeviceOrgLocationById(int deviceId, int? organizationLocationId, bool setLocationByUser);
        #endregion

        #region APIKey elems

        // check device access via api-key
        bool CheckLoginGuidApiKeyAccess(string login, Guid deviceGuid, string apiKey);
        /// <summary>
        /// The variant above also takes a login, and both answer with a bool.
        /// </summary>
        bool CheckGuidApiKeyAccess(Guid deviceGuid, string apiKey);
        #endregion

        #region Userless elems
        bool CheckUserlessCredentials(string login, string password);
        DeviceUserlessCredentials GetUserlessKey(int itemId);
        void RenewUserlessKey(int itemId);
        #endregion

        bool CheckCommandBelongsDevice(Guid deviceGuid, int commandId);

        int RepairSettings(int deviceId);
        int RebootDevice(int deviceId);
        void RenameDevice(int deviceId, string name);
        void ReinstallScreenConnectClient(int deviceId);
        void ChangeCredentials(int accountId, string userPrincipalName, string password);
        void SendLogs(int deviceId);
        void SetFriendlyName(int deviceId, string friendlyName);
        void UpdateDeviceName(int deviceId, string name);
        int AddDeviceLog(int deviceId, WriteLogCommandLogType logType, string source, string message);
        int UpdateAgent(int deviceId);
        int InstallUpdates(int deviceId);
        string GenerateApiKey();
        int SetUserlessRegistred(int deviceId);
        int SendDeleteDeviceCommand(int deviceId);
        /// <summary>
        /// Takes a typed FirewallCommand, whereas AddDeviceCommand and AddDeviceUserCommand below
        /// take the command as a plain object.
        /// </summary>
        int SendFirewallCommand(int deviceId, FirewallCommand cmd);
        int SetInfo(int deviceId, string info);
        int GetLocationByIPAddress(string ipAddress);

        void DeleteDevice(Guid guid);

        int SetDeviceAntivirusStatus(Guid guid, string status);
        int SetDeviceApiKey(Guid guid, string apiKey);
        #endregion

        string GetLatestAgentVersionNumber();
        string GetGeoLocationApiKey();

        Base.WindowsAgent.DeviceOrganizationInfo[] GetDeviceOrganizationInfos();
        /// <summary>
        /// The includes list type is also taken by GenerateDevicesReportExcelData.
        /// osVersionLessThan is a System.Version rather than a string.
        /// </summary>
        Base.WindowsAgent.DevicesStatusFiltered GetDevicesStatusFiltered(
            int itemId, List<Base.WindowsAgent.DevicesReportParametersTask> includes, Version osVersionLessThan);

        #region Commands
        /// <summary>
        /// Reads by device id and device user Guid together, while GetDeviceCommandsByDeviceId
        /// takes the id alone.
        /// </summary>
        DeviceCommandInfo[] GetDeviceCommands(int deviceId, Guid deviceUserGuid);
        DeviceCommandInfo[] GetDeviceCommandsByDeviceId(int deviceId);
        DeviceCommandInfo GetDeviceCommandById(int commandId);
        /// <summary>
        /// command is typed object, so any value compiles here and any type mismatch can only show
        /// up at run time.
        /// </summary>
        int AddDeviceCommand(int deviceId, object command, bool allowMulitpleForDevice);
        int AddDeviceUserCommand(int deviceId, object command, bool allowMulitple);
        int DeleteDeviceCommand(int id);
        #endregion

        #region User Password Change
        bool UserPasswordIsValid(Guid deviceGuid, string username, string password);
        void PasswordChangeNotify(Guid deviceGuid, string username, string password);
        #endregion

        #region WinAgent DeviceSettings

        void SetDeviceSettings(int deviceId, Base.WindowsAgent.DeviceSettings settings);
        /// <summary>
        /// checkQuota defaults to true, so callers pass false to opt out.
        /// </summary>
        Base.WindowsAgent.DeviceSettings GetDeviceSettingsWithPolicies(int deviceId, bool checkQuota = true);

        void UpdateDeviceSettingsAdLastLoginResult(Guid guid, bool result, string message);
        void UpdateDeviceSettingsVeeamLastConnectResult(Guid guid, bool result, string message);
        Base.WindowsAgent.DeviceSettings GetDeviceSettingsByGuid(Guid guid);
        #endregion

        #region WinAgent Backup
        /// <summary>
        /// Takes the int deviceId, while the sync and time-mark calls below take the device Guid.
        /// </summary>
        void ForceFullBackupSync(int deviceId);
        void SyncBackups(Guid deviceGuid, Base.WindowsAgent.BackupPackage package);
        Base.WindowsAgent.BackupTimeMark GetBackupTimeMark(Guid deviceGuid);

        List<UserInfo> GetDeviceBackupUsers();
        /// <summary>
        /// userId is nullable here and in several report reads below, including the metric details,
        /// report events, objects by date and report policy.
        /// </summary>
        DataTable GetDeviceBackupMetrics(int? userId);
        DataTable GetDeviceBackupMetricDetails(int? userId, Base.WindowsAgent.BackupReportMetric metric);
        DateTime? GetLatestDeviceBackupReportDate();
        Base.WindowsAgent.BackupReportEvent[] GetBackupReportEvents(Base.WindowsAgent.BackupReportViewType viewType, int? userId, DateTime start, DateTime end);
        DataTable GetBackupReportObjectsByDate(int? userId, DateTime date, int? result, int? category, Base.WindowsAgent.BackupReportMetric metric);
        DataTable GetBackupReportObjectCopies(int deviceId, int objectId, int? result);
        DataTable GetObjectHistory(int deviceId, Guid objectId, DateTime date);
        DataTable GetObjectBriefHistory(int deviceId, Guid objectId, DateTime date);
        Base.WindowsAgent.BackupRestorePoint[] GetBackupReportCopyRestorePoints(int deviceId, int copyId);
        Base.WindowsAgent.BackupJobSession GetBackupJobSession(int deviceId, Guid id);
        Base.WindowsAgent.BackupStorage GetBackupStorage(int deviceId, Guid sessionId);
        Base.WindowsAgent.BackupRestorePointWithObject[] GetBackupRestorePoints(int deviceId, Guid storageId, DateTime date);

        Base.WindowsAgent.BackupJob GetBackupJob(int deviceId, Guid id);
        /// <summary>
        /// Three overloads: by device, object and date; the same plus maxLastSeenDaysCount,
        /// minCopiesCount and minRestorePointsCount thresholds; and by date alone.
        /// </summary>
        void GenerateDeviceBackupReport(int deviceId, Guid objectId,  DateTime date);
        void GenerateDeviceBackupReport(int deviceId, Guid objectId, DateTime date, int maxLastSeenDaysCount, int minCopiesCount, int minRestorePointsCount);
        void GenerateDeviceBackupReport(DateTime date);

        Base.WindowsAgent.BackupReportNotificationSettings GetNotificationSettings(int userId);
        void SetNotificationSettings(int userId, Base.WindowsAgent.BackupReportNotificationSettings settings);
        void SendNotificationLetters(DateTime date);
        /// <summary>
        /// date is nullable here, unlike the DateTime taken by the history reads above.
        /// </summary>
        Base.WindowsAgent.BackupReportObjectHistoryItem GetLastBackupReportObjectHistoryItem(int deviceId, Guid objectId, DateTime? date);
        void SetLastBackupReportObjectHistoryItem(int deviceId, Guid objectId, Base.WindowsAgent.BackupReportObjectHistoryItem item);

        Base.WindowsAgent.BackupReportPolicy GetBackupReportPolicyByDate(int? userId, DateTime date);
        #endregion

        int ResetAipSettings(int deviceId);

        /// <summary>
        /// Writes to a directory and file name given by the caller and returns a ResultObject,
        /// while the ExcelData methods return a MemoryStream instead.
        /// </summary>
        Core.Common.ResultObjects.ResultObject GenerateDevicesReportFile(
            int itemId, int packageId, string directory, string file, bool excludeDeviceStorage, int organizationLocationId);
        /// <summary>
        /// Takes the DevicesStatusFiltered that GetDevicesStatusFiltered returns, along with the
        /// same includes list type.
        /// </summary>
        System.IO.MemoryStream GenerateDevicesReportExcelData(Base.WindowsAgent.DevicesStatusFiltered filterDevices,
            List<Base.WindowsAgent.DevicesReportParametersTask> includes, bool showDriveInfo);

        System.IO.MemoryStream GeneratDevicesUnsignedDriversReportExcelData(List<DeviceInfo> filteredDevices);

        Core.Common.ResultObjects.ResultObject GenerateMissingUpdatesReportFile(
            int itemId, int packageId, string directory, string file);

        #region Missing updates
        /// <summary>
        /// The DevicesWithOrg returned here is the input of both report reads below. Their two
        /// lists are in turn the inputs of GenerateMissingUpdatesDevicesExcelData.
        /// </summary>
        Base.WindowsAgent.MissingUpdatesReport.DevicesWithOrg GetDevicesWithOrg(int itemId);

        List<Base.WindowsAgent.MissingUpdatesReport.MissingUpdateDevice> GetMissingUpdatesDevicesReport(
            Base.WindowsAgent.MissingUpdatesReport.DevicesWithOrg devicesWithOrg);

        List<Base.WindowsAgent.MissingUpdatesReport.OrganizationMissingUpdatesInfo> GetOrganizationMissingUpdatesInfoReport(
            Base.WindowsAgent.MissingUpdatesReport.DevicesWithOrg devicesWithOrg);
        System.IO.MemoryStream GenerateMissingUpdatesDevicesExcelData(
            List<Base.WindowsAgent.MissingUpdatesReport.MissingUpdateDevice> missingUpdateDevices,
            List<Base.WindowsAgent.MissingUpdatesReport.OrganizationMissingUpdatesInfo> organizationMissingUpdatesInfoReport);
        #endregion

        Core.Common.ResultObjects.ResultObject GenerateDevicesSoftwareReportFile(int itemId, int packageId, string directory, string file);
        Core.Common.ResultObjects.ResultObject GenerateUnknownLocationsDevicesReportFile(
            int itemId, int packageId, string directory, string file);

        #region winagent collections
        /// <summary>
        /// Agent settings are looked up by id, by device Guid with or without a device type, or by
        /// item id and device type. GetWinAgentSettingsDefault takes no key at all.
        /// </summary>
        Base.WindowsAgent.WinAgentSettings GetWinAgentSettings(int id);
        Base.WindowsAgent.WinAgentSettings GetWinAgentSettingsDefault();
        int CreateOrUpdateWinAgentSettings(Base.WindowsAgent.WinAgentSettings settings);
        DataTable GetWinAgentSettingsDataSource(int? itemId);
        void DeleteWinAgentSettings(int id);
        void ResetWinAgentSettings(int itemId, int settingId);
        void SetDeviceWinAgentSettings(int deviceId, int? settingId);
        Base.WindowsAgent.WinAgentSettings GetWinAgentSettingsByDeviceGuid(Guid deviceGuid);
        Base.WindowsAgent.WinAgentSettings GetWinAgentSettingsByDeviceGuidType(Guid deviceGuid, DeviceType deviceType);
        Base.WindowsAgent.WinAgentSettings GetWinAgentSettingsByItemId(int itemId, DeviceType deviceType);
        /// <summary>
        /// settingId is nullable here, as in GetDevicesPaged and RegisterDevice.
        /// </summary>
        OrganizationDeviceSettings GetOrganizationDeviceSettingsBySettingId(int itemId, int? settingId, DeviceType deviceType);
        OrganizationDeviceSettings GetOrganizationDeviceSettingsByLogin(DeviceType deviceType, string login);
        OrganizationDeviceSettings GetOrganizationDeviceSettingsByDeviceGuid(Guid deviceGuid);
        List<AppEntity> GetInstallersByDeviceGuid(Guid deviceGuid);
        #endregion

        void SetUpdateInProcess(Guid guid, bool value);
        /// <summary>
        /// The log file arrives as a byte array with its fileName and is addressed by device Guid
        /// and userId.
        /// </summary>
        void SendLogsEmail(Guid guid, int userId, string fileName, byte[] file);
        void RemoveDeviceFromAzureIoTHub(Guid deviceGuid);

        Base.WindowsAgent.TelemetryInfo[] GetTelemetry(int deviceId, DateTime dateStart, DateTime dateEnd);

        void UpdateIntuneCompliantStatuses();
        bool IsRemoteAdUser(int accountId);
        DeviceInfo[] GetDevicesByAccountId(int accountId);
    }
}
