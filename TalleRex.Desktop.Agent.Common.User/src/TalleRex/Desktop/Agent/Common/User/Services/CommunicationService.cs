/*
 * Runs the user-side heartbeat and the org-migration work that follows it. Before each heartbeat,
 * stored user credentials are cleared if a machine-wide registry flag asks for it. The heartbeat
 * is then sent through the service manager, retrying once with a fresh token if the server reports
 * a wrong token. Afterwards the migration status is synced from the server. The full variant also
 * reads the local migration status and may run a device preflight, passing a user-context
 * WamDefaultSet value read from dsregcmd output. Failures in the sync, preflight, credential reset
 * and dsregcmd steps are logged as warnings and swallowed.
 */
namespace TalleRex.Desktop.Agent.Common.User.Services
{
    using Setting;
    using Common;
    using Model;
    using Settings;
    using HeartbeatResult = TalleRex.Desktop.Agent.Common.Model.HeartbeatResult;
    using System;
    using System.IO;
    using System.Linq;
    using System.Security.Principal;

    public class CommunicationService: Singleton<CommunicationService>
    {
        /// <summary>
        /// The private constructor keeps callers from creating instances with new.
        /// </summary>
        private CommunicationService() { }
        
        public void Heartbeat()
        {
            Log.Info("Heartbeat");
            // The sync runs after the heartbeat, and a failed sync is only logged. An exception
            // from the heartbeat itself is not caught here.
            Heartbeat(false);
            try
            {
                Singleton<ServiceManagerProvider>.Inst.GetServiceManager()
                    .SyncMigrationStatusFromServer();
            }
            catch (Exception ex) { Log.Warn(ex, "Heartbeat: SyncMigrationStatusFromServer failed (non-fatal)"); }
        }

        public void FullHeartbeat()
        {
            Log.Info("FullHeartbeat");
            Heartbeat(true);
            try
            {
                Singleton<ServiceManagerProvider>.Inst.GetServiceManager()
                    .SyncMigrationStatusFromServer();
            }
            catch (Exception ex) { Log.Warn(ex, "FullHeartbeat: SyncMigrationStatusFromServer failed (non-fatal)"); }
            // Preflight is reached only from the full heartbeat. It runs after the sync attempt,
            // whether or not the sync succeeded.
            RunMigrationPreflightIfEnabled();
        }

        /// <summary>
        /// Runs the org-migration preflight check depending on the local migration status:
        ///   Enabled — run preflight and mark the user migration as activated when it passes.
        ///   T2T mode, Disabled/PreflightPassed/StartingError — run preflight for visibility.
        ///   L2T mode, PreflightPassed/StartingError — run preflight for visibility unless the
        ///            device is already Entra-joined.
        /// Any other combination is skipped.
        /// </summary>
        private void RunMigrationPreflightIfEnabled()
        {
            try
            {
                // The status is compared below by exact, case-sensitive string match. Any
                // unmatched value, including null, falls through to the skip log at the end.
                var currentLocalStatus = Singleton<CommonSettings>.Inst[CommonSettingKeys.EntraMigrationStatus];
                var svcManager = Singleton<ServiceManagerProvider>.Inst.GetServiceManager();
                var isOrgMigrationMode = svcManager.IsOrgMigrationModeEnabled();

                var credential = Setting.UserSettingsHelper.GetCredentials(Singleton<Setting.UserSettings>.Inst, Setting.UserSettingKeys.TalleRexCredentias);
                string preflightUsername = credential != null && !string.IsNullOrEmpty(credential.Username) && credential.Username.Contains("@")
                    ? credential.Username
                    : null;

                // Enabled is checked before the mode and always returns. A failed preflight leaves
                // activation unchanged.
                if (currentLocalStatus == "Enabled")
                {
                    if (svcManager.IsDeviceReadyForMigration(preflightUsername, GetUserWamDefaultSet()))
                    {
                        svcManager.SetUserMigrationActivated(true);
                        Log.Info("RunMigrationPreflightIfEnabled: preflight passed, UserMigrationActivated set.");
                    }
                    return;
                }

                if (isOrgMigrationMode)
                {
                    if (currentLocalStatus == "Disabled" || currentLocalStatus == "PreflightPassed" || currentLocalStatus == "StartingError")
                    {
                        Log.Info($"RunMigrationPreflightIfEnabled: T2T mode, local status is '{currentLocalStatus}' — running preflight for visibility.");
                        // The result is discarded; only the Enabled branch acts on the preflight
                        // outcome.
                        svcManager.IsDeviceReadyForMigration(preflightUsername, GetUserWamDefaultSet());
                        return;
                    }
                }
                else
                {
                    if (currentLocalStatus == "PreflightPassed" || currentLocalStatus == "StartingError")
                    {
                        // In this mode, a device that already reports Azure AD join skips
                        // preflight even for a matching status.
                        bool isAfter = svcManager.IsAzureAdJoined();
                        if (isAfter)
                        {
                            Log.Info("RunMigrationPreflightIfEnabled: L2T mode but device IS Entra-joined — likely reading destination-org settings due to GetDeviceLite row race. Skipping.");
                            return;
                        }
                        Log.Info($"RunMigrationPreflightIfEnabled: L2T mode, local status is '{currentLocalStatus}' — running preflight for visibility.");
                        svcManager.IsDeviceReadyForMigration(preflightUsername, GetUserWamDefaultSet());
                        return;
                    }
                }

                Log.Info($"RunMigrationPreflightIfEnabled: local status is '{currentLocalStatus}', T2T={isOrgMigrationMode}, skipping.");
            }
            catch (Exception ex) { Log.Warn(ex, "RunMigrationPreflightIfEnabled: failed."); }
        }

