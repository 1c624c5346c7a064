/*
 * Adds the ForcedLegacyPages table, keyed by a page string of up to 512 characters, and skips
 * creation when a table of that name already exists.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3259, "Forced legacy pages")]
    public class Migration3259 : Migration
    {
        public override void Up()
        {
            this.Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'ForcedLegacyPages')
BEGIN
	CREATE TABLE [dbo].[ForcedLegacyPages](
		[Page] varchar(512) NOT NULL PRIMARY KEY,
	)
END

");
        }

        public override void Down()
        {
        }
    }
}
