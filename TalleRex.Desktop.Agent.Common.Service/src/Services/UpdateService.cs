using System.IO;
using TalleRex.Desktop.Agent.Common.Services;

namespace TalleRex.Desktop.Agent.Common.Service.Services
{
    /// <summary>
    /// Updates the agent to the package the organization settings name (AgentPackage): the MSI is
    /// downloaded and installed quietly; the installer restarts the service.
    /// </summary>
    public class UpdateService : Singleton<UpdateService>
    {
        private UpdateService()
        {
        }

        public void UpdateApplication()
        {
            var package = Singleton<SystemSettingsService>.Inst.OrgSettings?.AgentPackage;
            if (string.IsNullOrEmpty(package))
            {
                Log.Warn("UpdateApplication: no agent package is set.");
                return;
            }
            Log.Info("UpdateApplication: downloading " + package);
            var installer = Singleton<SystemApiService>.Inst.DownloadFile(package, "agent_update.msi");
            Singleton<ProcessService>.Inst.StartSilentProcess("msiexec",
                $"/i \"{Path.GetFileName(installer)}\" /qn /norestart", Path.GetDirectoryName(installer));
        }
    }
}
