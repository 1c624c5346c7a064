/*
 * Creates the AzureGuestUsersExpiration table, keyed by a uniqueidentifier ObjectId with a
 * required ExpirationTime. The sys.tables check skips creation when a table of that name already
 * exists.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
	[Migration(2081L, "Azure Guest Users Expiration")]
	public class Migration2081 : Migration
	{
		public override void Up()
		{
			this.Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'AzureGuestUsersExpiration')
BEGIN
	CREATE TABLE [dbo].[AzureGuestUsersExpiration](
		[ObjectId] uniqueidentifier NOT NULL PRIMARY KEY,
		[ExpirationTime] datetime NOT NULL
	)
END
GO
            ");
		}

		public override void Down()
		{
		}
	}
}
