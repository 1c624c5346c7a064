/*
 * Creates PendingSubscriptionQuantities, which holds a target quantity and an offset-aware
 * timestamp per item and offer. The unique index allows at most one row per (ItemId, OfferId)
 * pair.
 */
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	using FluentMigrator;

	[Migration(4870, "#15365 R12: track the last submitted subscription quantity to close the lock-scope race")]
	public class Migration4870 : Migration
	{
		public override void Up()
		{
			this.Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'PendingSubscriptionQuantities')
BEGIN
	CREATE TABLE PendingSubscriptionQuantities (
			Id int not null identity PRIMARY KEY,
			ItemId int not null,
			OfferId nvarchar(200) not null,
			TargetQuantity int not null,
			UpdatedUtc datetimeoffset not null
		);

	CREATE UNIQUE INDEX PendingSubscriptionQuantities_IX on PendingSubscriptionQuantities (ItemId, OfferId);
END
GO
            ");
		}

		/// <summary>
		/// Empty, so rolling back keeps the table and its rows.
		/// </summary>
		public override void Down()
		{
		}
	}
}
