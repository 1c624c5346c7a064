/*
 * Configures Google Chrome for the shared default installer: its URL and enable flag come from the
 * organisation settings, it runs with silent install switches, and it stays installed when
 * disabled.
 */
using TalleRex.Desktop.Agent.Common.Services;

#nullable enable

namespace TalleRex.Desktop.Agent.Common.Service.Services.Intall
{
    public class GoogleChromeService : InstallServiceDefaultBase<GoogleChromeService>
    {
        public override string ApplicationName => "Google Chrome";

        protected override string InstallerUrl => Singleton<SystemSettingsService>.Inst.OrgSettings.GoogleChromeUrl;

        protected override string InstallerArg => "/silent /install";

        protected override bool IsEnabled => Singleton<SystemSettingsService>.Inst.OrgSettings.GoogleChromeEnabled;
        protected override bool RemoveIfNotEnabled => false;
    }
}
