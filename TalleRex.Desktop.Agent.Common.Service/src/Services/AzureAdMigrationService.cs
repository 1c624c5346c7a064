using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Principal;
using Microsoft.Win32;
using Newtonsoft.Json;
using TalleRex.EnterpriseServer.Base.WindowsAgent;

namespace TalleRex.Desktop.Agent.Common.Service.Services
{
    /// <summary>
    /// The device side of a user's Azure AD (Entra) migration. The per-user state lives in
    /// <see cref="MigrationRegistry"/>; a status change the server must learn of is queued as the
    /// SID's pending status (the JSON body of /api/v2/device/SetAzureAdMigrationStatus), which
    /// SystemSettingsService uploads on its next refresh when the direct upload here fails.
    /// </summary>
    public class AzureAdMigrationService : Singleton<AzureAdMigrationService>
    {
        /// <summary>
        /// How long after the UserMigrator was set as the shell (or refreshed the mark) a
        /// migration counts as running in the user's session.
        /// </summary>
        private static readonly TimeSpan ShellActiveWindow = TimeSpan.FromHours(2);

        private const string PersonalizationSnapshotFile = "TalleRexPersonalization.reg";

        private AzureAdMigrationService()
        {
        }

        /// <summary>
        /// Pulls the device settings (which carry the tenant's migration status) and applies them,
        /// which also pushes queued per-user statuses.
        /// </summary>
        public void SyncMigrationStatusFromServer()
        {
            Log.Info("SyncMigrationStatusFromServer");
            Singleton<SystemSettingsService>.Inst.ResetOrgAndDeviceSettings();
        }

        /// <summary>
        /// Completes the current user's migration after the sign-in as the Entra user: the device
        /// must be Azure AD joined; then the status becomes Completed, the context and the shell
        /// mark are cleared and the server is told. Any failure becomes MigrationError.
        /// </summary>
        public void TryCompleteMigrationInScheduler()
        {
            var sid = WindowsIdentity.GetCurrent().User?.Value;
            var context = string.IsNullOrEmpty(sid) ? null : MigrationRegistry.GetContext(sid);
            if (context == null)
            {
                Log.Info("TryCompleteMigrationInScheduler: no migration context for the current user.");
                return;
            }

            try
            {
                var azureAd = Singleton<WindowsService>.Inst.GetAzureAdInfo();
                if (!context.AadJoined && azureAd?.AzureAdJoined != true)
                    throw new InvalidOperationException("The device is not Azure AD joined.");

                MigrationRegistry.SetStatus(sid, AzureAdMigrationStatus.Completed.ToString());
                MigrationRegistry.SetShellSetUtc(sid, null);
                MigrationRegistry.SetContext(sid, null);
                ReportStatus(sid, AzureAdMigrationStatus.Completed, null);
                Log.Info($"Migration of {context.NewUserName} completed.");
            }
            catch (Exception e)
            {
                Log.Error(e, "TryCompleteMigrationInScheduler failed");
                MigrationRegistry.SetStatus(sid, AzureAdMigrationStatus.MigrationError.ToString());
                MigrationRegistry.SetShellSetUtc(sid, null);
                ReportStatus(sid, AzureAdMigrationStatus.MigrationError, e.Message);
            }
        }

        /// <summary>
        /// Imports the personalization (desktop, theme) exported into the profile before the
        /// migration, when there is such a snapshot, and removes it.
        /// </summary>
        public void TryImportPersonalizationSnapshot(string userProfile)
        {
            try
            {
                var snapshot = Path.Combine(userProfile ?? string.Empty, PersonalizationSnapshotFile);
                if (!File.Exists(snapshot))
                    return;
                using (var process = Process.Start(new ProcessStartInfo("reg.exe", $"import \"{snapshot}\"") { CreateNoWindow = true, UseShellExecute = false }))
                    process?.WaitForExit();
                File.Delete(snapshot);
            }
            catch (Exception e)
            {
                Inst.Log.Error(e, "TryImportPersonalizationSnapshot failed");
            }
        }

        /// <summary>
        /// True while the Autopilot enrollment status page is still tracking device setup.
        /// </summary>
        public static bool IsAutopilotEnrollmentInProgress()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\Autopilot\EnrollmentStatusTracking\Device\Setup", false))
            {
                var completed = key?.GetValue("HasProvisioningCompleted");
                return completed != null && Convert.ToInt32(completed) == 0;
            }
        }

        /// <summary>
        /// True when BitLocker protects the system drive.
        /// </summary>
        public static bool IsBitLockerActive()
        {
            return Singleton<BitLockerService>.Inst.IsBitLockerEnabled(Path.GetPathRoot(Environment.SystemDirectory)?.TrimEnd('\\'));
        }

        public static bool IsWindowsEditionSupported()
        {
            return WindowsEditionHelper.IsSupported();
        }

        /// <summary>
        /// True when some user's migration shell mark is recent (see ShellActiveWindow).
        /// </summary>
        public static bool IsMigrationShellActive()
        {
            return MigrationRegistry.GetAllMigrationSids()
                .Select(MigrationRegistry.GetShellSetUtc)
                .Any(set => set.HasValue && DateTime.UtcNow - set.Value.ToUniversalTime() < ShellActiveWindow);
        }

        /// <summary>
        /// Marks the user's migration as failed by a precondition and tells the server; never throws.
        /// </summary>
        public static void TryReportCircuitBreakerFailure(string sid, string message)
        {
            try
            {
                MigrationRegistry.SetStatus(sid, AzureAdMigrationStatus.MigrationError.ToString());
                ReportStatus(sid, AzureAdMigrationStatus.MigrationError, message);
            }
            catch (Exception e)
            {
                Inst.Log.Error(e, "TryReportCircuitBreakerFailure failed");
            }
        }

        /// <summary>
        /// Sends the status to the server; when that fails it stays queued as the pending status.
        /// </summary>
        internal static void ReportStatus(string sid, AzureAdMigrationStatus status, string message)
        {
            var body = JsonConvert.SerializeObject(new { UserSid = sid, Status = status, Message = message });
            MigrationRegistry.SetStatusPending(sid, body);
            try
            {
                var accessModel = Singleton<SystemApiService>.Inst.GetAgentAccessModel();
                Singleton<SystemApiService>.Inst.UploadString(accessModel, accessModel.ApiUrl + "/api/v2/device/SetAzureAdMigrationStatus", body);
                MigrationRegistry.SetStatusPending(sid, null);
            }
            catch (Exception e)
            {
                Inst.Log.Warn(e, "Migration status stays pending");
            }
        }
    }
}
