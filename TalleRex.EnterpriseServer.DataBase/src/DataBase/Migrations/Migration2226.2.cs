/*
 * Makes a bit flag on ExchangeAccounts nullable and turns each stored 0 into NULL; 1 stays.
 */
using System;
using FluentMigrator;
namespace TalleRex.EnterpriseServer.Database.Migrations
{
	[Migration(2226, "#1680 ScreenConnect settings")]
	public class Migration2226 : Migration
	{
		public override void Up()
		{
			// The update needs NULL allowed, so it follows the ALTER.
			Execute.Sql(@"

ALTER TABLE ExchangeAccounts ALTER COLUMN ScreenConnectAllowed bit NULL;
GO
update ExchangeAccounts set ScreenConnectAllowed=null WHERE ScreenConnectAllowed=0;
GO
");
		}

		public override void Down()
		{
			throw new NotSupportedException();
		}
	}
}
