/*
 * Log Analytics enums for data source kinds and entity provisioning states.
 */
namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi.LogAnalytics
{
    public enum DataSourceKind
    {
        AzureActivityLog,
        ChangeTrackingCustomRegistry,
        ChangeTrackingDefaultPath,
        ChangeTrackingDefaultRegistry,
        ChangeTrackingPath,
        CustomLog,
        CustomLogCollection,
        GenericDataSource,
        IISLogs,
        LinuxPerformanceCollection,
        LinuxPerformanceObject,
        LinuxSyslog,
        LinuxSyslogCollection,
        WindowsEvent,
        WindowsPerformanceCounter
    }

    /// <summary>
    /// Members take values from zero in declaration order, so Canceled is 0 and Succeeded is 5;
    /// inserting a member shifts every later value.
    /// </summary>
    public enum EntityStatus
    {
        Canceled,
        Creating,
        Deleting,
        Failed,
        ProvisioningAccount,
        Succeeded
    }
}
