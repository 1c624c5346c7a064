// The Azure Monitor diagnostic-setting names MicrosoftOnlineServicesController.ConditionalAccessAndDiagnostics enables on a resource: the log
// category group that takes every log category and the metric category that takes every metric. The
// member names are the values sent (ToString()).
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    public enum DiagnosticSettingsCategoryGroup
    {
        allLogs
    }

    public enum DiagnosticSettingsCategory
    {
        AllMetrics
    }
}
