using System;
using System.ServiceModel;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using TalleRex.Desktop.Agent.Common.Configuration;
using TalleRex.Desktop.Agent.Common.Interfaces;
using TalleRex.Desktop.Agent.Common.Service.Services;
using TalleRex.Desktop.Agent.Common.Service.Services.AdSync;
using TalleRex.Desktop.Agent.Common.Service.Services.Diagnostics;
using TalleRex.Desktop.Agent.Common.Service.Services.Intall;
using TalleRex.Desktop.Agent.Service.Services;
using Timer = System.Timers.Timer;

namespace TalleRex.Desktop.Agent.Service
{
    /// <summary>
    /// The agent's Windows service. On start it brings the settings key up to date, opens the local
    /// WCF host (ServiceManager on ProjectConfiguration.ServiceHostUrl and, on Windows,
    /// ServiceHostPipeUrl) for the user-session programs, starts the event monitor and the IoT
    /// listener, and runs two timers: the heartbeat, and the sync (AD users, Veeam backups, and the
    /// organization's applications installed or removed as its settings say).
    /// </summary>
    public class AgentService : ServiceBase
    {
        private static readonly TimeSpan HeartbeatInterval = TimeSpan.FromMinutes(5);
        private static readonly TimeSpan SyncInterval = TimeSpan.FromMinutes(15);

        private ServiceHost _host;
        private Timer _heartbeatTimer;
        private Timer _syncTimer;
        private CancellationTokenSource _iotCancellation;
        private int _beating;

        public AgentService()
        {
            ServiceName = ProjectNames.TalleRexWindowsServiceName;
            CanStop = true;
            CanShutdown = true;
        }

        protected override void OnStart(string[] args)
        {
            StartAgent();
            base.OnStart(args);
        }

        protected override void OnStop()
        {
            StopAgent();
            base.OnStop();
        }

        protected override void OnShutdown()
        {
            StopAgent();
            base.OnShutdown();
        }

        public void StartAgent()
        {
            Log.For(this).Info("Agent service starting...");
            RegistryMigration.MigrateIfNeeded();
            ResiliencePolicies.WcfServiceHostRetryPolicy.Execute(OpenHost);

            RunGuarded("Start event monitor", () => DeviceDexMonitorService.Inst.Start());
            _iotCancellation = new CancellationTokenSource();
            if (AzureIoTService.Inst.IsIoTEnabled())
            {
                var token = _iotCancellation.Token;
                Task.Run(() => AzureIoTService.Inst.ListeningDevicesAsync(token));
            }

            _heartbeatTimer = new Timer(HeartbeatInterval.TotalMilliseconds) { AutoReset = true };
            _heartbeatTimer.Elapsed += (s, e) => Beat();
            _heartbeatTimer.Start();
            _syncTimer = new Timer(SyncInterval.TotalMilliseconds) { AutoReset = true };
            _syncTimer.Elapsed += (s, e) => Sync();
            _syncTimer.Start();

            Task.Run(() => Beat());
            Log.For(this).Info("Agent service started.");
        }

        public void StopAgent()
        {
            Log.For(this).Info("Agent service stopping...");
            _heartbeatTimer?.Stop();
            _syncTimer?.Stop();
            HeartbeatService.Inst.Stop();
            _iotCancellation?.Cancel();
            RunGuarded("Stop event monitor", () => DeviceDexMonitorService.Inst.Stop());
            try
            {
                _host?.Close();
            }
            catch (Exception e)
            {
                Log.For(this).Warn("Closing the service host failed", e);
                _host?.Abort();
            }
            _host = null;
        }

        /// <summary>
        /// The event monitor needs the Windows event log API; where that is missing (a
        /// runtime without it fails to load the watcher type) the rest of the service still runs.
        /// </summary>
        private void RunGuarded(string step, Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Log.For(this).Warn(step + " failed", e);
            }
        }

        private void OpenHost()
        {
            var host = new ServiceHost(typeof(ServiceManager));
            host.AddServiceEndpoint(typeof(IServiceManager),
                new BasicHttpBinding { MaxReceivedMessageSize = ProjectConfiguration.MaxMessageSize },
                ProjectConfiguration.ServiceHostUrl);
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                host.AddServiceEndpoint(typeof(IServiceManager),
                    new NetNamedPipeBinding { MaxReceivedMessageSize = ProjectConfiguration.MaxMessageSize },
                    ProjectConfiguration.ServiceHostPipeUrl);
            }
            host.Open();
            _host = host;
        }

        /// <summary>
        /// With a user signed in, the heartbeat runs in the user's session (the Communication
        /// program calls back through the host with the user's identity); with nobody signed in the
        /// service sends a device heartbeat itself. Overlapping beats are skipped.
        /// </summary>
        public void Beat()
        {
            if (Interlocked.CompareExchange(ref _beating, 1, 0) != 0)
                return;
            try
            {
                var userToken = ProcessStarter.GetCurrentUserToken();
                if (userToken != IntPtr.Zero)
                {
                    ProcessStarter.CloseHandle(userToken);
                    SystemProcessService.Inst.InvokeInUserScope("Heartbeat");
                }
                else
                {
                    HeartbeatService.Inst.Heartbeat(false, Guid.Empty, null, null);
                }
            }
            catch (Exception e)
            {
                Log.For(this).Error("Heartbeat failed", e);
            }
            finally
            {
                Interlocked.Exchange(ref _beating, 0);
            }
        }

        private void Sync()
        {
            try
            {
                var accessModel = SystemApiService.Inst.GetAgentAccessModel();
                if (accessModel == null)
                    return;
                if (AdSyncService.Inst.IsAdSyncEnabled())
                    AdSyncService.Inst.Run(accessModel);
                VeeamSyncService.Inst.Run(accessModel);
                TalleRex.Desktop.Agent.Common.Singleton<InstallAsyncQueue>.Inst.InstallOrRemoveIfNeed();
            }
            catch (Exception e)
            {
                Log.For(this).Error("Sync failed", e);
            }
        }
    }
}
