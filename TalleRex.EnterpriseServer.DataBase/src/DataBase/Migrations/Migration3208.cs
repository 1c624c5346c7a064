/*
 * Adds three nullable columns to Users: AuthToken, AuthTokenSalt and AuthTokenExpirationDate.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3208, "#4428: Portal - Remove Password from Claims")]
	public class Migration3208 : Migration
	{
		public override void Up()
		{
			// Only the presence of AuthToken decides whether all three columns are added. Existing
			// rows get NULL in each new column.
			Execute.Sql(@"
IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE  TABLE_NAME = 'Users' AND COLUMN_NAME = 'AuthToken')
BEGIN
	ALTER TABLE [dbo].Users ADD AuthToken nvarchar(255) NULL;
	ALTER TABLE [dbo].Users ADD AuthTokenSalt nvarchar(100) NULL;
	ALTER TABLE [dbo].Users ADD AuthTokenExpirationDate datetime NULL;
END
GO
");
		}
		public override void Down()
		{
		}
	}
}
