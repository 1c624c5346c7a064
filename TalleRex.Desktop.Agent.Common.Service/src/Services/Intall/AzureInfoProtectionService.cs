using TalleRex.Desktop.Agent.Common.Services;

namespace TalleRex.Desktop.Agent.Common.Service.Services.Intall
{
    /// <summary>
    /// https://informationprotection.azure.com/api/TenantInformationTypeConfigurations?categort=c_file&event=download-client
    /// </summary>
    public class AzureInfoProtectionService : InstallServiceDefaultBase<AzureInfoProtectionService>
    {
        public override string ApplicationName => "Azure Information Protection";

        protected override string InstallerUrl => Singleton<SystemSettingsService>.Inst.OrgSettings.AzureInfoProtectionUrl;
        protected override string InstallerArg => "/quiet";

        protected override bool IsEnabled => Singleton<SystemSettingsService>.Inst.OrgSettings.AzureInfoProtectionEnabled;

        public override bool IsInstalled()
        {
            string version;
            if (Singleton<RegistryService>.Inst.IsSoftwareInstalled(ApplicationName, null, out version))
                return version?.StartsWith("2.") ?? false;

            return false;
        }
    }
}
