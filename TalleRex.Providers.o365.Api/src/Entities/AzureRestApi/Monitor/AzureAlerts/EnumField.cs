/*
 * Activity-log alert fields and severity levels; Critical is 0, Warning 1, the last 2.
 */
namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor.AzureAlerts
{
    public enum ActivityLogAlertField
    {
        ResourceId,
        Category,
        OperationName,
        Caller,
        Level,
        Status
    }

    public enum Severity
    {
        Critical,
        Warning,
        Informationa
    }
}
