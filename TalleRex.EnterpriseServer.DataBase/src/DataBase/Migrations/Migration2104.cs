/*
 * Adds the quota Ec.EnableMoreThanOneSubscriptions to Quotas with fixed ID 904, group 90 and order
 * 4.
 */
using FluentMigrator;


namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2104, "Add quota Enable more than one Subscriptions")]
    public class Migration2104 : Migration
    {
        public override void Up()
        {
            // The existence test matches on QuotaName only, so running the script again inserts
            // nothing once a row with that name exists.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [QuotaName] = 'Ec.EnableMoreThanOneSubscriptions')
BEGIN
	INSERT [dbo].[Quotas]  ([QuotaID], [GroupID],[QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota]) 
	VALUES (904, 90, 4, N'Ec.EnableMoreThanOneSubscriptions', N'Enable more than one Subscriptions', 1, 0, NULL, NULL)
END
GO
            ");
        }

        public override void Down()
        {
        }
    }
}
