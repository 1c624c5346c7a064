/*
 * Defines the WCF operations that clients call on the agent service: password notifications, app
 * and registry repair, heartbeat, settings and credential queries, scheduled tasks, Windows
 * updates and Azure AD migration control. Every member is an OperationContract with the default
 * request-reply pattern, so even the void operations make the caller wait for the service's reply
 * or fault.
 */
using TalleRex.Desktop.Agent.Common.Model;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using System;
using System.ServiceModel;
using System.Timers;

namespace TalleRex.Desktop.Agent.Common.Interfaces
{
    [ServiceContract]
    public interface IServiceManager
    {
        /// <summary>
        /// This operation and PasswordFilter have explicit Action strings that leave out the
        /// contract name. The other operations get WCF's default action, built from the tempuri.org
        /// namespace, the contract name and the method name. Renaming the interface or those
        /// methods changes their actions but not these two.
        /// </summary>
        [OperationContract(Action = "http://tempuri.org/PasswordChangeNotify")]
        bool PasswordChangeNotify(string username, string password, string key);
        
        [OperationContract(Action = "http://tempuri.org/PasswordFilter")]
        bool PasswordFilter(string username, string password, string key);

        [OperationContract]
        string GetLatestVersionOfApplication();
        
        [OperationContract]
        void ResetChoco();
        
        [OperationContract]
        void RepairRegistry();
        
        [OperationContract]
        void RestartExplorerProcess();

        [OperationContract]
        void SetupApiKey(ApiKeyModel apiKey);

        /// <summary>
        /// The key type comes from the Settings namespace, so client and service must share that
        /// enum definition.
        /// </summary>
        [OperationContract]
        string GetCommonSettings(Settings.CommonSettingKeys key);

        /// <summary>
        /// HeartbeatResult keeps WrongToken and UnauthorizedAccess apart from Failed, so callers
        /// can react to authorization problems on their own.
        /// </summary>
        [OperationContract]
        HeartbeatResult Heartbeat(bool isFull, Guid userGuid, string loggedUserName, string userToken);
        
        [OperationContract]
        void ResetHeartbeatCache();

        [OperationContract]
        void UpdateAppliction();
        
        [OperationContract]
        void ResetOrgAndDeviceSettings();

        [OperationContract]
        bool ApiKeyIsSet();

        [OperationContract]
        string[] GetTrustedSites();

        [OperationContract]
        void CreateWingetUserScheduledTask(string taskName, string userName, string userSid);

        [OperationContract]
        void CreateCleanupUserScheduledTask(string taskName, string userName, string userSid, bool runTask);

        [OperationContract]
        string GetPoweredByText();

        [OperationContract]
        void SyncWindowsAutopilotState();

        [OperationContract]
        bool IsWingetSupportedByOS();

        [OperationContract]
        bool IsJwtTokenValid();

        [OperationContract]
        OrganizationDeviceSettings GetOrgSettings();

        [OperationContract]
        bool RemapDrivesButtonVisible();

        [OperationContract]
        bool MicrosoftLoginButtonVisible();

        [OperationContract]
        CredentialModel GetCredentialsForChange(string username);

        [OperationContract]
        void SetUserlessCredential(string username, string password);

        [OperationContract]
        string GetUserlessDomainName();

        [OperationContract]
        void SetScreenSaverPolicy(string sidValue);

        [OperationContract]
        bool IsUserlessInstallation();

        [OperationContract]
        bool InstallWindowsUpdates();

        [OperationContract]
        void AddFeatureRegKeyForWindows10IfNotExists();

        [OperationContract]
        void AddSupportLocking();

        /// <summary>
        /// The nullable return lets the service report no device type without a sentinel enum
        /// member.
        /// </summary>
        [OperationContract]
        DeviceType? GetDeviceType();

        [OperationContract]
        void RepairSettings();

        [OperationContract]
        void StartAzureAdMigration(string currentUserSid, string destUsername);

        [OperationContract]
        void Reboot(int t);

        /// <summary>
        /// Returned as decimal gigabytes, so fractional amounts avoid binary floating-point
        /// rounding.
        /// </summary>
        [OperationContract]
        decimal GetMissingSpaceForMigrationGb(string currentUserSid);

        [OperationContract]
        bool IsDeviceReadyForMigration(string destinationUpn, string userWamDefaultSet);

        [OperationContract]
        void ReportMigrationStartingError(string description);

        [OperationContract]
        void RollbackMigration();

        [OperationContract]
        void NotifyMigrationCopyCompleted(string sid);

        [OperationContract]
        bool IsWuRebootReminderNeeded();

        [OperationContract]
        bool IsMigrationInProgress();

        [OperationContract]
        bool GetUserMigrationActivated();

        [OperationContract]
        void SetUserMigrationActivated(bool activated);

        [OperationContract]
        void SyncMigrationStatusFromServer();

        [OperationContract]
        void ResetIoTConnectionString();

        [OperationContract]
        bool IsOrgMigrationModeEnabled();

        [OperationContract]
        bool IsAzureAdJoined();
    }
}
