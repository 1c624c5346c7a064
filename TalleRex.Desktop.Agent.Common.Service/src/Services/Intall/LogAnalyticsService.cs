using System;
using System.Diagnostics;
using System.ServiceProcess;
using TalleRex.Desktop.Agent.Common.Service.Setting;
using TalleRex.Desktop.Agent.Common.Services;
using Newtonsoft.Json;

namespace TalleRex.Desktop.Agent.Common.Service.Services.Intall
{
    /// <summary>
    /// https://docs.microsoft.com/en-us/azure/azure-monitor/learn/quick-collect-windows-computer
    /// </summary>
    public class LogAnalyticsService : InstallServiceBase<LogAnalyticsService>
    {
        /// <summary>
        /// Specify number of days after that new version checking is needed. 
        /// </summary>
        private const int VersionCheckingPeriodDays = 30;
        private Version _version;
        private DateTime? _versionDate;

        private LogAnalyticsService()
        {
            _versionDate =
                DeviceSettings.Inst.Get<DateTime?>(DeviceSettingKeys.LogAnalyticsCheckingVersionDate);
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

        /// <summary>
        /// LogAnalytics doesn't have any version info or any web site.
        /// The only one way is to dowloand latest installer and get its version.
        /// </summary>
        private void UpdateLatestVersion()
        {
            try
            {
                DeviceSettings.Inst.Set(DeviceSettingKeys.LogAnalyticsCheckingVersionDate, _versionDate = DateTime.Now);

                var url = Environment.Is64BitOperatingSystem
                    ? Singleton<SystemSettingsService>.Inst.OrgSettings.LogAnalyticsUrl64
                    : Singleton<SystemSettingsService>.Inst.OrgSettings.LogAnalyticsUrl32;

                var installerPath = SystemApiService.Inst.DownloadFile(url, GetType().Name.ToLower() + "_setup.exe");

                try
                {
                    SetLatestVersionByInstaller(installerPath);
                }
                finally
                {
                    System.IO.File.Delete(installerPath);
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
                DeviceSettings.Inst.Set(DeviceSettingKeys.LogAnalyticsCheckingVersionDate, _versionDate = DateTime.Now);

                Version version;
                if (Version.TryParse(FileVersionInfo.GetVersionInfo(installerPath).FileVersion.ToString().Trim(), out version))
                {
                    _version = version;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "UpdateVersionByInstallator failed");
            }
        }

        protected override bool RemoveIfNotEnabled => false;
        public override string ApplicationName => "Microsoft Monitoring Agent";
        private string LogAnalyticsDependencyName => "Dependency Agent";
        protected override bool IsEnabled => Singleton<SystemSettingsService>.Inst.OrgSettings.LogAnalyticsIntegrationEnabled;

        protected override void InstallInternal()
        {
            Log.Info("Installing log analytics agent...");
            try
            {
                RemoveInternal();

                var orgSet = Singleton<SystemSettingsService>.Inst.OrgSettings;

                var agentUrl =
                    Environment.Is64BitOperatingSystem ? orgSet.LogAnalyticsUrl64 : orgSet.LogAnalyticsUrl32;

                if (string.IsNullOrEmpty(agentUrl)
                    || string.IsNullOrEmpty(orgSet.LogAnalyticsWorkspaceId)
                    || string.IsNullOrEmpty(orgSet.LogAnalyticsPrimaryKey))
                {
                    throw new Exception("LogAnalytics settings is empty");
                }

                InstallAgent(agentUrl, orgSet);

                if (string.IsNullOrEmpty(orgSet.LogAnalyticsDependencyUrl))
                    Log.Info("LogAnalyticsDependencyUrl is absent. Skipping.");
                else
                    InstallDependency(orgSet.LogAnalyticsDependencyUrl);


                if (string.IsNullOrEmpty(orgSet.LogAnalyticsRulesUrl))
                    Log.Info("LogAnalyticsRulesUrl is absent. Skipping.");
                else
                    InstallRules(orgSet.LogAnalyticsRulesUrl);

                Log.Info("LogAnalytics software installed successfully.");
            }
            catch (Exception ex)
            {
                Log.Error("InstallClient error", ex);
                throw;
            }
        }

        private void InstallAgent(string agentUrl, EnterpriseServer.Base.WindowsAgent.Base.OrganizationDeviceSettings deviceSettings)
        {
            var downloadPath = SystemApiService.Inst.DownloadFile(agentUrl, "LogAnalytics.exe");
            Log.Info("File is downloaded " + downloadPath + ".");

            var extractPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "LogAnalytics");
            if (System.IO.Directory.Exists(extractPath))
            {
                Log.Info("Clearing " + extractPath + ".");
                System.IO.Directory.Delete(extractPath, true);
            }

            Log.Info("Extracting to " + extractPath + ".");
            ProcessService.Inst.StartProcess(downloadPath,
                "/c /t:" + extractPath, ProcessWindowStyle.Hidden, true, false, true);

            var setupPath = System.IO.Path.Combine(extractPath, "setup.exe");
            var arg = "/qn ADD_OPINSIGHTS_WORKSPACE=1 OPINSIGHTS_WORKSPACE_ID=" + deviceSettings.LogAnalyticsWorkspaceId +
                      " OPINSIGHTS_WORKSPACE_KEY=" + deviceSettings.LogAnalyticsPrimaryKey + " AcceptEndUserLicenseAgreement=1";
            ProcessService.Inst.StartProcess(setupPath, arg, ProcessWindowStyle.Hidden, true, false, true);

            Log.Info("Installed successfully.");
        }

        private void InstallDependency(string agentUrl)
        {
            InstallInternal(null, agentUrl, "/S");
        }

        private void InstallRules(string rulesUrl)
        {
            Log.Info("Installing rules " + rulesUrl + ".");
            var downloadPath = SystemApiService.Inst.DownloadFile(rulesUrl, "LogRules.ps1");
            Log.Info("File is downloaded " + downloadPath + ". Installing");

            SystemProcessService.Inst.RunPowershellScrypt(downloadPath);
            Log.Info("InstallRules installed.");
        }

        protected override void RemoveInternal()
        {
            try
            {
                Log.Info("Try to remove LogAnalytics...");
                RemoveInternal(ApplicationName, null);
                RemoveInternal(LogAnalyticsDependencyName,"/S");
                Log.Info("LogAnalytics removed successfully.");
            }
            catch (Exception ex)
            {
                Log.Error("RemoveLogAnalytics error", ex);
            }
        }
    }
}
