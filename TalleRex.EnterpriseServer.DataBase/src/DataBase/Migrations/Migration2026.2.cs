/*
 * Creates, once, a table of price overrides for subscriptions, each row recording who set a price,
 * when it was set, and which user's subscription it applies to.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2026, " #392 - overrridden price")]
    public class Migration2026 : Migration
    {
        public override void Up()
        {
            // Because the foreign key pairs (UserId, SubscriptionId) with EcSubscriptions (UserId,
            // Id), an override can only point to a subscription of the same UserId. Price may be
            // NULL, and CreatedOn defaults to the insert time.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'EcSubscriptionOverriddenPrice')
BEGIN
	CREATE TABLE EcSubscriptionOverriddenPrice
	(
		Id int NOT NULL IDENTITY(1,1),
		UserId int NOT NULL,
		SubscriptionId int NOT NULL,
		CreatedByUserId int NOT NULL,
		CreatedOn datetime NOT NULL DEFAULT(GETDATE()),
		Price decimal(18,2) NULL,		
		PRIMARY KEY (UserId, Id),
		FOREIGN KEY (UserId, SubscriptionId) REFERENCES EcSubscriptions (UserId, Id)--,
		--FOREIGN KEY (UserId) REFERENCES Users ON DELETE CASCADE,
		--FOREIGN KEY (CreatedByUserId) REFERENCES Users ON DELETE CASCADE
	);	
END
GO");
        }

        public override void Down()
        {
        }
    }
}
