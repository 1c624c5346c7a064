/*
 * Adds four primary-user columns to Device, each in its own existence check and GO batch, so a
 * column already present is skipped on its own without blocking the others.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4831, "Add Intune primary user mirror columns to Device (#14965)")]
    public class Migration4831 : Migration
    {
        public override void Up()
        {
            // PrimaryUserSource is NOT NULL with DEFAULT(0), so existing devices get 0, while
            // PrimaryUserObjectId, PrimaryUserPrincipalName and PrimaryUserSyncedUtc are nullable
            // and start as NULL.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'Device') AND name = 'PrimaryUserObjectId')
BEGIN
    ALTER TABLE [dbo].[Device] ADD PrimaryUserObjectId UNIQUEIDENTIFIER NULL;
END
GO

IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'Device') AND name = 'PrimaryUserPrincipalName')
BEGIN
    ALTER TABLE [dbo].[Device] ADD PrimaryUserPrincipalName NVARCHAR(255) NULL;
END
GO

IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'Device') AND name = 'PrimaryUserSource')
BEGIN
    ALTER TABLE [dbo].[Device] ADD PrimaryUserSource INT NOT NULL DEFAULT(0);
END
GO

IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'Device') AND name = 'PrimaryUserSyncedUtc')
BEGIN
    ALTER TABLE [dbo].[Device] ADD PrimaryUserSyncedUtc DATETIME NULL;
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
