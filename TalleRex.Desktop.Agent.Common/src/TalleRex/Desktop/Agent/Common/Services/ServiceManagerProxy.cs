/*
 * Forwards every IServiceManager operation to a lazily created service channel, and runs each call
 * through the shared WCF retry and circuit-breaker policy. The Service getter returns the cached
 * channel, drops it when it has faulted or closed, and creates one under a lock when none is
 * cached. Each public member passes a lambda to one of the two Invoke overloads. On any exception
 * Invoke clears the cached channel, so a retried attempt reads Service again and gets a new
 * channel. The private constructor keeps other code from creating instances directly.
 */
using TalleRex.Desktop.Agent.Common.Settings;
using TalleRex.Desktop.Agent.Common.Interfaces;
using TalleRex.Desktop.Agent.Common.Model;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using NLog;
using System;
using System.ServiceModel;

namespace TalleRex.Desktop.Agent.Common.Services
{
    public class ServiceManagerProxy : Singleton<ServiceManagerProxy>, IServiceManager
    {
        private ServiceManagerProxy() { }

        /// <summary>
        /// Cached channel shared by all callers; null means the next read of Service builds a new
        /// one.
        /// </summary>
        private IServiceManager _service;

        /// <summary>
        /// Guards dropping and creating _service so that concurrent callers settle on a single
        /// channel.
        /// </summary>
        private readonly object lockObj = new object();

        private IServiceManager Service
        {
            get
            {
                // Reads the field once, so the state check and the returned value refer to the
                // same channel even if another thread swaps it meanwhile.
                var channel = _service;
                // A channel that does not implement ICommunicationObject skips this check and is
                // reused as it is.
                if (channel is ICommunicationObject comm &&
                    (comm.State == CommunicationState.Faulted || comm.State == CommunicationState.Closed))
                {
                    lock (lockObj)
                    {
                        // Discards the channel only if no other thread has already replaced it;
                        // otherwise the newer channel is kept.
                        if (ReferenceEquals(_service, channel))
                        {
                            TryAbortChannel(channel);
                            _service = null;
                        }
                        // Re-reads the field: null falls through to creation below, and a
                        // replacement made by another thread is returned directly.
                        channel = _service;
                    }
                }

                if (channel == null)
                {
                    lock (lockObj)
                    {
                        // Checking _service again inside the lock means that two threads which
                        // both saw null create only one channel.
                        channel = _service ?? (_service = Singleton<AppService>.Inst.CreateServiceManager(10));
                    }
                }

                return channel;
            }
        }

        /// <summary>
        /// Aborts instead of closing, because Close on a faulted WCF channel throws; any exception
        /// from Abort is swallowed so that the replacement still goes ahead.
        /// </summary>
        private static void TryAbortChannel(IServiceManager channel)
        {
            try { (channel as ICommunicationObject)?.Abort(); }
            catch { }
        }

        /// <summary>
        /// The username, password and key are captured by the lambda and sent again on each retry
        /// attempt.
        /// </summary>
        public bool PasswordChangeNotify(string username, string password, string key) =>
            Invoke(s => s.PasswordChangeNotify(username, password, key));

        public bool PasswordFilter(string username, string password, string key) =>
            Invoke(s => s.PasswordFilter(username, password, key));

        public string GetLatestVersionOfApplication() =>
            Invoke(s => s.GetLatestVersionOfApplication());

        public void ResetChoco() =>
            Invoke(s => s.ResetChoco());

        public void RepairRegistry() =>
            Invoke(s => s.RepairRegistry());

        public void RestartExplorerProcess() =>
            Invoke(s => s.RestartExplorerProcess());

        public void SetupApiKey(ApiKeyModel apiKey) =>
            Invoke(s => s.SetupApiKey(apiKey));

        public string GetCommonSettings(CommonSettingKeys key) =>
            Invoke(s => s.GetCommonSettings(key));

        public HeartbeatResult Heartbeat(bool isFull, Guid userGuid, string loggedUserName, string userToken) =>
            Invoke(s => s.Heartbeat(isFull, userGuid, loggedUserName, userToken));

        public void ResetHeartbeatCache() =>
            Invoke(s => s.ResetHeartbeatCache());

        public void UpdateAppliction() =>
            Invoke(s => s.UpdateAppliction());

        public void CreateWingetUserScheduledTask(string taskName, string userName, string userSid) =>
            Invoke(s => s.CreateWingetUserScheduledTask(taskName, userName, userSid));

        public void CreateCleanupUserScheduledTask(string taskName, string userName, string userSid, bool runTask) =>
            Invoke(s => s.CreateCleanupUserScheduledTask(taskName, userName, userSid, runTask));

        public void SyncWindowsAutopilotState() =>
            Invoke(s => s.SyncWindowsAutopilotState());

        public bool IsWingetSupportedByOS() =>
            Invoke(s => s.IsWingetSupportedByOS());

