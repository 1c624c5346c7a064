/*
 * Adds a non-null UpdatedAt timestamp to WinAgentSettings unless that column already exists; the
 * GETDATE() default fills it for rows already present.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4505, "#13342: Optimize using of GetWinAgentSettingsById")]
    public class Migration4505 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'WinAgentSettings' and COLUMN_NAME = 'UpdatedAt')
BEGIN
	ALTER TABLE [dbo].WinAgentSettings ADD UpdatedAt DATETIME NOT NULL DEFAULT GETDATE();
END
GO
            ");
        }

        public override void Down()
        {
        }
    }
}
