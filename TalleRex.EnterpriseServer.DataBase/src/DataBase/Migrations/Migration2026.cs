/*
 * Adds the EcSubscriptionOverriddenPrice table, which stores a price for a user's subscription
 * together with who set it and when. The existence check means that running Up again leaves an
 * existing table unchanged.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    // Overrridden price
    [Migration(2026, " #392 - overrridden price")]
    public class Migration2026 : Migration
    {
        public override void Up()
        {
            // The composite foreign key on (UserId, SubscriptionId) accepts only a subscription
            // row with the same UserId. Price may be NULL, and CreatedOn defaults to the insert
            // time.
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
