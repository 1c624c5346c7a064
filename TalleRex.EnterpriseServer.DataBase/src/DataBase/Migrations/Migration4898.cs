/*
 * Adds a nullable NVARCHAR(MAX) ReschedulingMessage column to SchedulingGroups, skipping it when
 * the column exists. Down makes no change, so the column survives a rollback.
 */
using FluentMigrator;
using TalleRex.EnterpriseServer;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4898, "#12978. [Telrivan] Scheduling Group: configurable rescheduling message for the customer note")]
    public class Migration4898 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'SchedulingGroups' AND COLUMN_NAME = 'ReschedulingMessage')
BEGIN
    ALTER TABLE SchedulingGroups ADD ReschedulingMessage NVARCHAR(MAX) NULL
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
