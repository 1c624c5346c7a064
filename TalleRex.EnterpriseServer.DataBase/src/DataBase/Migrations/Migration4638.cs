/*
 * Adds a nullable NVARCHAR(1000) OnCallSwapArrangement column to dbo.PtoRequests, checking
 * sys.columns first so a second run skips the ALTER; existing rows get NULL.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4638, "[#13789] Add OnCallSwapArrangement field to PtoRequests table")]
    public class Migration4638 : Migration
    {
        public override void Up()
        {
            Execute.Sql("\r\nIF NOT EXISTS (\r\n    SELECT * FROM sys.columns \r\n    WHERE object_id = OBJECT_ID(N'[dbo].[PtoRequests]') \r\n    AND name = 'OnCallSwapArrangement'\r\n)\r\nBEGIN\r\n    ALTER TABLE [dbo].[PtoRequests]\r\n    ADD [OnCallSwapArrangement] NVARCHAR(1000) NULL;\r\nEND\r\nGO\r\n");
        }

        public override void Down()
        {
        }
    }
}
