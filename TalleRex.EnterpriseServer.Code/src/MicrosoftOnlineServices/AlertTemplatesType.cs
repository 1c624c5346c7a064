// The alert kinds as AzureAlertsController reads and writes AlertsTemplates.AlertType (an int column): the numbers of
// AzureMonitor's AlertType, under the two names its parts use.
global using EnumAlertType = TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.AlertType;

using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    /// <summary>
    /// AlertsTemplatesEntity.AlertType values, compared with the stored int.
    /// </summary>
    public static class AlertTemplatesType
    {
        public const int ActivityLogAlert = (int)AlertType.ActivityLogAlert;
        public const int MetricAlert = (int)AlertType.MetricsAlert;
        public const int LogAlert = (int)AlertType.LogAlert;
    }
}
