/*
 * Migration progress states with explicit values 0 to 8; Disabled (0) is the default.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    public enum AzureAdMigrationStatus
    {
        Disabled = 0,
        Enabled = 1,
        StartingError = 2,
        Started = 3,
        Completed = 4,
        CopyCompleted = 5,
        MigrationError = 6,
        PreflightPassed = 7,
        DeviceReregistered = 8
    }
}
