/*
 * Installs Purview Information Protection from the configured URL with a quiet switch when
 * enabled. It replaces removal and the installed check with versions keyed on application names.
 */
using TalleRex.Desktop.Agent.Common.Services;

#nullable enable

namespace TalleRex.Desktop.Agent.Common.Service.Services.Intall
{
    public class PurviewInfoProtectionService : InstallServiceDefaultBase<PurviewInfoProtectionService>
    {
        public override string ApplicationName => "Purview Information Protection";

        protected override string InstallerUrl => Singleton<SystemSettingsService>.Inst.OrgSettings.PurviewInfoProtectionUrl;

        protected override string InstallerArg => "/quiet";

        protected override bool IsEnabled => Singleton<SystemSettingsService>.Inst.OrgSettings.PurviewInfoProtectionEnabled;

        /// <summary>
        /// Ignores the given application and suffix. It removes Azure Information Protection first
        /// and then the current application name.
        /// </summary>
        protected override void RemoveInternal(string application, string? suffix = null)
        {
            base.RemoveInternal("Azure Information Protection");

            base.RemoveInternal(ApplicationName);
        }

        public override bool IsInstalled()
        {
            // Asks the registry whether software with this application name is installed. The out
            // value is discarded, so only the yes or no answer is used.
            return Singleton<RegistryService>.Inst.IsSoftwareInstalled(ApplicationName, null, out _);
        }
    }
}
