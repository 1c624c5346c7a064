/*
 * Adds the VisioPro and ProjectOnlineProf resource groups, each only when no row with that name
 * exists, so running it twice inserts nothing new.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
	[Migration(2041, "New O365 Resoure Groups")]
	public class Migration2041 : Migration
	{
		public override void Up()
		{
			Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM O365ResourceGroups WHERE Name='VisioPro')
BEGIN
	INSERT INTO O365ResourceGroups (Name) VALUES ('VisioPro')
END
GO
IF NOT EXISTS (SELECT * FROM O365ResourceGroups WHERE Name='ProjectOnlineProf')
BEGIN
	INSERT INTO O365ResourceGroups (Name) VALUES ('ProjectOnlineProf')
END
GO
");
		}

		public override void Down()
		{
			// No rollback is provided.
			throw new NotSupportedException();
		}
	}
}
