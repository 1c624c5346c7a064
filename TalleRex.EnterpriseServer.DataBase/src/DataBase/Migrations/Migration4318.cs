/*
 * Adds three nullable uniqueidentifier columns to DeviceInfo: AzureAdId, MsDefenderId and
 * HardwareUuid. Each ALTER is guarded by a sys.columns lookup on that column and table and runs in
 * its own GO batch. As a result, a rerun or a partly applied script adds only the columns still
 * missing.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4318, "#12363: [Devices] Defender Recommendations and Vulnerability Data")]
    public class Migration4318 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS(SELECT * FROM sys.columns WHERE [name] = N'AzureAdId' AND [object_id] = OBJECT_ID(N'DeviceInfo'))
BEGIN
	ALTER TABLE [dbo].DeviceInfo ADD AzureAdId uniqueidentifier NULL;
END
GO

IF NOT EXISTS(SELECT * FROM sys.columns WHERE [name] = N'MsDefenderId' AND [object_id] = OBJECT_ID(N'DeviceInfo'))
BEGIN
	ALTER TABLE [dbo].DeviceInfo ADD MsDefenderId uniqueidentifier NULL;
END
GO

IF NOT EXISTS(SELECT * FROM sys.columns WHERE [name] = N'HardwareUuid' AND [object_id] = OBJECT_ID(N'DeviceInfo'))
BEGIN
	ALTER TABLE [dbo].DeviceInfo ADD HardwareUuid uniqueidentifier NULL;
END
GO
");
        }
        public override void Down()
        {
            throw new NotImplementedException();
        }

    }
}
