using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using Microsoft.Win32;
using TalleRex.Desktop.Agent.Common.Configuration;
using TalleRex.Desktop.Agent.Common.Interfaces;
using TalleRex.Desktop.Agent.Common.Model;
using TalleRex.Desktop.Agent.Common.Service.Services.AdSync;
using TalleRex.Desktop.Agent.Common.Service.Services.Intall;
using TalleRex.Desktop.Agent.Common.Service.Setting;
using TalleRex.Desktop.Agent.Common.Services;
using TalleRex.Desktop.Agent.Common.Settings;
using TalleRex.EnterpriseServer.Base.PasswordFilter;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using AzureAdMigrationStatus = TalleRex.EnterpriseServer.Base.WindowsAgent.AzureAdMigrationStatus;

namespace TalleRex.Desktop.Agent.Common.Service.Services
{
    /// <summary>
    /// The agent service's side of the local WCF contract (ProjectConfiguration.ServiceHostUrl and
    /// ServiceHostPipeUrl) that the user-session programs call through ServiceManagerProxy. Each
    /// operation forwards to the service's singletons. Per-user migration operations act on the
    /// calling Windows user (the WCF caller, else the active console user).
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ServiceManager : IServiceManager
    {
        private static readonly Log Log = Common.Log.ForType(typeof(ServiceManager));

        private static OrganizationDeviceSettings OrgSettings => Singleton<SystemSettingsService>.Inst.OrgSettings;

        private static string CallerSid =>
            ServiceSecurityContext.Current?.WindowsIdentity?.User?.Value ?? CurrentUserSidHelper.GetActiveLoggedOnUserSid();

        private static Exception NotCalled(string operation) =>
            new NotSupportedException(operation + " is part of the contract, but no program of this agent calls it.");

        /// <summary>
        /// Called by the password filter DLL when a domain password changes; with AD sync on, the
        /// new password is synced to the user.
        /// </summary>
        public bool PasswordChangeNotify(string username, string password, string key)
        {
            if (!AdSyncService.Inst.IsAdSyncEnabled())
                return false;
            AdSyncService.Inst.SyncAdUserPassword(username, password);
            return true;
        }

        /// <summary>
        /// The filter DLL's policy question, handed on to the enterprise server
        /// (esPasswordFilter/PasswordFilter), whose answer decides; without server access, or when
        /// the call fails, the password is refused.
        /// </summary>
        public bool PasswordFilter(string username, string password, string key) =>
            Singleton<SystemApiService>.Inst.GetFromApi<bool>(Singleton<SystemApiService>.Inst.GetAgentAccessModel(), "/esPasswordFilter/PasswordFilter", false,
                new PasswordFilterRequestModel { Username = username, Password = password, Key = key });

        public string GetLatestVersionOfApplication() => throw NotCalled(nameof(GetLatestVersionOfApplication));

        public void ResetChoco() => throw NotCalled(nameof(ResetChoco));

        public void RepairRegistry()
        {
            RegistryMigration.EnsureDeviceSettingsKey();
            RegistryMigration.MigrateIfNeeded();
        }

        /// <summary>
        /// Ends the shells; Windows starts Explorer again for the signed-in user.
        /// </summary>
        public void RestartExplorerProcess()
        {
            foreach (var explorer in Process.GetProcessesByName("explorer"))
            {
                try { explorer.Kill(); }
                catch (Exception e) { Log.Warn(e, "RestartExplorerProcess"); }
            }
        }

        public void SetupApiKey(ApiKeyModel apiKey) => Singleton<SystemApiService>.Inst.SetApiKey(apiKey);

        public string GetCommonSettings(CommonSettingKeys key)
        {
            switch (key)
            {
                case CommonSettingKeys.ComputerGuid:
                    return GuidService.Inst.GetDeviceGuid().ToString();
                case CommonSettingKeys.AzureAdMigrationStatus:
                    return MigrationRegistry.GetGlobalStatus();
                case CommonSettingKeys.EntraMigrationStatus:
                    return MigrationRegistry.GetStatus(CallerSid) ?? MigrationRegistry.GetGlobalStatus();
            }
            return DeviceSettingOf.TryGetValue(key, out DeviceSettingKeys deviceKey) || Enum.TryParse(key.ToString(), out deviceKey) ? DeviceSettings.Inst[deviceKey] : null;
        }

        /// <summary>
        /// The common settings that the user-session programs ask for under another name than the
        /// device setting that holds them.
        /// </summary>
        private static readonly Dictionary<CommonSettingKeys, DeviceSettingKeys> DeviceSettingOf = new Dictionary<CommonSettingKeys, DeviceSettingKeys>
        {
            { CommonSettingKeys.MapDrivesEnabled, DeviceSettingKeys.DriveMappingEnabled },
            { CommonSettingKeys.AutomaticOutlookSignatureEnabled, DeviceSettingKeys.EmailSignatureEnabled },
            { CommonSettingKeys.AutomaticOutlookSignatureDisableRoaming, DeviceSettingKeys.DisableOutlookRoamingSignature },
            { CommonSettingKeys.AutomaticOutlookSignaturePrefix, DeviceSettingKeys.EmailSignaturePrefix },
            { CommonSettingKeys.DriveMappingProviderWebDavDomains, DeviceSettingKeys.DriveMappingProvider },
            { CommonSettingKeys.ExcludedCloudFoldersProviders, DeviceSettingKeys.DriveMappingProvider },
        };

        public HeartbeatResult Heartbeat(bool isFull, Guid userGuid, string loggedUserName, string userToken) =>
            HeartbeatService.Inst.Heartbeat(isFull, userGuid, loggedUserName, userToken);

        public void ResetHeartbeatCache() => HeartbeatService.Inst.ResetCache();

        public void UpdateAppliction() => Singleton<UpdateService>.Inst.UpdateApplication();

        public void ResetOrgAndDeviceSettings() => SystemSettingsService.Inst.ResetOrgAndDeviceSettings();

        public bool ApiKeyIsSet() => Singleton<SystemApiService>.Inst.GetApiKey() != null;

        public string[] GetTrustedSites() =>
            OrgSettings?.TrustedSites?.Select(s => s.Url).Where(u => !string.IsNullOrEmpty(u)).ToArray() ?? new string[0];

        public void CreateWingetUserScheduledTask(string taskName, string userName, string userSid) =>
            ApplicationsUpdateService.Inst.CreateUserSchedulerTask(taskName, userName, userSid);

        /// <summary>
        /// A weekly task in the user's name that runs Disk Cleanup with the organization's profile.
        /// </summary>
        public void CreateCleanupUserScheduledTask(string taskName, string userName, string userSid, bool runTask)
        {
            Singleton<ProcessService>.Inst.StartSilentProcess("schtasks",
                $"/Create /F /TN \"{taskName}\" /TR \"cleanmgr.exe /sagerun:64\" /SC WEEKLY /RU \"{userName}\" /IT", null);
            if (runTask)
                Singleton<ProcessService>.Inst.StartSilentProcess("schtasks", $"/Run /TN \"{taskName}\"", null);
        }

        public string GetPoweredByText() => ApplicationsUpdateService.Inst.GetPoweredByText();

        public void SyncWindowsAutopilotState()
        {
            var settings = OrgSettings;
            if (settings != null)
                Singleton<WindowsAutopilotService>.Inst.Sync(settings);
        }

        public bool IsWingetSupportedByOS() => ApplicationsUpdateService.Inst.IsWingetSupportedByOS();

        public bool IsJwtTokenValid() => AuthenticationService.Inst.IsTokenValid;

        public OrganizationDeviceSettings GetOrgSettings() => OrgSettings;

        public bool RemapDrivesButtonVisible() => OrgSettings?.DriveMappingEnabled ?? false;

        public bool MicrosoftLoginButtonVisible() => OrgSettings?.MicrosoftLoginEnabled ?? false;

        public CredentialModel GetCredentialsForChange(string username) =>
            Singleton<ChangeCredentialsService>.Inst.GetCredentialsForChange(username);

        public void SetUserlessCredential(string username, string password) =>
            DeviceSettingsHelper.SetCredentials(DeviceSettings.Inst, DeviceSettingKeys.SystemLevelCredential, username, password);

        public string GetUserlessDomainName() => DeviceSettings.Inst[DeviceSettingKeys.UserlessDomainName];

        /// <summary>
        /// Writes the organization's screen saver policy into the user's hive (HKEY_USERS\sid).
        /// </summary>
        public void SetScreenSaverPolicy(string sidValue)
        {
            var settings = OrgSettings;
            if (settings == null || string.IsNullOrEmpty(sidValue))
                return;
            using (var key = Registry.Users.CreateSubKey(sidValue + @"\Software\Policies\Microsoft\Windows\Control Panel\Desktop"))
            {
                if (settings.ScreenSaverEnabled)
                {
                    key.SetValue("ScreenSaveActive", "1");
                    key.SetValue("ScreenSaveTimeOut", (settings.ScreenSaverTimeOut * 60).ToString());
                    key.SetValue("ScreenSaverIsSecure", settings.ScreenSaverIsSecure ? "1" : "0");
                }
                else
                {
                    key.DeleteValue("ScreenSaveTimeOut", false);
                    key.DeleteValue("ScreenSaverIsSecure", false);
                }
            }
        }

        public bool IsUserlessInstallation() => DeviceSettingsHelper.Get<bool>(DeviceSettings.Inst, DeviceSettingKeys.IsUserlessInstallation);

        public bool InstallWindowsUpdates() => WindowsService.Inst.InstallUpdates();

        public void AddFeatureRegKeyForWindows10IfNotExists() => throw NotCalled(nameof(AddFeatureRegKeyForWindows10IfNotExists));

        public void AddSupportLocking() => throw NotCalled(nameof(AddSupportLocking));

        public DeviceType? GetDeviceType() => WindowsService.Inst.DeviceType;

        /// <summary>
        /// The repair engine run in the service when no user is signed in: the settings key is
        /// restored and the organization's applications are installed or removed as set.
        /// </summary>
        public void RepairSettings()
        {
            RepairRegistry();
            Singleton<InstallAsyncQueue>.Inst.InstallOrRemoveIfNeed();
        }

        /// <summary>
        /// Starts the user's migration: the context is stored, the status becomes Started, and the
        /// UserMigrator runs once at the user's next sign-in.
        /// </summary>
        public void StartAzureAdMigration(string currentUserSid, string destUsername)
        {
            Log.Info($"StartAzureAdMigration: {currentUserSid} -> {destUsername}");
            MigrationRegistry.SetContext(currentUserSid, new AzureAdMigrationContext
            {
                CurrentUserSid = currentUserSid,
                NewUserName = destUsername,
                AadJoined = IsAzureAdJoined()
            });
            MigrationRegistry.SetStatus(currentUserSid, AzureAdMigrationStatus.Started.ToString());
            MigrationRegistry.SetShellSetUtc(currentUserSid, DateTime.UtcNow);
            using (var runOnce = Registry.Users.CreateSubKey(currentUserSid + @"\Software\Microsoft\Windows\CurrentVersion\RunOnce"))
            {
                var migrator = Path.Combine(Path.GetDirectoryName(typeof(ServiceManager).Assembly.Location) ?? string.Empty, ProjectNames.UserMigratorName + ".exe");
                runOnce.SetValue(ProjectNames.UserMigratorName, "\"" + migrator + "\"");
            }
            AzureAdMigrationService.ReportStatus(currentUserSid, AzureAdMigrationStatus.Started, null);
        }

        public void Reboot(int t) =>
            Singleton<ProcessService>.Inst.StartProcess("shutdown", "-r -f -t " + t, ProcessWindowStyle.Hidden, true, false, true);

        /// <summary>
        /// How many GB the system drive lacks to hold a second copy of the user's profile (0 when
        /// it has room).
        /// </summary>
        public decimal GetMissingSpaceForMigrationGb(string currentUserSid)
        {
            string profilePath;
            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProfileList\" + currentUserSid, false))
                profilePath = key?.GetValue("ProfileImagePath") as string;
            if (string.IsNullOrEmpty(profilePath) || !Directory.Exists(profilePath))
                return 0;

            long size = 0;
            foreach (var file in new DirectoryInfo(profilePath).EnumerateFiles("*", SearchOption.AllDirectories))
            {
                try { size += file.Length; } catch (IOException) { }
            }
            var free = new DriveInfo(Path.GetPathRoot(profilePath)).AvailableFreeSpace;
            const decimal gb = 1024m * 1024 * 1024;
            return Math.Max(0, Math.Round((size - free) / gb, 2));
        }

        /// <summary>
        /// The migration preflight: a destination account is named, the edition is supported,
        /// BitLocker is off and no Autopilot enrollment is running.
        /// </summary>
        public bool IsDeviceReadyForMigration(string destinationUpn, string userWamDefaultSet)
        {
            var ready = !string.IsNullOrEmpty(destinationUpn)
                && AzureAdMigrationService.IsWindowsEditionSupported()
                && !AzureAdMigrationService.IsBitLockerActive()
                && !AzureAdMigrationService.IsAutopilotEnrollmentInProgress();
            Log.Info($"IsDeviceReadyForMigration({destinationUpn}, WamDefaultSet {userWamDefaultSet}): {ready}");
            return ready;
        }

        public void ReportMigrationStartingError(string description)
        {
            var sid = CallerSid;
            MigrationRegistry.SetStatus(sid, AzureAdMigrationStatus.StartingError.ToString());
            AzureAdMigrationService.ReportStatus(sid, AzureAdMigrationStatus.StartingError, description);
        }

        /// <summary>
        /// Drops the caller's migration state, so the migration can be started again.
        /// </summary>
        public void RollbackMigration()
        {
            MigrationRegistry.DeleteAll(CallerSid);
            MigrationRegistry.SetUserMigrationActivated(false);
        }

        public void NotifyMigrationCopyCompleted(string sid)
        {
            MigrationRegistry.SetStatus(sid, AzureAdMigrationStatus.CopyCompleted.ToString());
            AzureAdMigrationService.ReportStatus(sid, AzureAdMigrationStatus.CopyCompleted, null);
        }

        public bool IsWuRebootReminderNeeded() => WindowsService.Inst.RebootPending && !WindowsService.Inst.IsUpdateInProgress;

        public bool IsMigrationInProgress() => MigrationRegistry.HasAnyActiveMigration();

        public bool GetUserMigrationActivated() => MigrationRegistry.GetUserMigrationActivated();

        public void SetUserMigrationActivated(bool activated) => MigrationRegistry.SetUserMigrationActivated(activated);

        public void SyncMigrationStatusFromServer() => Singleton<AzureAdMigrationService>.Inst.SyncMigrationStatusFromServer();

        /// <summary>
        /// Forgets the IoT connection string; the next heartbeat asks the server for a new one.
        /// </summary>
        public void ResetIoTConnectionString() => CleanupService.Inst.RemoveAzureIoT();

        public bool IsOrgMigrationModeEnabled() => OrgSettings?.OrgMigrationModeEnabled ?? false;

        public bool IsAzureAdJoined() => WindowsService.Inst.GetAzureAdInfo()?.AzureAdJoined ?? false;
    }
}
