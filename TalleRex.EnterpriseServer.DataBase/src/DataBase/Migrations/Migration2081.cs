/*
 * Creates table dbo.AzureGuestUsersExpiration, keyed by a uniqueidentifier ObjectId with a
 * required ExpirationTime, unless a table of that name already exists in any schema.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2081, "Azure Guest Users Expiration")]
    public class Migration2081 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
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
