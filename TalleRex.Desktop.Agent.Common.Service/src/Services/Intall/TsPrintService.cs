/*
 * Installs the TSPrint client through the default download-and-run path and supplies a
 * LatestVersion so an outdated copy counts as not installed. The version comes from the installer
 * file's FileVersion. It is refreshed by a separate download when the last check is missing or
 * older than 30 days, and also whenever an install downloads the installer. The check date is
 * persisted in device settings, but the version is kept only in memory.
 */
using Microsoft.Win32;
using TalleRex.Desktop.Agent.Common.Service.Setting;
using System;
using System.Diagnostics;
using System.IO;

namespace TalleRex.Desktop.Agent.Common.Service.Services.Intall
{
    public class TsPrintService : InstallServiceDefaultBase<TsPrintService>
    {
        private const int VersionCheckingPeriodDays = 30;
        private Version _version;
        private DateTime? _versionDate;

        private TsPrintService()
        {
            // Only the date survives a restart. Example: a check made 10 days ago leaves _version
            // null after a restart, so IsInstalled relies on the registry alone until the next
            // install or refresh.
            _versionDate = DeviceSettingsHelper.Get<DateTime?>(DeviceSettings.Inst,
                DeviceSettingKeys.TsPrintCheckingVersionDate);
        }

        protected override Version LatestVersion
        {
            get
            {
                if (!_versionDate.HasValue || DateTime.Now - _versionDate.Value > TimeSpan.FromDays(VersionCheckingPeriodDays))
                {
                    UpdateLatestVersion();
                }

                return _version;
            }
        }

        private void UpdateLatestVersion()
        {
            try
            {
                // The date is saved before downloading, so a failed download still delays the next
                // attempt by the full period.
                DeviceSettingsHelper.Set(DeviceSettings.Inst,
                    DeviceSettingKeys.TsPrintCheckingVersionDate,
                    _versionDate = DateTime.Now);

                var installerPath = Singleton<SystemApiService>.Inst
                    .DownloadFile(InstallerUrl, GetType().Name.ToLower() + "_setup.exe");
                
                try
                {
                    SetLatestVersionByInstaller(installerPath);
                }
                finally
                {
                    File.Delete(installerPath);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        protected override void SetLatestVersionByInstaller(string installerPath)
        {
            try
            {
                DeviceSettingsHelper.Set(DeviceSettings.Inst,
                    DeviceSettingKeys.TsPrintCheckingVersionDate,
                    _versionDate = DateTime.Now);

                // The out variable shadows the field, which is why the assignment goes through
                // this.
                if (Version.TryParse(FileVersionInfo.GetVersionInfo(installerPath).FileVersion.ToString().Trim(), out var _version))
                {
                    this._version = _version;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "UpdateVersionByInstallator failed");
            }
        }

        public override string ApplicationName => "TSPrint Client";
        protected override string InstallerUrl => Singleton<SystemSettingsService>.Inst.OrgSettings.TSPrinterUrl;
        protected override string InstallerArg => "/VERYSILENT /SUPPRESSMSGBOXES";
        protected override bool IsEnabled => Singleton<SystemSettingsService>.Inst.OrgSettings.TsPrintEnabled;
    }
}
