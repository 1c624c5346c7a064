/*
 * One log entry for a migration status change: old and new status, source, description and date.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent;

public class DeviceAzureAdMigrationLogInfo
{
    public AzureAdMigrationStatus OldStatus { get; set; }
    public AzureAdMigrationStatus NewStatus { get; set; }
    public AzureAdMigrationStatusSource Source { get; set; }
    public string Description { get; set; }
    public DateTime Date { get; set; }
}
