/*
 * Creates BetaPages, keyed by a single varchar(512) Page column, only when no table of that name
 * exists. Down drops it without a check.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3354, "Create beta pages table")]
	public class Migration3354 : Migration
	{
		public override void Up()
		{
			Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'BetaPages')
BEGIN
	CREATE TABLE [dbo].[BetaPages](
		[Page] varchar(512) NOT NULL PRIMARY KEY,
	)
END
");
		}

		public override void Down()
		{
			Execute.Sql(@"DROP TABLE [dbo].[BetaPages];");
		}
	}
}
