/*
 * Adds a nullable NVARCHAR(100) SerialNumber column to both dbo.DeviceInfo and dbo.ManagedDevice,
 * and drops both on rollback. Each ALTER is guarded by its own sys.columns lookup. A table that
 * already has the column, or already lacks it on Down, is skipped, and the other table is still
 * handled.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4794, "Add SerialNumber to DeviceInfo (agent-reported BIOS serial) and ManagedDevice (Entra device serial sourced from Windows Autopilot identities). Lets the agentless / Full Device Report correlate workgroup / on-prem-AD PCs — which report a null AzureAdId — to their installed agent by hardware serial instead of mis-reporting them as agentless. CW #711772.")]
    public class Migration4794 : Migration
    {
        public override void Up()
        {
            // Because the columns are nullable, existing rows stay valid without a default;
            // devices that never report a serial keep NULL.
            Execute.Sql(@"
IF NOT EXISTS (SELECT 1 FROM sys.columns WHERE [object_id] = OBJECT_ID('dbo.DeviceInfo') AND [name] = N'SerialNumber')
    ALTER TABLE [dbo].[DeviceInfo] ADD [SerialNumber] NVARCHAR(100) NULL;
GO
IF NOT EXISTS (SELECT 1 FROM sys.columns WHERE [object_id] = OBJECT_ID('dbo.ManagedDevice') AND [name] = N'SerialNumber')
    ALTER TABLE [dbo].[ManagedDevice] ADD [SerialNumber] NVARCHAR(100) NULL;
GO");
        }

        public override void Down()
        {
            // Dropping discards any serial numbers collected since Up, and running Up again brings
            // the columns back empty.
            Execute.Sql(@"
IF EXISTS (SELECT 1 FROM sys.columns WHERE [object_id] = OBJECT_ID('dbo.DeviceInfo') AND [name] = N'SerialNumber')
    ALTER TABLE [dbo].[DeviceInfo] DROP COLUMN [SerialNumber];
GO
IF EXISTS (SELECT 1 FROM sys.columns WHERE [object_id] = OBJECT_ID('dbo.ManagedDevice') AND [name] = N'SerialNumber')
    ALTER TABLE [dbo].[ManagedDevice] DROP COLUMN [SerialNumber];
GO");
        }
    }
}
