/*
 * Azure backup report result: Success 0, Warning 1, Error 2.
 */
namespace TalleRex.EnterpriseServer.Base.Azure
{
    public enum AzureBackupReportResult
    {
        Success,
        Warning,
        Error
    }
}