        /// <summary>
        /// Heartbeat worker shared by Heartbeat (incremental) and FullHeartbeat (full).
        /// </summary>
        /// <param name="isFull">False = incremental heartbeat. True = full heartbeat.</param>
        private void Heartbeat(bool isFull)
        {
            // Reset user-level credentials if the service has set UserCredentialResetRequired (e.g., after org migration)
            CheckAndResetUserCredentialsIfRequired();

            // The token is logged only in shortened form through Ellipsis, and null is logged as
            // is.
            var token = Singleton<UserApiService>.Inst.GetUserLevelToken();
            var userGuid = Singleton<UserApiService>.Inst.GetUserGuid();
            var windowsUser = WindowsIdentity.GetCurrent().Name;
            var isSystem = WindowsIdentity.GetCurrent().IsSystem;

            Log.Info($"Do Heartbeat (token: {(token != null ? Common.Log.Ellipsis(token, 3) : token)}, userGuid: {userGuid}, userName: {windowsUser}, isSystem: {isSystem})");

            var result = Singleton<ServiceManagerProvider>.Inst.GetServiceManager()
                .Heartbeat(isFull, userGuid, windowsUser, token);
            // Only WrongToken triggers a retry, and only once. The token is reset so the next
            // fetch returns a new one.
            if (result == HeartbeatResult.WrongToken)
            {
                Log.Warn("Do Heartbeat token error. Second attempt.");
                Singleton<UserApiService>.Inst.ResetUserToken();
                token = Singleton<UserApiService>.Inst.GetUserLevelToken();
                // The retry's result is not inspected, so a second WrongToken ends the call with
                // only the earlier warning.
                Singleton<ServiceManagerProvider>.Inst.GetServiceManager()
                    .Heartbeat(isFull, userGuid, windowsUser, token);
            }
        }

        /// <summary>
        /// Checks if the service has set UserCredentialResetRequired flag (e.g., after org migration).
        /// If set, clears user credentials from UserSettings and the user-level JWT, then resets the flag.
        /// </summary>
        private void CheckAndResetUserCredentialsIfRequired()
        {
            try
            {
                var flag = Singleton<Common.Services.RegistryService>.Inst.GetHklmKey(
                    "SOFTWARE\\TalleRex\\DeviceSettings", "UserCredentialResetRequired", false);
                // The value is read as a string, so a boolean true (which stringifies as "True")
                // and the text "true" both trigger the reset. Null or any other value returns
                // without changes.
                if (flag == null || !string.Equals(flag.ToString(), "True", StringComparison.OrdinalIgnoreCase))
                    return;

                Log.Info("UserCredentialResetRequired flag detected — clearing user-level credentials and JWT for org migration.");

                // User-level: clear username/password and user-level JWT
                Singleton<Setting.UserSettings>.Inst[Setting.UserSettingKeys.TalleRexCredentias] = null;
                // The flag is cleared only after both resets succeed. If either one throws, the
                // catch leaves the flag set, and the reset is tried again on the next heartbeat.
                Singleton<UserApiService>.Inst.ResetUserToken();

                // Reset the flag
                Singleton<Common.Services.RegistryService>.Inst.SetHklmKey(
                    "SOFTWARE\\TalleRex\\DeviceSettings", "UserCredentialResetRequired", "", Microsoft.Win32.RegistryValueKind.Unknown);

                Log.Info("UserCredentialResetRequired: credentials cleared, flag reset.");
            }
            catch (Exception ex) { Log.Warn(ex, "CheckAndResetUserCredentialsIfRequired failed (non-fatal)."); }
        }

        /// <summary>
        /// Runs dsregcmd /status in USER context to detect WamDefaultSet.
        /// Returns the WamDefaultSet value if present, or null if not set or on error.
        /// </summary>
        public string GetUserWamDefaultSet()
        {
            string wamUserContext = null;
            try
            {
                // dsregcmd is resolved from the Windows system directory instead of through PATH.
                var output = Singleton<Common.Services.ProcessService>.Inst.StartProcess(
                    Path.Combine(Environment.SystemDirectory, "dsregcmd.exe"),
                    "/status",
                    System.Diagnostics.ProcessWindowStyle.Hidden,
                    true, false, true);

                if (!string.IsNullOrEmpty(output))
                {
                    // Each line is trimmed, which also drops a trailing '\r'. The first line
                    // containing WamDefaultSet in any case is taken.
                    var lines = output.Split('\n')
                        .Select(x => x?.Trim())
                        .FirstOrDefault(x => x?.IndexOf("WamDefaultSet", StringComparison.OrdinalIgnoreCase) >= 0);
                    // The text after the last colon is the value; for example, "WamDefaultSet :
                    // YES" gives "YES".
                    wamUserContext = lines?.Split(':')?.LastOrDefault()?.Trim();
                    // A blank value is turned into null, so callers see one "not set" value.
                    if (string.IsNullOrEmpty(wamUserContext)) wamUserContext = null;
                }
                Log.Info("Preflight: user-context WamDefaultSet=" + (wamUserContext ?? "(null)"));
            }
            catch (Exception ex) { Log.Warn(ex, "Preflight: failed to get user-context WamDefaultSet, service will use SYSTEM context"); }
            // Returns null when the output is empty, no matching line exists, or starting the
            // process throws.
            return wamUserContext;
        }
    }
}
