/*
 * Creates the AzureAdditionalSubscriptions table, which links an organization item to additional
 * subscription IDs with friendly names, unless the table already exists.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2172, "AzureAdditionalSubscriptions Table")]
    public class Migration2172 : Migration
    {
        public override void Up()
        {
            // The key counts down from -1 (-1, -2, and so on), and the unique index allows each
            // subscription ID only once per OrgItemId.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'AzureAdditionalSubscriptions')
BEGIN
	CREATE TABLE [dbo].[AzureAdditionalSubscriptions](
		[OrgItemIdForAdditionalSubscription] [int] IDENTITY(-1,-1) NOT NULL,
		[OrgItemId] [int] NOT NULL,
		[AdditionalSubscriptionId] uniqueidentifier NOT NULL,
		[FriendlyName] [nvarchar](256) NOT NULL
	PRIMARY KEY CLUSTERED 
	(
		[OrgItemIdForAdditionalSubscription] ASC
	)) 

	CREATE UNIQUE INDEX AzureAdditionalSubscriptions_IX ON AzureAdditionalSubscriptions (OrgItemId, AdditionalSubscriptionId)
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
