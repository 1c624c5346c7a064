/*
 * Installs the Azure Monitor Agent as an MSI when log analytics integration is enabled in the
 * organisation settings. It passes the configured URL and a quiet switch to the base installer and
 * logs each step.
 */
using System;
using System.Globalization;

namespace TalleRex.Desktop.Agent.Common.Service.Services.Intall
{
    public class AzureMonitorService : InstallServiceBase<AzureMonitorService>
    {
        public override string ApplicationName => "Azure Monitor Agent";

        protected override bool IsEnabled => Singleton<SystemSettingsService>.Inst.OrgSettings.LogAnalyticsIntegrationEnabled;

        protected override bool IsMsi => true;


        protected override void InstallInternal()
        {
            Log.Info(CultureInfo.InvariantCulture, "Installing azure monitor agent...");

            try
            {
                var settings = Singleton<SystemSettingsService>.Inst.OrgSettings;
                // Reads the setting again at install time and returns without installing if it is
                // off.
                if (!settings.LogAnalyticsIntegrationEnabled)
                    return;

                Log.Info(CultureInfo.InvariantCulture, $"Azure Monitor Url: {settings.AzureMonitorUrl}");
                // The first argument is empty, followed by the URL and the /qn flag for an MSI
                // install with no user interface.
                InstallInternal(string.Empty, settings.AzureMonitorUrl, "/qn");
                Log.Info(CultureInfo.InvariantCulture, "Azure Monitor Agent installed successfully.");
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed here, so a failed install does not reach the
                // caller.
                Log.Error(ex, $"Install Azure Monitor Client error");
            }
        }
    }
}
