/*
 * Widens dbo.TaggedItems.TagTypeName to nvarchar(max) so a tag name of any length fits; a rerun
 * simply alters it again.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4223, "#11772: [Documentation > Notes] Can not link a note that has a lot of text")]
	public class Migration4223 : Migration
	{
		public override void Up()
		{
			Execute.Sql("\r\n"
			+ "ALTER TABLE dbo.TaggedItems ALTER COLUMN TagTypeName nvarchar(max); \r\n");
		}

		public override void Down()
		{
		}
	}
}
