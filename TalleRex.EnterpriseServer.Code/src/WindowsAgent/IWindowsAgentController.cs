/*
 * Declares the server's operations for agent-managed Windows devices: registration and heartbeats,
 * queued device commands, settings profiles, backup and Veeam reporting, diagnostic bundle upload
 * and analysis, application and Intune catalog management, and report files. Devices are addressed
 * either by an integer id or by a Guid. Many members also take an optional orgItemId that defaults
 * to null. Members returning Task are asynchronous and the rest are synchronous. Several report
 * members come in pairs, where one gathers data for an item id and another turns that prepared
 * data into a MemoryStream or byte array.
 */
using System;
using System.IO;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Data;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;
using TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceHealth;
using TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesReport;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Infos;
using TalleRex.EnterpriseServer.Base.WindowsAgent.MissingUpdatesReport;
using TalleRex.EnterpriseServer.Base.WindowsAgent.ScreenConnect;
using TalleRex.EnterpriseServer.Base.WindowsAgent.VeeamO365;
using TalleRex.EnterpriseServer.Base.WindowsAgent.WindowsAutopilotTemplate;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    /// <summary>
    /// Implementers must supply both the synchronous and the Task-returning members. The calls the
    /// desktop agent makes for itself are grouped at the end.
    /// </summary>
    public interface IWindowsAgentController
    {
        string GetDownloadAgentUrl();
        /// <summary>
        /// With only a Guid, withInfo is false and orgItemId is null. The result is the base
        /// DeviceInfoBase type, not the DeviceInfo returned by the id overload below.
        /// </summary>
        DeviceInfoBase GetDevice(Guid guid, bool withInfo = false, int? orgItemId = null);
        /// <summary>
        /// withInfo has no default here, unlike the Guid overload, so every caller states it.
        /// clearPasswords defaults to false, so a caller must pass true to request it.
        /// </summary>
        DeviceInfo GetDevice(int id, bool withInfo, bool clearPasswords = false);
        /// <summary>
        /// Takes only the id and offers neither the withInfo nor the clearPasswords switch of the
        /// overload above.
        /// </summary>
        DeviceInfo GetDeviceWithoutCheckAccessAndNoInfo(int id);
        /// <summary>
        /// Rows are selected by startRow and maximumRows. deleted is a nullable bool, so null is a
        /// third value distinct from true and false. organizationLocationId defaults to -1,
        /// settingId to null, and withInfo to true, the opposite of GetDevice's false default.
        /// </summary>
        DevicesPaged GetDevicesPaged(int itemId, string filterColumns, string filterValue, string sortColumn, int startRow, int maximumRows, bool? deleted, int organizationLocationId = -1, int? settingId = null, bool withInfo = true);
        /// <summary>
        /// Same parameters and defaults as GetDevicesPaged, but the page is produced
        /// asynchronously.
        /// </summary>
        Task<DevicesPaged> GetDevicesPagedWithRealTimeInfo(int itemId, string filterColumns, string filterValue,
            string sortColumn, int startRow, int maximumRows, bool? deleted, int organizationLocationId = -1, int? settingId = null,
            bool withInfo = true);
        DeviceUserInfo GetDeviceUser(Guid deviceUserGuid);
        List<DeviceUserInfo> GetDeviceUsers(int deviceId, int itemId);
        /// <summary>
        /// needAzureIoT and firstHeartbeat have no defaults, so every caller passes both. settingId
        /// is nullable but still required, so null must be written out when no setting applies.
        /// </summary>
        int RegisterDevice(
            Guid userGuid, Guid deviceGuid, DeviceType deviceType, string userName, string deviceName,
            int itemId, int accountId, bool needAzureIoT, bool firstHeartbeat, int? settingId);

        int UpdateLastHeartbeat(Guid deviceGuid);

        /// <summary>
        /// Unlike UpdateLastHeartbeat above, which takes only the device Guid, this also accepts a
        /// nullable user Guid and an optional org item id.
        /// </summary>
        int LightHeartbeat(Guid deviceGuid, Guid? userGuid, int? orgItemId = null);

        /// <summary>
        /// organizationLocationId is nullable, so null is an accepted location value.
        /// setLocationByUser is passed alongside it as a separate flag.
        /// </summary>
        void UpdateDeviceOrgLocationById(int deviceId, int? organizationLocationId, bool setLocationByUser);
        void UpdateDeviceDisableIpBasedLocation(int deviceId, bool disableIpBasedLocation);

        OrgEntities[] GetAllOrgDevices(int[] orgItemIds);

        /// <summary>
        /// This check and the two below take the same device Guid and API key. This one adds a
        /// login, the next drops it, and the third returns int? instead of bool.
        /// </summary>
        bool CheckLoginGuidApiKeyAccess(string login, Guid deviceGuid, string apiKey);

        bool CheckGuidApiKeyAccess(Guid deviceGuid, string apiKey);

        int? CheckGuidApiKeyAccessAndGetOrgItemId(Guid deviceGuid, string apiKey);

        /// <summary>
        /// orgItemId is nullable but has no default, so callers pass it explicitly.
        /// throwIfException defaults to false.
        /// </summary>
        bool CheckUserlessCredentials(string login, string password, int? orgItemId, bool throwIfException = false);

        DeviceUserlessCredentials GetUserlessKey(int itemId);

        /// <summary>
        /// Returns void, so a caller that needs the renewed key reads it back through
        /// GetUserlessKey.
        /// </summary>
        void RenewUserlessKey(int itemId, UserlessKeyLifetime lifeTime);

        /// <summary>
        /// RepairSettings and RebootDevice return an int, while RenameDevice and
        /// ReinstallScreenConnectClient below return nothing.
        /// </summary>
        int RepairSettings(int deviceId);

        int RebootDevice(int deviceId);

        void RenameDevice(int deviceId, string name);

        void ReinstallScreenConnectClient(int deviceId);

        /// <summary>
        /// Takes the new password as a plain string together with the user principal name.
        /// </summary>
        void ChangeCredentials(int accountId, string userPrincipalName, string password);

        /// <summary>
        /// Only email and deviceId are required. profile defaults to
        /// DiagnosticCollectionProfile.Screenshot, generateDiagnosis to false, and complaint and
        /// ticketId to null.
        /// </summary>
        void SendLogs(
            string email,
            int deviceId,
            DiagnosticCollectionProfile profile = DiagnosticCollectionProfile.Screenshot,
            bool generateDiagnosis = false,
            string complaint = null,
            int? ticketId = null);
        /// <summary>
        /// Accepts one prepared SendLogsCoommand instead of the separate arguments that SendLogs
        /// takes.
        /// </summary>
        void DispatchDiagnosticCollection(
            int deviceId,
            SendLogsCoommand command);
        Task DispatchUndeliveredDiagnosticCollections(int deviceId);
        /// <summary>
        /// complaint defaults to null, so a profile can be requested for a device with no complaint
        /// text.
        /// </summary>
        Task<DiagnosticProfileRecommendation> GetRecommendedDiagnosticProfile(int deviceId, string complaint = null);
        /// <summary>
        /// Needs both the bundle Guid and the bundle id. orgItemId and requestedByUserId are
        /// nullable but have no defaults.
        /// </summary>
        Task DiagnoseAndNotifyDiagnosticBundleBackgroundTask(Guid bundleGuid, int bundleId, int deviceId, int? orgItemId, int? requestedByUserId, string complaint);

        void SetFriendlyName(int deviceId, string friendlyName);

        void UpdateDeviceName(int deviceId, string name);

        /// <summary>
        /// The log type, source and message are passed separately, and an int comes back.
        /// </summary>
        int AddDeviceLog(int deviceId, WriteLogCommandLogType logType, string source, string message);

        int UpdateAgent(int deviceId);

        /// <summary>
        /// InstallUpdates and HideWindowsUpdate return an int, while the three remediation calls
        /// below return void. HideWindowsUpdate identifies the update by its title string.
        /// </summary>
        int InstallUpdates(int deviceId);
        int HideWindowsUpdate(int deviceId, string updateTitle);
        void RemediateWindowsUpdate(int deviceId);
        void RebuildWmiRepository(int deviceId);
        void RecheckCloudUpdateStatus(int deviceId);

        /// <summary>
        /// Takes no arguments, so nothing about a device or organization goes into the generated
        /// key.
        /// </summary>
        string GenerateApiKey();

        int SetUserlessRegistred(int deviceId);

        int SendDeleteDeviceCommand(int deviceId);

        /// <summary>
        /// The firewall action arrives as a FirewallCommand value and an int comes back, like the
        /// other device command methods.
        /// </summary>
        int SendFirewallCommand(int deviceId, FirewallCommand cmd);

        int SetInfo(int deviceId, string info);

        /// <summary>
        /// Returns a plain int rather than int?, so the result type itself cannot signal that no
        /// location matched.
        /// </summary>
        int GetLocationByIPAddress(string ipAddress, int orgItemId);

        void DeleteDevice(Guid guid);

        /// <summary>
        /// SetDeviceAntivirusStatus and SetDeviceApiKey are keyed by device Guid rather than id.
        /// Only SetDeviceApiKey accepts the optional orgItemId.
        /// </summary>
        int SetDeviceAntivirusStatus(Guid guid, string status);

        int SetDeviceApiKey(Guid guid, string apiKey, int? orgItemId = null);

        string GetLatestAgentVersionNumber();

        string GetGeoLocationApiKey();
        /// <summary>
        /// Returns a decimal array for one organization location, and the array length is not
        /// fixed.
        /// </summary>
        Task<decimal[]> GeocodeOrganizationLocation(int orgItemId, int organizationLocationId);

        DeviceOrganizationInfo[] GetDeviceOrganizationInfos();
        /// <summary>
        /// The asynchronous overload starts from an item id and the synchronous one from an already
        /// loaded device list. The final flag is named isWin11Compatible in one overload and
        /// filterWin11Compatible in the other.
        /// </summary>
        Task<DevicesStatusFiltered> GetDevicesStatusFiltered(int itemId, List<DevicesReportParametersTask> includes, Version osVersionLessThan, bool isWin11Compatible);
        DevicesStatusFiltered GetDevicesStatusFiltered(List<DeviceInfo> devices, List<DevicesReportParametersTask> includes, Version osVersionLessThan, bool filterWin11Compatible);

        /// <summary>
        /// The command is typed as object, so any payload type compiles. allowMulitpleForDevice
        /// must be stated. iotEnabled and expiryTimeUtc default to null, so no expiry is passed
        /// unless the caller gives one.
        /// </summary>
        int AddDeviceCommand(int deviceId, object command, bool allowMulitpleForDevice, bool? iotEnabled = null, DateTime? expiryTimeUtc = null);

        /// <summary>
        /// This method and PasswordChangeNotify receive a username and a plaintext password string
        /// for a device identified by Guid.
        /// </summary>
        bool UserPasswordIsValid(Guid deviceGuid, string username, string password);

        void PasswordChangeNotify(Guid deviceGuid, string username, string password);

        void SetDeviceSettings(int deviceId, DeviceSettings settings);

        DeviceSettings GetDeviceSettings(int deviceId);
        /// <summary>
        /// checkQuota defaults to true, so a caller passes false to request the settings without
        /// that check.
        /// </summary>
        DeviceSettings GetDeviceSettingsWithPolicies(int deviceId, bool checkQuota = true);

        BackupReportPolicy GetDeviceBackupReportPolicy(int deviceId);

        /// <summary>
        /// This method and the two below share one shape: a device Guid, a bool result and a
        /// message. They differ only in which last result they update.
        /// </summary>
        void UpdateDeviceSettingsAdLastLoginResult(Guid guid, bool result, string message);

        void UpdateDeviceSettingsVeeamLastConnectResult(Guid guid, bool result, string message);

        void UpdateDeviceSettingsVeeamO365LastConnectResult(Guid guid, bool result, string message);

        DeviceSettings GetDeviceSettingsByGuid(Guid guid);

        void ResetVeeamCheckpoint(int deviceId);
        void ForceVeeamSync(int deviceId);

        void SyncBackups(Guid deviceGuid, BackupPackage package);

        BackupTimeMark GetBackupTimeMark(Guid deviceGuid);

        List<UserInfo> GetDeviceBackupUsers();
        /// <summary>
        /// userId is nullable here and in the report queries that follow, so null is accepted as
        /// well as a specific user.
        /// </summary>
        DataTable GetDeviceBackupMetrics(int? userId);
        DataTable GetDeviceBackupMetricDetails(int? userId, BackupReportMetric metric);
        DateTime? GetLatestDeviceBackupReportDate();
        BackupReportEvent[] GetBackupReportEvents(BackupReportViewType viewType, int? userId, DateTime start, DateTime end);
        /// <summary>
        /// result and category are nullable ints, so either filter can be left as null.
        /// </summary>
        DataTable GetBackupReportObjectsByDate(int? userId, DateTime date, int? result, int? category, BackupReportMetric metric);
        DataTable GetBackupReportObjectCopies(int deviceId, int objectId, int? result);
        /// <summary>
        /// GetObjectHistory and GetObjectBriefHistory take identical arguments: a device id, an
        /// object Guid and a date.
        /// </summary>
        DataTable GetObjectHistory(int deviceId, Guid objectId, DateTime date);
        DataTable GetObjectBriefHistory(int deviceId, Guid objectId, DateTime date);
        BackupRestorePoint[] GetBackupReportCopyRestorePoints(int deviceId, int copyId);
        BackupJobSession GetBackupJobSession(int deviceId, Guid id);
        BackupStorage GetBackupStorage(int deviceId, Guid sessionId);
        BackupRestorePointWithObject[] GetBackupRestorePoints(int deviceId, Guid storageId, DateTime date);
        BackupJob GetBackupJob(int deviceId, Guid id);

        /// <summary>
        /// Three overloads of GenerateDeviceBackupReport. The first takes an object and a date. The
        /// second adds four integer thresholds: maxLastSeenDaysCount, minCopiesCount,
        /// minRestorePointsCount and minRpoDaysAllowed. The third takes only a date and returns a
        /// Task.
        /// </summary>
        void GenerateDeviceBackupReport(int deviceId, Guid objectId, DateTime date);
        void GenerateDeviceBackupReport(int deviceId, Guid objectId, DateTime date, int maxLastSeenDaysCount,
            int minCopiesCount, int minRestorePointsCount, int minRpoDaysAllowed);
        Task GenerateDeviceBackupReport(DateTime date);

        BackupReportNotificationSettings GetNotificationSettings(int userId);

        void SetNotificationSettings(int userId, BackupReportNotificationSettings settings);

        Task SendNotificationLetters(DateTime date);

        /// <summary>
        /// date is nullable, so the last history item can be requested without naming a day.
        /// </summary>
        BackupReportObjectHistoryItem GetLastBackupReportObjectHistoryItem(int deviceId, Guid objectId, DateTime? date);

        void SetLastBackupReportObjectHistoryItem(int deviceId, Guid objectId, BackupReportObjectHistoryItem item);

        BackupReportPolicy GetBackupReportPolicyByDate(int? userId, DateTime date);
        int ResetAipSettings(int deviceId);
        /// <summary>
        /// Produces the file bytes asynchronously. organizationLocationId and groupByLocation are
        /// required here, while GetDevicesPaged gives organizationLocationId a default of -1.
        /// </summary>
        Task<byte[]> GenerateDevicesReportFile(int itemId, int packageId, string directory, string file, bool excludeDeviceStorage, int organizationLocationId, bool groupByLocation);
        /// <summary>
        /// Builds the workbook from a DevicesStatusFiltered result, such as the one
        /// GetDevicesStatusFiltered returns.
        /// </summary>
        MemoryStream GenerateDevicesReportExcelData(
            DevicesStatusFiltered filterDevices,
            List<DevicesReportParametersTask> includes,
            bool showDriveInfo,
            bool hideTpm,
            bool groupByLocation);
        /// <summary>
        /// Extends GenerateDevicesReportExcelData with per-task report lists keyed by
        /// DevicesReportParametersTask, plus an includeUnmanagedDevices flag and an array of
        /// unmanaged devices.
        /// </summary>
        MemoryStream GenerateExcelByDevicesReportData(
            DevicesStatusFiltered filterDevices,
            List<DevicesReportParametersTask> includes,
            bool showDriveInfo,
            bool hideTpm,
            bool groupByLocation,
            Dictionary<DevicesReportParametersTask, List<DeviceReportBase>> devicesReports,
            bool includeUnmanagedDevices,
            ManagedDeviceInfo[] unmanagedDevices);
        MemoryStream GeneratDevicesUnsignedDriversReportExcelData(
            List<DeviceInfo> filteredDevices);
        /// <summary>
        /// The types chain into a pipeline. GetDevicesForMissingUpdatesReport yields a
        /// DevicesWithOrg, which both list builders below accept. Their two lists are then the
        /// inputs of GenerateMissingUpdatesDevicesExcelData.
        /// </summary>
        Task<byte[]> GenerateMissingUpdatesReportFile(int itemId, int packageId, string directory, string file);
        Task<DevicesWithOrg> GetDevicesForMissingUpdatesReport(int itemId);
        List<MissingUpdateDevice> GetMissingUpdatesDevicesReport(DevicesWithOrg devicesWithOrg);
        List<OrganizationMissingUpdatesInfo> GetOrganizationMissingUpdatesInfoReport(DevicesWithOrg devicesWithOrg);
       MemoryStream GenerateMissingUpdatesDevicesExcelData(
            List<MissingUpdateDevice> missingUpdateDevices,
            List<OrganizationMissingUpdatesInfo> organizationMissingUpdatesInfoReport);
        /// <summary>
        /// GenerateDevicesSoftwareReportFile and GenerateUnknownLocationsDevicesReportFile return
        /// bytes synchronously, unlike the Task-returning report file methods above.
        /// </summary>
        byte[] GenerateDevicesSoftwareReportFile(int itemId, int packageId, string directory, string file);

        byte[] GenerateUnknownLocationsDevicesReportFile(int itemId, int packageId, string directory, string file);

        WinAgentSettings GetWinAgentSettings(int id);

        WinAgentSettings GetWinAgentSettingsDefault();

        /// <summary>
        /// CreateOrUpdateWinAgentSettings has a sendCommand flag that SaveWinAgentSettings does
        /// not. Both return an int.
        /// </summary>
        int CreateOrUpdateWinAgentSettings(WinAgentSettings settings, bool sendCommand);

        int SaveWinAgentSettings(WinAgentSettings settings);

        /// <summary>
        /// Takes the same nullable itemId as GetWinAgentSettingsDataList but returns a DataTable
        /// instead of a typed list.
        /// </summary>
        DataTable GetWinAgentSettingsDataSource(int? itemId);

        void DeleteWinAgentSettings(int id);

        void ResetWinAgentSettings(int itemId, int settingId);

        /// <summary>
        /// settingId is nullable, so null is an accepted value when assigning settings to a device.
        /// </summary>
        Task SetDeviceWinAgentSettings(int deviceId, int? settingId);

        WinAgentSettings GetWinAgentSettingsByDevice(DeviceInfo device);

        /// <summary>
        /// This lookup and the two after it find settings in different ways: by device Guid with an
        /// includePasswords switch, by device Guid and DeviceType, or by item id and DeviceType.
        /// </summary>
        WinAgentSettings GetWinAgentSettingsByDeviceGuid(Guid deviceGuid, bool includePasswords);

        WinAgentSettings GetWinAgentSettingsByDeviceGuidType(Guid deviceGuid, DeviceType deviceType);

        WinAgentSettings GetWinAgentSettingsByItemId(int itemId, DeviceType deviceType);

        /// <summary>
        /// The other overload further down takes a non-nullable settingId and no DeviceType. A
        /// two-argument call binds there, and passing null for the setting requires this
        /// three-argument form.
        /// </summary>
        OrganizationDeviceSettings GetOrganizationDeviceSettingsBySettingId(int itemId, int? settingId, DeviceType deviceType);

        OrganizationDeviceSettings GetOrganizationDeviceSettingsByLogin(DeviceType deviceType, string login);

        OrganizationDeviceSettings GetOrganizationDeviceSettingsByDeviceGuid(Guid deviceGuid, int? orgItemId = null);

        List<AppEntity> GetInstallersByDeviceGuid(Guid deviceGuid);

        List<WinAgentSettingsDataModel> GetWinAgentSettingsDataList(int? itemId);

        void SetUpdateInProcess(Guid guid, bool value, int? orgItemId = null);

        /// <summary>
        /// The log file arrives as a byte array. mailRequestGuid is nullable and required, while
        /// orgItemId is optional.
        /// </summary>
        void SendLogsEmail(Guid guid, byte[] file, Guid? mailRequestGuid, int? orgItemId = null);

        /// <summary>
        /// Returns the upload ticket. Only this call of the upload group accepts orgItemId.
        /// </summary>
        Task<DiagnosticBundleUploadTicket> BeginDiagnosticBundleUpload(Guid deviceGuid,
            DiagnosticBundleUploadBeginRequest request, int? orgItemId = null);
        /// <summary>
        /// CompleteDiagnosticBundleUpload and AbandonDiagnosticBundleUpload are keyed by the device
        /// Guid. Completion reports a bool, while abandoning takes the bundle Guid and a reason
        /// string and returns no value.
        /// </summary>
        Task<bool> CompleteDiagnosticBundleUpload(Guid deviceGuid,
            DiagnosticBundleUploadCompleteRequest request);

        Task AbandonDiagnosticBundleUpload(Guid deviceGuid, Guid bundleGuid, string reason);

        Task ReportDiagnosticBundleProgress(Guid deviceGuid, DiagnosticBundleProgressRequest request);

        Task<DeviceDiagnosticBundleInfo[]> GetDeviceDiagnosticBundles(int deviceId, int? orgItemId = null);

        Task<DeviceDiagnosticBundleInfo> GetDeviceDiagnosticBundle(int bundleId, int? orgItemId = null);

        Task<string> GetDeviceDiagnosticBundleDigest(int bundleId, int? orgItemId = null);

        DeviceAutoDeepDivePolicy GetDeviceAutoDeepDivePolicy(int deviceId);

        Task<DeviceDiagnosticAnalysisInfo> AnalyseDiagnosticBundle(int bundleId, string complaint,
          int? orgItemId = null, int? ticketId = null);

        /// <summary>
        /// Identifies the signature by its string and the look-back span by a count of days.
        /// </summary>
        Task<DiagnosticSignatureFleet> GetDiagnosticSignatureFleet(string signature, int days, int? orgItemId = null);

        /// <summary>
        /// refresh defaults to false, so a caller must pass true to request a refresh.
        /// </summary>
        Task<List<DeviceTicketInfo>> GetDeviceTickets(int deviceId, bool refresh = false);

        DeviceProcessRingInfo GetDeviceProcessRing(int deviceId);

        Task<DeviceDiagnosticAnalysisInfo[]> GetDiagnosticBundleAnalyses(int bundleId, int? orgItemId = null);

        Task<DeviceDiagnosticAnalysisInfo> GetLatestDiagnosticBundleAnalysis(int bundleId, int? orgItemId = null);

        Task<DeviceDiagnosticTimelineInfo> GetLatestDiagnosticBundleTimeline(int bundleId, int? orgItemId = null);

        Task<DiagnosticBundleArtifact> GetDiagnosticBundleArtifact(int bundleId, string path, int? orgItemId = null);

        Task<bool> DeleteDiagnosticBundleAnalysis(int analysisId, int? orgItemId = null);

        Task<bool> DeleteDeviceDiagnosticBundle(int bundleId, int? orgItemId = null);

        /// <summary>
        /// Takes the verdict as an enum and the actual cause as free text. The stored feedback
        /// comes back and can be listed with GetDiagnosisFeedback.
        /// </summary>
        Task<DiagnosticAnalysisFeedback> SubmitDiagnosisFeedback(int analysisId, DiagnosisFeedbackVerdict verdict,
            string actualCause, int? orgItemId = null);

        Task<DiagnosticAnalysisFeedback[]> GetDiagnosisFeedback(int analysisId, int? orgItemId = null);

        /// <summary>
        /// sendTo is a string supplied together with the bundle id.
        /// </summary>
        Task<DiagnosticBundleDownloadLink> CreateDiagnosticBundleDownloadLink(int bundleId, string sendTo,
            int? orgItemId = null);

        Task<DiagnosticBundleRedemption> GetDiagnosticBundleDirectDownload(int bundleId,
            int? orgItemId = null);

        Task<DiagnosticBundleAssistantLink> GetDiagnosticBundleAssistantLink(int bundleId,
            int? orgItemId = null);

        /// <summary>
        /// The two redemption calls take no orgItemId. One is keyed by a link code and caller IP
        /// address, the other by a token Guid and pincode. Both return the same
        /// DiagnosticBundleRedemption type as GetDiagnosticBundleDirectDownload.
        /// </summary>
        Task<DiagnosticBundleRedemption> RedeemDiagnosticBundlePublicLink(string linkCode, string ipAddress);

        Task<DiagnosticBundleRedemption> RedeemDiagnosticBundleDownloadLink(Guid tokenGuid, string pincode);

        void RemoveDeviceFromAzureIoTHub(Guid deviceGuid, int? orgItemId = null);

        TelemetryInfo[] GetTelemetry(int deviceId, DateTime dateStart, DateTime dateEnd);

        void UpdateIntuneCompliantStatuses();

        bool IsRemoteAdUser(int accountId);

        DeviceInfo[] GetDevicesByAccountId(int accountId);

        /// <summary>
        /// exclusionReasonUpdatedBy is nullable, so the exclusion data can be written without
        /// naming who changed it.
        /// </summary>
        void UpdateDeviceExclusionReasonData(int deviceId, bool excludeFromIntuneCompliance, string exclusionReason, int? exclusionReasonUpdatedBy);

        string GetUniqueDeviceName(int deviceId);

        DeviceRenamedResult DeviceRenamed(Guid deviceGuid, string name, int? orgItemId = null);

        void UpdateDeviceIpGeolocationDataId(int deviceId, int? ipGeolocationDataId);

        /// <summary>
        /// Users and groups share the same filter, sort, startRow and maximumRows paging arguments.
        /// </summary>
        DeviceLocalUsersPaged GetDeviceLocalUsers(int deviceId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);

        DeviceLocalGroupsPaged GetDeviceLocalGroups(int deviceId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);

        DeviceLocalUser GetDeviceLocalUser(Guid id);

        DeviceLocalGroup GetDeviceLocalGroup(Guid id);

        List<DeviceLocalGroup> GetDeviceLocalGroupsForUser(Guid localUserId);

        DeviceLocalUser[] GetDeviceUsersForLocalGroup(Guid localGroupId);

        List<DeviceLocalGroupWithUser> GetDeviceLocalGroupsForUserByItemId(int itemId);

        void SetLocalUsersInfo(int deviceId, LocalUsersInfo localUsersInfo);

        void DeleteLocalUserCommand(Guid localUserId);

        void UpdateLocalUserCommand(DeviceLocalUserToUpdate deviceLocalUserToUpdate);

        /// <summary>
        /// The new password is passed as a plain string, keyed only by the local user Guid.
        /// </summary>
        void ResetPasswordLocalUserCommand(Guid localUserId, string newPassword);

        byte[] GenerateDevicesLocalUsersReportExcel(int itemId);
        /// <summary>
        /// The void method and the Task-returning BackgroundTask variant below take the same email
        /// argument.
        /// </summary>
        void GenerateAllDevicesLocalUsersReportAndSendEmail(string emailToNotify);
        Task GenerateAllDevicesLocalUsersReportAndSendEmailBackgroundTask(string emailToNotify);
        /// <summary>
        /// HeartbeatCommandFlag can be read by device id or Guid but removed only by Guid.
        /// </summary>
        void RemoveHeartbeatCommandFlagByGuid(Guid guid, HeartbeatCommandFlag flag);
        HeartbeatCommandFlag GetHeartbeatCommandFlag(int deviceId);
        HeartbeatCommandFlag GetHeartbeatCommandFlagByGuid(Guid guid);
        DeviceCommandInfo[] GetDeviceCommandsByDeviceId(int deviceId);

        AzureLogAnalyticsWorkspace[] GetAzureLogAnalyticsWorkspaces(int itemId);

        AzureLogAnalyticsWorkspace GetAzureLogAnalyticsWorkspace(int id);

        /// <summary>
        /// Create returns an int for the new workspace. Update and Delete return nothing.
        /// </summary>
        int CreateAzureLogAnalyticsWorkspace(AzureLogAnalyticsWorkspace workspace);

        void UpdateAzureLogAnalyticsWorkspace(AzureLogAnalyticsWorkspace workspace);

        void DeleteAzureLogAnalyticsWorkspace(int id);

        bool IsLogAnalyticsPolicyEnabled();
        AzureLogAnalyticsWorkspace[] GetAzureLogAnalyticsWorkspacesBySP(int itemId);
        /// <summary>
        /// The element type is written with its full namespace because no using directive above
        /// imports it.
        /// </summary>
        MemoryStream GenerateWordpressReportExcelData(List<TalleRex.Providers.Base.ResultObjects.WordpressInfo> wordpressInfos);

        /// <summary>
        /// Requires both the device id and its Guid, plus the ScreenConnect id, client IP and user
        /// name.
        /// </summary>
        string GetScreenConnectFrameUrl(int deviceId, Guid deviceGuid, string screenConnectId, string clientIp, string userName);

        ScreenConnectTelemetry[] GetScreenConnectTimeLineTelemetry(Guid deviceGuid, string sessionId, DateTime startDate, DateTime endDate);
        void SyncVeeamO365Backups(Guid deviceGuid, VeeamO365Package package);
        VeeamO365JobSession GetVeeamO365JobSession(int id);
        VeeamO365Job GetVeeamO365Job(int id);
        /// <summary>
        /// result and category are nullable enums, so either filter can be left as null.
        /// </summary>
        VeeamO365ReportObjectRow[] GetVeeamO365ReportObjectsByDate(int? userId, DateTime date, BackupReportObjectResult? result, BackupReportObjectCategory? category);
        /// <summary>
        /// Pages by pageIndex and pageSize rather than the startRow and maximumRows used by the
        /// device grids.
        /// </summary>
        PagedData<VeeamO365ReportObjectSessionRow> GetVeeamO365ReportObjectSessions(int pageIndex, int pageSize, int reportId);
        int CreateDeviceForApiKey(Guid guid, int orgItemId);
        void SendOrgDeviceSettingsChangedCommands(int settingId);
        bool IsDeviceOperationSystemMeetSla(int deviceId);

        OsServicingCatalog GetOsServicingCatalog();
        /// <summary>
        /// Setting and deleting a family both return an OsServicingRefreshResult. Deletion is keyed
        /// by OS name and major version number.
        /// </summary>
        OsServicingRefreshResult SetOsServicingFamily(OsServicingFamilyUpdate update);
        OsServicingRefreshResult DeleteOsServicingFamily(string osName, int major);
        OrganizationDeviceSettings GetOrganizationDeviceSettingsBySettingId(int itemId, int settingId);
        /// <summary>
        /// The two overloads are told apart only by argument count. This one takes an organization
        /// name and a setting name, and the other takes a single group name.
        /// </summary>
        string GetWsusComputerGroupName(string orgName, string settingName);

        string GetWsusComputerGroupName(string groupName);

        string GetWsusCertificate(Guid deviceGuid);

        string GetAgentLatestVersionByPackageName(string packageName);

        void DeleteLocalGroupCommand(Guid groupId);

        void UpdateLocalGroupCommand(DeviceLocalGroup deviceLocalGroup);

        /// <summary>
        /// AddUserToLocalGroupCommand and DeleteUserFromGroupCommand need the device id as well as
        /// the group and user Guids. DeleteLocalGroupCommand and UpdateLocalGroupCommand above work
        /// from the group alone.
        /// </summary>
        void AddUserToLocalGroupCommand(int deviceId, Guid groupId, Guid userId);
        void DeleteUserFromGroupCommand(int deviceId, Guid groupId, Guid userId);

        Task SetVeeamO365ObjectArchived(int deviceId, string veeamId, bool archived);
        /// <summary>
        /// The object is identified by device id and a veeamId string. The model returned here is
        /// written back with SetVeeamO365ObjectEditModel.
        /// </summary>
        Task<VeeamO365ObjectEditModel> GetVeeamO365ObjectEditModel(int deviceId, string veeamId);
        Task SetVeeamO365ObjectEditModel(VeeamO365ObjectEditModel model);

        /// <summary>
        /// GetDeviceLite has five overloads: asynchronous by Guid or id, synchronous by Guid or id,
        /// and a Guid form with a nullable deleted switch further down. Because deleted has no
        /// default, a call with only a Guid binds to the one-parameter overload.
        /// </summary>
        Task<DeviceInfoLite> GetDeviceLiteAsync(Guid guid);

        Task<DeviceInfoLite> GetDeviceLiteAsync(int id);

        DeviceInfoLite GetDeviceLite(Guid guid);

        DeviceInfoLite GetDeviceLite(int id);

        void UpdateScreenConnectId(Guid deviceGuid, string clientId);

        /// <summary>
        /// The filter is an expression tree over DeviceInfoEntity rather than a compiled delegate.
        /// </summary>
        void UpdateInfoOfAllDevices(Expression<Func<DeviceInfoEntity, bool>> where);

        /// <summary>
        /// Maps each status to a count. The property variant below nests a second dictionary keyed
        /// by value string, so a property maps to value and count pairs.
        /// </summary>
        Dictionary<DeviceFilterStatus, int> GetDeviceGridStatusFilters(DevicesFilter filter);
        Dictionary<DevicePropertyFilter, Dictionary<string, int>> GetDeviceGridPropertyFilters(DevicesFilter filter);
        /// <summary>
        /// facets names the requested groupings as strings, just as fields selects the projected
        /// columns in GetDeviceProjectionsByFilter.
        /// </summary>
        DeviceFacets GetDeviceFacets(DevicesFilter filter, string[] facets);

        DevicesPaged GetDevicesPagedByFilter(DevicesFilterPaged filter);
        DeviceSummariesPaged GetDeviceSummariesByFilter(DevicesFilterPaged filter);
        DeviceSummary[] GetDeviceSummariesByIds(int[] deviceIds);
        DeviceProjectionsPaged GetDeviceProjectionsByFilter(DevicesFilterPaged filter, string[] fields);
        DeviceUpdateDiagnosticsResult GetDeviceUpdateDiagnostics(DevicesFilterPaged filter);

        int GetDevicesCountByOrgItemId(int orgItemId);

        OrganizationLocation[] GetDevicesOrgLocations(DevicesFilter filter);

        OrganizationUser[] GetDeviceRemoteAccessUsers(int deviceId);

        /// <summary>
        /// Set takes a single device id, while Add and Remove below take arrays of both device ids
        /// and account ids.
        /// </summary>
        void SetDeviceRemoteAccessUsers(int deviceId, int[] accountIds);

        void AddDeviceRemoteAccessUsers(int[] deviceIds, int[] accountIds);

        void RemoveDeviceRemoteAccessUsers(int[] deviceIds, int[] accountIds);

        DeviceInfoLiteExt[] GetDevicesByRemoteAccessAccountId(int accountId);

        DeviceInfo[] GetMyDevices(int accountId);

        /// <summary>
        /// orgItemId is nullable in the application members, so null is accepted as well as a
        /// specific organization.
        /// </summary>
        Task<ApplicationInfo> GetApplicationById(int? orgItemId, int id);

        /// <summary>
        /// Pages by pageSize and pageIndex with a searchColumn, searchInput and orderBy string.
        /// </summary>
        Task<PagedData<ApplicationInfo>> GetApplicationsPaged(int? orgItemId, bool isIntuneAppsOnly, int pageSize, int pageIndex,
            string searchColumn, string searchInput, string orderBy);

        /// <summary>
        /// Takes an array of Intune app ids and returns an int-to-int dictionary.
        /// </summary>
        Task<Dictionary<int, int>> GetApplicationIdsByIntuneAppIds(int? orgItemId, int[] intuneAppIds);

        Task<PagedData<ApplicationDeviceInfo>> GetApplicationDevicesPaged(int? orgItemId, int applicationId, int pageSize, int pageIndex,
            string searchColumn, string searchInput, string orderBy);

        Task SetDeviceApplications(int deviceId, List<DeviceInfo_App> applications);

        Task<byte[]> ExportApplications(int? orgItemId);

        Task<byte[]> ExportApplicationDevices(int? orgItemId, int applicationId);

        bool AnyRemoteAdDevice(int orgItemId);

        void ClearIncompleteRegistrationDevices();

        Task<DeviceMapInfo[]> GetDevicesOnMapByFilter(DevicesFilterPaged filter, bool geoLocationApiEnabled);

        bool CheckDevicesAccess(int orgItemId);

        /// <summary>
        /// timeoutSeconds defaults to 300, which is five minutes, and count is required.
        /// </summary>
        Task<DefenderRecommendationInfo[]> GetDefenderRecommendations(int orgItemId, int count, int timeoutSeconds = 300);

        DeviceActiveUsersHistoryItem[] GetLoginHistoryByLocalUserId(Guid localUserId);

        Task<UnmanagedDevicesPaged> GetUnmanagedDevices(UnmanagedDevicesFilterPaged filter);

        /// <summary>
        /// GetManagedDevice looks up by name alone. GetManagedDeviceByOrg and
        /// GetDeviceByManagedDeviceIdForOrg add an org item id to their lookups.
        /// </summary>
        Task<ManagedDeviceInfo> GetManagedDevice(string deviceName);

        Task<ManagedDeviceInfo[]> GetManagedDevicesByOrg(int orgItemId);

        Task<DeviceInfo> GetDeviceByManagedDeviceId(Guid deviceId);

        Task<ManagedDeviceInfo> GetManagedDeviceByOrg(int orgItemId, string deviceName);

        Task<DeviceInfo> GetDeviceByManagedDeviceIdForOrg(Guid deviceId, int orgItemId);

        OrgItemInfo[] GetOrgsWithAgentDevices(int userId);

        UpdateDashboardAggregates GetUpdateDashboardAggregates(UpdateDashboardFilter filter);

        DeviceUpdateDiagnosticsResult GetDashboardDevicesPaged(UpdateDashboardFilter filter);

        UpdateDashboardQualityThresholds GetUpdateDashboardQualityThresholds();

        int SaveUpdateDashboardQualityThresholds(UpdateDashboardQualityThresholds thresholds);

        DexDashboardAggregates GetDexDashboardAggregates(DexDashboardFilter filter);

        DeviceDexDiagnosticsResult GetDexDashboardDevicesPaged(DexDashboardFilter filter);

        Task DeleteUnmanagedDevices(int orgItemId, string[] devicesIds);

        Task SyncManagedDevices(int orgItemId);

        void RunWindowsDiskCleanup(int deviceId);

        Task RunWingetUpdates(int deviceId);

        DeviceUserInfo FindDeviceUserByAzureAdIdAndUsername(Guid azureAdId, string deviceUser);

        /// <summary>
        /// Adding and removing from the block list take an array of application ids.
        /// GetApplicationsWithBlockedUpdates reports by device Guid as strings.
        /// </summary>
        Task AddApplicationsToBlockList(int? orgItemId, int[] applicationIds);

        Task RemoveApplicationsFromBlockList(int? orgItemId, int[] applicationIds);

        Task<string[]> GetApplicationsWithBlockedUpdates(Guid deviceGuid);

        Task<List<DeviceAppGroupInfo>> GetDeviceAppGroups();

        Task<DeviceAppGroupInfo> GetDeviceAppGroup(int id);

        Task<int> CreateDeviceAppGroup(DeviceAppGroupInfo info);

        Task UpdateDeviceAppGroup(DeviceAppGroupInfo info);

        Task DeleteDeviceAppGroup(int id);

        Task AddAppsToDeviceAppGroup(int groupId, string[] appNames);

        Task RemoveAppsFromDeviceAppGroup(int groupId, string[] appNames);

        /// <summary>
        /// Takes an array of app names and returns a dictionary keyed by string.
        /// </summary>
        Task<Dictionary<string, DeviceAppGroupAppInfo>> GetDeviceAppGroupMembershipByAppNames(string[] appNames);
        void SendRebootRequiredLetter(List<DeviceInfo_AppUpdateInfo> appsUpdateInfo, int deviceId);

        DeviceDefenderStats GetDeviceDefenderStats(int deviceId);

        DeviceDefenderRecommendation[] GetDeviceDefenderRecommendations(int deviceId);

        DeviceDefenderVulnerability[] GetDeviceDefenderVulnerabilities(int deviceId);

        PagedData<DeviceDexEvent> GetDeviceDexEvents(
            int deviceId, DateTime dateStart, DateTime dateEnd,
            string filterColumn, string filterValue, string sortColumn,
            int startRow, int maximumRows);

        DeviceDexSummary GetDeviceDexSummary(int deviceId, DateTime dateStart, DateTime dateEnd);

        /// <summary>
        /// Same as the overload above but also receives an event array.
        /// </summary>
        DeviceDexSummary GetDeviceDexSummary(int deviceId, DateTime dateStart, DateTime dateEnd, DeviceDexEvent[] events);

        Task<DeviceStatsRollup> GetDeviceStats(int deviceId);

        /// <summary>
        /// Returns a nullable DexRollupIssue, so a caller must handle null.
        /// </summary>
        DexRollupIssue? GetDeviceRollupIssue(int deviceId);

        Task<DeviceStatsYearlySummary> GetDeviceStatsYearly(int deviceId);

        /// <summary>
        /// metrics is an array of names. bucket and stat are free strings rather than enums.
        /// </summary>
        TelemetryAggregation[] GetTelemetryAggregated(
            int deviceId, DateTime dateStart, DateTime dateEnd,
            string[] metrics, string bucket, string stat);

        /// <summary>
        /// groupBy is a string, and minSeverity is nullable so it can be left as null.
        /// </summary>
        DexEventCounts GetDeviceDexEventCounts(int deviceId, DateTime dateStart, DateTime dateEnd, string groupBy, int? minSeverity);

        DeviceDexSummary[] GetDeviceDexSummariesByFilter(DevicesFilterPaged filter, DateTime dateStart, DateTime dateEnd);

        DeviceAzureAdMigrationLogInfo[] GetDeviceAzureAdMigrationLog(int deviceId);

        AutopatchDeviceStatus GetAutopatchDeviceStatus(int deviceId);

        Task<CloudUpdateRingConfirmation> ConfirmCloudUpdateRing(Guid deviceGuid, int? orgItemId = null);

        Task<byte[]> ExportUnmanagedDevices(int orgItemId, UnmanagedDevicesFilterPaged filter);

        void ClearOldDeviceBackupReports();

        Task<int[]> GetDeviceNotificationGroups(int deviceId);

        Task<NotificationGroupInfo[]> GetDeviceLinkedGlobalNotificationGroups(int deviceId);

        Task<PagedData<DeviceInfo>> GetNotificationGroupDevices(int notificationGroupId, string filterValue, string orderBy, int pageSize, int pageIndex);

        Task DeleteDeviceNotificationGroupConnection(int deviceId, int notificationGroupId);

        /// <summary>
        /// Receives the full array of notification group ids for one device.
        /// DeleteDeviceNotificationGroupConnection above removes a single link.
        /// </summary>
        Task SetDeviceNotificationGroups(int deviceId, int[] notificationGroupIds);

        /// <summary>
        /// Upsert takes the disconnect time. Close takes the reconnect time and whether an online
        /// alert is wanted. Delete takes only the device id.
        /// </summary>
        Task UpsertDeviceConnectionAlertState(int deviceId, DateTime disconnectedAt);

        Task CloseDeviceConnectionOutage(int deviceId, DateTime connectedAt, bool onlineAlertWanted);

        Task DeleteDeviceConnectionAlertState(int deviceId);

        /// <summary>
        /// Both pending-alert queries return read-only lists. MarkConnectionAlertSent takes just a
        /// device id.
        /// </summary>
        Task<IReadOnlyList<DeviceConnectionAlertPending>> GetDevicesPendingOnlineAlert();

        Task MarkConnectionAlertSent(int deviceId);

        Task<IReadOnlyList<DeviceConnectionAlertPending>> GetDevicesPendingOfflineAlert();

        DeviceInfoLiteApiKey GetDeviceLiteWithApiKey(Guid guid);

        /// <summary>
        /// The ForOrg variant takes a non-nullable org item id, while GetDeviceOrgItemId returns
        /// int?.
        /// </summary>
        DeviceInfoLiteApiKey GetDeviceLiteWithApiKeyForOrg(Guid guid, int orgItemId);

        int? GetDeviceOrgItemId(Guid deviceGuid);

        Task SyncIntuneSettingsCatalog(int orgItemId);

        Task<IntuneSetting[]> GetOutdatedSettings();

        Task<OrganizationIntuneSetting[]> GetOrganizationOutdatedSettings(Organization organization, IntuneSetting[] outdatedSettings);

        /// <summary>
        /// GetIntuneSettings and GetIntuneSettingsForTemplate have identical parameter lists, with
        /// paging by pageSize and pageIndex and filtering by platform and category.
        /// </summary>
        Task<PagedData<IntuneSetting>> GetIntuneSettings(int templateId, string filterColumn, string filterValue,
            string orderBy, int pageSize, int pageIndex, IntuneSettingsPlatformType platform, string category);

        Task<PagedData<IntuneSetting>> GetIntuneSettingsForTemplate(int templateId, string filterColumn, string filterValue,
            string orderBy, int pageSize, int pageIndex, IntuneSettingsPlatformType platform, string category);

        Task<IntuneSetting[]> LoadTemplateIntuneCatalogSettings(DeviceIntuneSettings templateIntuneSettings, IntuneSettingsPlatformType platform);
        Task<IntuneSetting[]> LoadDependentIntuneCatalogSettings(string[] setingsIds);

        /// <summary>
        /// All three loaders return ImportedIntuneSettings. The sources are raw file bytes, an
        /// array of template ids, or the baseline templates for the given platform.
        /// </summary>
        Task<ImportedIntuneSettings> LoadIntuneCatalogSettingsFromFile(byte[] fileContent, IntuneSettingsPlatformType platform);

        Task<ImportedIntuneSettings> LoadIntuneCatalogSettingsFromTemplates(int[] templateIds, IntuneSettingsPlatformType platform);

        Task<ImportedIntuneSettings> LoadIntuneCatalogSettingsFromBaselineTemplates(IntuneSettingsPlatformType platform);
        Task<IntuneSetting[]> GetChildIntuneCatalogSettings(string settingId);
        WindowsAgentIntuneDeploySettingsView GetWindowsAgentIntuneDeploySettings(int orgItemId);

        void SetWindowsAgentIntuneDeploySettings(int orgItemId, WindowsAgentIntuneDeploySettingsView settings);

        Task<PagedData<IntuneDeviceTemplate>> GetIntuneDeviceTemplates(string filterValue, string orderBy,
            int pageSize, int pageIndex, IntuneSettingsPlatformType[] platforms);

        Task<string[]> GetIntuneSettingsCategories();

        Task<IntuneDeviceTemplate> GetIntuneDeviceTemplate(int templateId);

        Task DeleteIntuneDeviceTemplate(int templateId);

        Task UpdateIntuneDeviceTemplate(IntuneDeviceTemplate template);

        Task<int> CreateIntuneDeviceTemplate(IntuneDeviceTemplate template);

        /// <summary>
        /// deleted is a nullable bool with no default.
        /// </summary>
        DeviceInfoLite GetDeviceLite(Guid guid, bool? deleted);

        DeviceInfoLite GetDeviceLiteForOrg(Guid guid, int orgItemId);

        bool IsDeviceDeletedInOrg(Guid guid, int orgItemId);

        void EnsureDeviceForOrg(Guid guid, int orgItemId);

        /// <summary>
        /// deviceGuid defaults to null, so the check can run with only an item id and an entryPoint
        /// string.
        /// </summary>
        bool IsOrganizationItem(int itemId, string entryPoint, Guid? deviceGuid = null);

        void RecoverDeletedDevice(int id);

        Task<PagedData<IntuneAgentlessDeviceProfile>> GetIntuneDeviceAgentlessProfiles(string filterValue,
            string orderBy, int pageSize, int pageIndex, IntuneSettingsPlatformType[] platforms, int orgItemId);

        Task<IntuneAgentlessDeviceProfile> GetIntuneAgentlessDeviceProfile(int profileId);

        Task<int> CreateIntuneAgentlessDeviceProfile(IntuneAgentlessDeviceProfile profile);

        Task UpdateIntuneAgentlessDeviceProfile(IntuneAgentlessDeviceProfile profile);

        Task DeleteIntuneAgentlessDeviceProfile(int profileId);

        /// <summary>
        /// assetId is nullable, so null is an accepted value. GetDeviceIdByAssetId returns int?.
        /// </summary>
        Task UpdateDeviceAssetId(int deviceId, int? assetId);

        Task<int?> GetDeviceIdByAssetId(int assetId);

        Task<DeviceInfo[]> GetDevicesByUserId(int userId, DeviceType? deviceType);

        Task<string> ExportHardwareHash(int orgItemId);

        /// <summary>
        /// Returns a bool. DisableAzureAdMigration near the end has the same shape.
        /// </summary>
        Task<bool> EnableAzureAdMigration(int deviceId);

        Task<bool> IsOrgAzureAdMigrationEnabled(int orgItemId);

        /// <summary>
        /// This method and the migration calls below are keyed by device Guid with an optional
        /// orgItemId. GenerateJoinAadPackage returns the package bytes.
        /// </summary>
        Task<byte[]> GenerateJoinAadPackage(Guid deviceGuid, int? orgItemId = null);

        Task CleanupSourceTenantDevice(Guid deviceGuid, int? orgItemId = null);
        Task OffboardMdeDevice(Guid deviceGuid, int? orgItemId = null);

        Task<bool> IsSourceTenantDeviceDeleted(Guid deviceGuid, int? orgItemId = null);

        Task<bool> IsDeviceAutopilotRegistered(Guid deviceGuid, int? orgItemId = null);

        Task SetupTargetTenantDevice(Guid deviceGuid, int? orgItemId = null);

        /// <summary>
        /// Takes the status enum plus a free-text description.
        /// </summary>
        Task SetAzureAdMigrationStatus(Guid deviceGuid, AzureAdMigrationStatus status, string description, int? orgItemId = null);
        Task<byte[]> GetDevicesTemplateReportData(int templateId, int orgItemId);

        /// <summary>
        /// orgItemId is nullable in the Autopilot template members. Remove reports a bool, and Copy
        /// returns the new template.
        /// </summary>
        Task<IEnumerable<WindowsAutopilotTemplate>> GetWindowsAutopilotTemplates(int? orgItemId);
        Task<WindowsAutopilotTemplate> GetWindowsAutopilotTemplate(int? orgItemId, int id);
        Task<WindowsAutopilotTemplate> GetWindowsAutopilotTemplateDefault(int? orgItemId);
        Task<int> AddWindowsAutopilotTemplate(WindowsAutopilotTemplate windowsAutopilotTemplate);
        Task UpdateWindowsAutopilotTemplate(WindowsAutopilotTemplate windowsAutopilotTemplate);
        Task<bool> RemoveWindowsAutopilotTemplate(int? orgItemId, int id);
        Task<WindowsAutopilotTemplate> CopyWindowsAutopilotTemplate(int? orgItemId, int id);
        Task ResetWindowsAutopilotTemplateToDefault(int? orgItemId, int id);
        Task<IEnumerable<WindowsAutopilotTemplateLocaleListItem>> GetWindowsAutopilotTemplateLocaleList();
        Task<string> GetAssignedWindowsAutopilotProfileNameToDeviceSettings(int organizationId, WinAgentSettings settings);

        Task<PagedData<IntuneComplianceDevicesProfile>> GetIntuneComplianceProfiles(string filterValue, string orderBy,
            int pageSize, int pageIndex, IntuneCompliancePlatformType[] platforms);

        Task<PagedData<IntuneComplianceAgentlessProfile>> GetIntuneComplianceAgentlessProfiles(string filterValue,
            string orderBy, int pageSize, int pageIndex, IntuneCompliancePlatformType[] platforms, int orgItemId);

        Task DeleteIntuneComplianceTemplate(int templateId);

        Task<IntuneComplianceSetting[]> GetIntuneComplianceSettings();

        Task<IntuneComplianceDevicesProfile> GetIntuneComplianceProfile(int templateId);

        /// <summary>
        /// SetIntuneComplianceProfile and SetIntuneComplianceAgentlessProfile both return an int.
        /// </summary>
        Task<int> SetIntuneComplianceProfile(IntuneComplianceDevicesProfile profile);

        Task DeleteIntuneComplianceAgentlessProfile(int profileId);

        Task<int> SetIntuneComplianceAgentlessProfile(IntuneComplianceAgentlessProfile profile);

        Task<IntuneComplianceAgentlessProfile> GetIntuneComplianceAgentlessProfile(int profileId);



        WinAgentSettingsKeyInfo[] GetDeviceSettingsProfileKeys();

        /// <summary>
        /// The only synchronous member of this settings-edit group. The profile and template
        /// variants below return Tasks.
        /// </summary>
        ProfileSettingsEditResult UpdateDeviceSettingValues(int deviceId, DeviceSettingsEdit edit);

        Task<ProfileSettingsEditResult> UpdateDeviceSettingsProfileValues(int settingsId, WinAgentSettingsValueChange[] changes, string name);

        int CopyDeviceSettingsProfile(int sourceSettingsId, string name, int? orgItemId);

        /// <summary>
        /// baselinePolicy is nullable on update but a plain bool when a template is created with
        /// CreateIntuneDeviceTemplateWithSettings.
        /// </summary>
        Task<ProfileSettingsEditResult> UpdateIntuneDeviceTemplateSettingValues(int templateId,
            IntuneSettingValueChange[] changes, string name, bool? baselinePolicy);

        Task<int> CreateIntuneDeviceTemplateWithSettings(string name, IntuneSettingsPlatformType platform,
            bool baselinePolicy, IntuneSettingValueChange[] settings);

        Task<ProfileSettingsEditResult> UpdateIntuneAgentlessDeviceProfileSettingValues(int profileId,
            IntuneSettingValueChange[] changes);

        /// <summary>
        /// The agentless create methods take an org item id and an ownership type. The template and
        /// profile create methods take a name instead.
        /// </summary>
        Task<int> CreateIntuneAgentlessDeviceProfileWithSettings(int orgItemId, IntuneSettingsPlatformType platform,
            IntuneDeviceOwnershipType ownership, IntuneSettingValueChange[] settings);

        Task<ProfileSettingsEditResult> UpdateIntuneComplianceProfileSettingValues(int templateId,
            IntuneSettingValueChange[] changes, string name);

        Task<int> CreateIntuneComplianceProfileWithSettings(string name,
            IntuneComplianceProfilePlatform platform, IntuneSettingValueChange[] settings);

        Task<ProfileSettingsEditResult> UpdateIntuneComplianceAgentlessProfileSettingValues(int profileId,
            IntuneSettingValueChange[] changes);

        Task<int> CreateIntuneComplianceAgentlessProfileWithSettings(int orgItemId, IntuneComplianceProfilePlatform platform,
            IntuneDeviceOwnershipType ownership, IntuneSettingValueChange[] settings);

        Task<bool> DisableAzureAdMigration(int deviceId);

        /// <summary>
        /// The desktop agent's own calls, for the device, organization and login its token names.
        /// </summary>
        AgentResult Heartbeat(Guid deviceGuid, DeviceType deviceType, int itemId, string login, HeartbeatModel model);
        /// <summary>
        /// Keyed by device Guid and item id, while the user lookups below are keyed by item id and
        /// login.
        /// </summary>
        string GetAgentApiKey(Guid deviceGuid, int itemId);
        /// <summary>
        /// Returns two strings as an unnamed Tuple, so callers read them by Item1 and Item2.
        /// </summary>
        Tuple<string, string> GetAgentUserEmailSignature(int itemId, string login);
        MapiModel GetAgentUserMapiModel(int itemId, string login);
        /// <summary>
        /// Receives the username and password as plain strings and reports a bool asynchronously.
        /// </summary>
        Task<bool> IsUserValidForAadMigration(int itemId, string username, string password);
        string GetAgentUserMigrationDestinationUpn(int itemId, string login);
    }
}
