/*
 * Runs install actions one at a time on a single background task. Add registers an action under a
 * key and queues that key. Run takes keys in order, refreshes the stored reboot-pending flag,
 * invokes the action and then drops the key. The key dictionary keeps a key from being queued
 * twice while its action is pending or running, and Dispose stops intake and waits for the queued
 * work.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using TalleRex.Desktop.Agent.Common.Service.Setting;
using TalleRex.Desktop.Agent.Common;

namespace TalleRex.Desktop.Agent.Common.Service.Services.Intall
{
    public class InstallAsyncQueue : Singleton<InstallAsyncQueue>, IDisposable, IInstallService
    {
        #region Fields

        private readonly ConcurrentDictionary<string, Action> _actions = new ConcurrentDictionary<string, Action>();
        private readonly BlockingCollection<string> _blockingCollection = new BlockingCollection<string>();
        private readonly Task _task;
        #endregion Fields

        #region Constructors

        /// <summary>
        /// The constructor is private, so the instance comes from Singleton, and the consumer task
        /// starts as soon as the instance is created.
        /// </summary>
        private InstallAsyncQueue()
        {
            _task = Task.Run(Run);
        }

        #endregion Constructors

        #region Methods

        public void Dispose()
        {
            // CompleteAdding lets Run's loop end once the keys already queued are processed, so
            // Wait returns only after they finish.
            _blockingCollection?.CompleteAdding();
            _task?.Wait();
            _task?.Dispose();
            _blockingCollection?.Dispose();
        }

        public void InstallOrRemoveIfNeed(bool force = false)
        {
            // Each service is called directly, in this fixed order and with the same force flag,
            // without going through the queue.
            Singleton<ScreenConnectService>.Inst.InstallOrRemoveIfNeed(force);
            Singleton<TsPrintService>.Inst.InstallOrRemoveIfNeed(force);
            Singleton<TsScanService>.Inst.InstallOrRemoveIfNeed(force);
            Singleton<O365Service>.Inst.InstallOrRemoveIfNeed(force);
            Singleton<PurviewInfoProtectionService>.Inst.InstallOrRemoveIfNeed(force);
            Singleton<MicrosoftTeamsService>.Inst.InstallOrRemoveIfNeed(force);
            Singleton<GoogleChromeService>.Inst.InstallOrRemoveIfNeed(force);
            Singleton<AcrobatReaderService>.Inst.InstallOrRemoveIfNeed(force);
            Singleton<MimecastForOutlookService>.Inst.InstallOrRemoveIfNeed(force);
            Singleton<PhishAlertOutlookPluginService>.Inst.InstallOrRemoveIfNeed(force);
            Singleton<AzureMonitorService>.Inst.InstallOrRemoveIfNeed(force);
        }

        private void SetRebootPending()
        {
            var flag = (TalleRex.EnterpriseServer.Base.WindowsAgent.SoftwareInstallationStatusFlag)DeviceSettingsHelper.Get<int>(DeviceSettings.Inst, DeviceSettingKeys.SoftwareInstallationStatusFlag);
            if (Singleton<WindowsService>.Inst.RebootPending)
            {
                Log.Warn("Reboot Pending... Continue...");
                // The RebootPending bit of the stored flag is brought in line with the live state,
                // and the setting is written only when the bit has to change.
                if ((flag & TalleRex.EnterpriseServer.Base.WindowsAgent.SoftwareInstallationStatusFlag.RebootPending) != TalleRex.EnterpriseServer.Base.WindowsAgent.SoftwareInstallationStatusFlag.RebootPending)
                    DeviceSettingsHelper.Set<int>(DeviceSettings.Inst, DeviceSettingKeys.SoftwareInstallationStatusFlag, (int)(flag | TalleRex.EnterpriseServer.Base.WindowsAgent.SoftwareInstallationStatusFlag.RebootPending));
            }
            else
            {
                // XOR clears the bit here because this check has just shown it is set; the other
                // bits stay as they were.
                if ((flag & TalleRex.EnterpriseServer.Base.WindowsAgent.SoftwareInstallationStatusFlag.RebootPending) == TalleRex.EnterpriseServer.Base.WindowsAgent.SoftwareInstallationStatusFlag.RebootPending)
                    DeviceSettingsHelper.Set<int>(DeviceSettings.Inst, DeviceSettingKeys.SoftwareInstallationStatusFlag, (int)(flag ^ TalleRex.EnterpriseServer.Base.WindowsAgent.SoftwareInstallationStatusFlag.RebootPending));
            }
        }

        private void Run()
        {
            foreach (var key in _blockingCollection.GetConsumingEnumerable())
            {
                if (_actions.TryGetValue(key, out Action action))
                {
                    try
                    {
                        Log.Info(key + " start");
                        SetRebootPending();
                        action.Invoke();
                        Log.Info(key + " success");
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, key + " error");
                    }
                    finally
                    {
                        // The key is removed even after a failure, so the same key can be added
                        // again once its action has ended.
                        _actions.TryRemove(key, out _);
                    }
                }
            }
        }

        #region IInstallService implementation

        public void Add(string key, Action action)
        {
            // TryAdd fails for a key that is still pending or running, so a duplicate request is
            // logged and dropped instead of queued.
            if (_actions.TryAdd(key, action))
            {
                _blockingCollection.Add(key);
                Log.Info(key + " added to the queue");
            }
            else
                Log.Info("Failed to add " + key + " to the queue");
        }

        #endregion IInstallService implementation

        #endregion Methods
    }
}
