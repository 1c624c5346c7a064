/*
 * Sets AuditLog.TaskName to a nullable varchar(100) with a case-insensitive collation. It then
 * refreshes the AuditLogDecrypted view in a later batch, so the view's stored metadata matches the
 * changed column.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4590, "#6387 Audit Log - fix size of 'TaskName'. Truncated value: 'UPDATE_MED_HIGH_RISKY_USER_BLOCK_POLICY_ACCESS_FOR'")]
    public class Migration4590 : Migration
    {
        private const string Sql = @"ALTER TABLE [dbo].[AuditLog]
ALTER COLUMN [TaskName] [varchar](100) COLLATE Latin1_General_CI_AS NULL;
GO

EXEC sp_refreshview N'[dbo].[AuditLogDecrypted]';
GO";

        public override void Up()
        {
            Execute.Sql(Sql);
        }

        public override void Down()
        {
        }
    }
}
