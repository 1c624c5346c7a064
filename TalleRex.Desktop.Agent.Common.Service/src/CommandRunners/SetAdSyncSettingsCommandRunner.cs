using TalleRex.Desktop.Agent.Common.Model;
using TalleRex.Desktop.Agent.Common.Service.Model;
using TalleRex.Desktop.Agent.Common.Service.Services;
using TalleRex.Desktop.Agent.Common.Service.Services.AdSync;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;

namespace TalleRex.Desktop.Agent.Common.Service.CommandRunners {
    [CommandRunner(typeof(SetAdSyncSettingsCommand))]
    public class SetAdSyncSettingsCommandRunner : CommandRunnerBase, ICommandRunner {
        public void Execute(object command) {
            SetAdSyncSettingsCommand syncSettings = (SetAdSyncSettingsCommand)command;
            // The settings are saved before the password filter is changed, so they persist even
            // if the filter step fails.
            AdSyncService.Inst.SaveAdSyncSettings(new AdSyncSettings {
                IsEnabled = syncSettings.IsEnabled,
                IsLdapsEnabled = syncSettings.IsLdapsEnabled,
                Login = syncSettings.Login,
                Password = syncSettings.Password
            });

            // Each branch checks current state first, so installing or uninstalling happens only
            // when needed and repeat commands do nothing.
            if (syncSettings.SyncPasswords) {
                if (!PasswordFilterService.Inst.IsPasswodFilterDllInstalled()) {
                    PasswordFilterService.Inst.InstallPasswodFilterDll();
                }
            }
            else {
                if (PasswordFilterService.Inst.IsPasswodFilterDllInstalled()) {
                    PasswordFilterService.Inst.UninstallPasswodFilterDll();
                }
            }
        }

        public bool IsLongRunning => false;
    }
}
