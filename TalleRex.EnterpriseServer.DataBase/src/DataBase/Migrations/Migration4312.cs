/*
 * Creates the O365SubscriptionOpportunities table, which links a subscription GUID, an opportunity
 * ID and a renewal date with offset. A unique index over all three columns stops the same
 * combination from being stored twice. The guard looks for any information_schema column under
 * that table name, so an existing table skips the block.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4312, "#12514: Office 365 Licenses expiring report")]
    public class Migration4312 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'O365SubscriptionOpportunities')
BEGIN
	CREATE TABLE [dbo].[O365SubscriptionOpportunities](
		[Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
		[SubscriptionId] uniqueidentifier NOT NULL,
		[OpportunityId] int NOT NULL,
		[RenewDateOffset] datetimeoffset NOT NULL
	)

	CREATE UNIQUE INDEX O365SubscriptionOpportunities_IX on O365SubscriptionOpportunities (SubscriptionId, OpportunityId, RenewDateOffset)
END
GO
");
        }
        public override void Down()
        {
            throw new NotImplementedException();
        }

    }
}
