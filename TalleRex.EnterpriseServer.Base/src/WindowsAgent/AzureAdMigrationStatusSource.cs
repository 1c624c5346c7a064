/*
 * Where a migration status change came from: UI 0 (the default), Autopilot 1.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    public enum AzureAdMigrationStatusSource 
    {
        UI = 0,
        Autopilot = 1
    }
}
