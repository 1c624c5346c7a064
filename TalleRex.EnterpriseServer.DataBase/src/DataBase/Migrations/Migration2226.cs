/*
 * Makes an exchange-account permission column nullable, then turns every stored 0 in it into NULL
 * and leaves values of 1 unchanged.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(2226, "#1680 ScreenConnect settings")]
	public class Migration2226 : Migration
	{
		public override void Up()
		{
			Execute.Sql(@"

ALTER TABLE ExchangeAccounts ALTER COLUMN ScreenConnectAllowed bit NULL;
GO
update ExchangeAccounts set ScreenConnectAllowed=null WHERE ScreenConnectAllowed=0;
GO
");
		}

		public override void Down()
		{
		}
	}
}
