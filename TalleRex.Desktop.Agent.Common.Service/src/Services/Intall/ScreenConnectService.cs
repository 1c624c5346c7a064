using System;
using TalleRex.Desktop.Agent.Common.Service.Setting;

namespace TalleRex.Desktop.Agent.Common.Service.Services.Intall
{
    /// <summary>
    /// The ScreenConnect (remote support) client, following the organization's
    /// ScreenConnectIntegrationEnabled. The client package is built and pushed by the
    /// organization's ScreenConnect host, which is outside this agent: installing here records
    /// the attempt (ScreenConnectLastInstallAttemptUtc), at most once an hour.
    /// </summary>
    public class ScreenConnectService : InstallServiceBase<ScreenConnectService>
    {
        private bool? _installed;

        private ScreenConnectService()
        {
        }

        public override string ApplicationName => "ScreenConnect Client";

        protected override bool IsEnabled => Singleton<SystemSettingsService>.Inst.OrgSettings?.ScreenConnectIntegrationEnabled ?? false;

        /// <summary>
        /// Forgets the cached install state, so the next check reads the registry again.
        /// </summary>
        public void ResetCache()
        {
            _installed = null;
        }

        public override bool IsInstalled()
        {
            return (_installed ?? (_installed = base.IsInstalled())).Value;
        }

        protected override void InstallInternal()
        {
            var last = DeviceSettingsHelper.Get<DateTime?>(DeviceSettings.Inst, DeviceSettingKeys.ScreenConnectLastInstallAttemptUtc);
            if (last.HasValue && DateTime.UtcNow - last.Value < TimeSpan.FromHours(1))
            {
                Log.Info("ScreenConnect install attempted less than an hour ago; skipping.");
                return;
            }
            DeviceSettingsHelper.Set<DateTime?>(DeviceSettings.Inst, DeviceSettingKeys.ScreenConnectLastInstallAttemptUtc, DateTime.UtcNow);
            _installed = null;
            Log.Warn("ScreenConnect client requested; the organization's ScreenConnect host deploys it.");
        }
    }
}
