/*
 * Adds nullable token, salt and expiration-date columns to Users for ExternalToken and
 * LegacyToken, three columns each. Each set of three is guarded by an INFORMATION_SCHEMA check, so
 * running the script again skips columns already present.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3218, "#4498: ExternalLogin: Conditional Access")]
	public class Migration3218 : Migration
	{

		public override void Up()
		{
			// Only the first column of each set of three is checked, and the other two are added
			// or skipped along with it.
			Execute.Sql(@"
IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE  TABLE_NAME = 'Users' AND COLUMN_NAME = 'ExternalToken')
BEGIN
	ALTER TABLE [dbo].Users ADD ExternalToken nvarchar(255) NULL;
	ALTER TABLE [dbo].Users ADD ExternalTokenSalt nvarchar(100) NULL;
	ALTER TABLE [dbo].Users ADD ExternalTokenExpirationDate datetime NULL;
END
GO
IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE  TABLE_NAME = 'Users' AND COLUMN_NAME = 'LegacyToken')
BEGIN
	ALTER TABLE [dbo].Users ADD LegacyToken nvarchar(255) NULL;
	ALTER TABLE [dbo].Users ADD LegacyTokenSalt nvarchar(100) NULL;
	ALTER TABLE [dbo].Users ADD LegacyTokenExpirationDate datetime NULL;
END
GO
");
		}

		public override void Down()
		{
		}
	}
}
