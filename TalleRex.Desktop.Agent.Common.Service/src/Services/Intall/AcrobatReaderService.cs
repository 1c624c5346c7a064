/*
 * Installs Acrobat Reader when the organisation settings enable it, downloading the setup from the
 * configured URL and running it silently; it is left installed when the setting is turned off.
 */
using TalleRex.Desktop.Agent.Common.Services;
using System;

#nullable enable

namespace TalleRex.Desktop.Agent.Common.Service.Services.Intall
{
    public class AcrobatReaderService : InstallServiceDefaultBase<AcrobatReaderService>
    {
        public override string ApplicationName => "Acrobat Reader";

        protected override string InstallerUrl => Singleton<SystemSettingsService>.Inst.OrgSettings.AcrobatReaderUrl;

        protected override string InstallerArg => "/quiet";

        protected override bool IsEnabled => Singleton<SystemSettingsService>.Inst.OrgSettings.AcrobatReaderEnabled;
        protected override bool RemoveIfNotEnabled => false;

        protected override void PerformInstallation(string url, string args, Action<string>? actBeforeInstall)
        {
            string? tempFile = null;
            try
            {
                // The file name comes from the lowercased class name, giving
                // acrobatreaderservice_setup.exe.
                tempFile = Singleton<SystemApiService>.Inst.DownloadFile(url, nameof(AcrobatReaderService).ToLower() + "_setup.exe");
                Singleton<ProcessService>.Inst.StartSilentProcess(tempFile, "/sAll /msi EULA_ACCEPT=YES", null, true);
            }
            finally
            {
                // Runs whether the download or the install succeeded or threw, so the downloaded
                // setup does not stay on disk.
                Singleton<FileService>.Inst.DeleteFile(tempFile);
            }
        }
    }
}
