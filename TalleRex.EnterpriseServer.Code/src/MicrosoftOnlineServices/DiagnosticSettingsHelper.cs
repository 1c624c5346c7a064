using System;
using System.Linq;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    /// <summary>
    /// Checks a workspace's diagnostic setting against what the enterprise server itself creates
    /// (MicrosoftOnlineServicesController's diagnostic-setting logs and metrics): the allLogs
    /// category group and the AllMetrics category, both enabled.
    /// </summary>
    public static class DiagnosticSettingsHelper
    {
        public static bool IsMeetRequirements(DiagnosticSettingsModel diagnosticSetting)
        {
            if (diagnosticSetting == null)
            {
                return false;
            }

            return (diagnosticSetting.Logs ?? Array.Empty<DiagnosticSettingsModelLog>())
                       .Any(l => l.Enabled && string.Equals(l.CategoryGroup, "allLogs", StringComparison.OrdinalIgnoreCase))
                   && (diagnosticSetting.Metrics ?? Array.Empty<DiagnosticSettingsModelMetric>())
                       .Any(m => m.Enabled && string.Equals(m.Category, "AllMetrics", StringComparison.OrdinalIgnoreCase));
        }
    }
}