        public string GetPoweredByText() => 
            Invoke(s => s.GetPoweredByText());

        public void ResetOrgAndDeviceSettings() =>
            Invoke(s => s.ResetOrgAndDeviceSettings());

        public bool ApiKeyIsSet() =>
            Invoke(s => s.ApiKeyIsSet());

        public string[] GetTrustedSites() =>
            Invoke(s => s.GetTrustedSites());

        public bool IsJwtTokenValid() =>
            Invoke(s => s.IsJwtTokenValid());

        public OrganizationDeviceSettings GetOrgSettings() =>
            Invoke(s => s.GetOrgSettings());

        public bool RemapDrivesButtonVisible() =>
            Invoke(s => s.RemapDrivesButtonVisible());

        public bool MicrosoftLoginButtonVisible() =>
            Invoke(s => s.MicrosoftLoginButtonVisible());

        public CredentialModel GetCredentialsForChange(string username) =>
            Invoke(s => s.GetCredentialsForChange(username));

        public void SetUserlessCredential(string username, string password) =>
            Invoke(s => s.SetUserlessCredential(username, password));

        public string GetUserlessDomainName() =>
            Invoke(s => s.GetUserlessDomainName());

        public void SetScreenSaverPolicy(string sidValue) =>
            Invoke(s => s.SetScreenSaverPolicy(sidValue));

        public bool IsUserlessInstallation() =>
            Invoke(s => s.IsUserlessInstallation());

        public bool InstallWindowsUpdates() =>
            Invoke(s => s.InstallWindowsUpdates());

        public void AddFeatureRegKeyForWindows10IfNotExists() =>
            Invoke(s => s.AddFeatureRegKeyForWindows10IfNotExists());

        public void AddSupportLocking() =>
            Invoke(s => s.AddSupportLocking());

        public void RepairSettings() =>
            Invoke(s => s.RepairSettings());

        public DeviceType? GetDeviceType() =>
            Invoke(s => s.GetDeviceType());

        /// <summary>
        /// Runs func against the current channel inside the retry and circuit-breaker policy and
        /// returns its result; every member that returns a value goes through here.
        /// </summary>
        private T Invoke<T>(Func<IServiceManager, T> func)
        {
            return WcfResiliencePolicies.RetryWithCircuitBreaker.Execute(() =>
            {
                // Clearing _service on any exception makes the next retry attempt build a new
                // channel through Service. The exception is rethrown so the policy can decide
                // whether to retry, and exceptions the policy does not handle reach the caller
                // after this one attempt.
                try { return func(Service); }
                catch { _service = null; throw; }
            });
        }

        /// <summary>
        /// Same flow as the generic overload, for members that return nothing.
        /// </summary>
        private void Invoke(Action<IServiceManager> act)
        {
            WcfResiliencePolicies.RetryWithCircuitBreaker.Execute(() =>
            {
                try { act(Service); }
                catch { _service = null; throw; }
            });
        }

        public void StartAzureAdMigration(string currentUserSid, string destUsername) =>
            Invoke(s => s.StartAzureAdMigration(currentUserSid, destUsername));

        public void Reboot(int t) =>
            Invoke(s => s.Reboot(t));

        public decimal GetMissingSpaceForMigrationGb(string currentUserSid) =>
            Invoke(s => s.GetMissingSpaceForMigrationGb(currentUserSid));

        public bool IsDeviceReadyForMigration(string destinationUpn, string userWamDefaultSet) =>
            Invoke(s => s.IsDeviceReadyForMigration(destinationUpn, userWamDefaultSet));

        public void ReportMigrationStartingError(string description) =>
            Invoke(s => s.ReportMigrationStartingError(description));

        public void RollbackMigration() =>
            Invoke(s => s.RollbackMigration());

        public void NotifyMigrationCopyCompleted(string sid) =>
            Invoke(s => s.NotifyMigrationCopyCompleted(sid));

        public bool IsWuRebootReminderNeeded() =>
            Invoke(s => s.IsWuRebootReminderNeeded());
        public bool IsMigrationInProgress() =>
            Invoke(s => s.IsMigrationInProgress());
        public bool GetUserMigrationActivated() =>
            Invoke(s => s.GetUserMigrationActivated());
        public void SetUserMigrationActivated(bool activated) =>
            Invoke(s => s.SetUserMigrationActivated(activated));
        public void SyncMigrationStatusFromServer() =>
            Invoke(s => s.SyncMigrationStatusFromServer());

        public void ResetIoTConnectionString() =>
            Invoke(s => s.ResetIoTConnectionString());

        public bool IsOrgMigrationModeEnabled() =>
            Invoke(s => s.IsOrgMigrationModeEnabled());

        /// <summary>
        /// Like every member here, a transient failure can cost up to six attempts with 33 seconds
        /// of waits in total before the exception reaches the caller.
        /// </summary>
        public bool IsAzureAdJoined() =>
            Invoke(s => s.IsAzureAdJoined());
    }
}
