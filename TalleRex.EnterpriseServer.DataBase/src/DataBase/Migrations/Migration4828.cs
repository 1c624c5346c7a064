/*
 * Adds an INT Provider column to AgentModels when it is absent; because it is NOT NULL with
 * DEFAULT 0, SQL Server fills every existing row with 0 as it adds the column.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4828, "WI 15021: Add Provider column to Agent Models (AzureOpenAI/Anthropic)")]
    public class Migration4828 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
    IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'AgentModels' AND COLUMN_NAME = 'Provider')
        BEGIN
            ALTER TABLE AgentModels ADD Provider INT NOT NULL DEFAULT 0;
        END
    GO
");
        }

        public override void Down()
        {
        }
    }
}
