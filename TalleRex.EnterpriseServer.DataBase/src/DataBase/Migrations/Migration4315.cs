/*
 * Adds an OrgItemId column to O365SubscriptionOpportunities, set to 0 in existing rows. It also
 * adds a foreign key from that column to ExchangeOrganizations.ItemID with cascading delete. WITH
 * NOCHECK skips validating the rows already present, so only rows written later must match an
 * organization.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4315, "#12514: Office 365 Licenses expiring report")]
    public class Migration4315 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'O365SubscriptionOpportunities' and COLUMN_NAME = 'OrgItemId')
BEGIN
	ALTER TABLE [dbo].[O365SubscriptionOpportunities] ADD OrgItemId int NOT NULL DEFAULT 0
	ALTER TABLE [dbo].[O365SubscriptionOpportunities] WITH NOCHECK ADD  CONSTRAINT [FK_O365SubscriptionOpportunities_Orgs] FOREIGN KEY([OrgItemId])
		REFERENCES [dbo].[ExchangeOrganizations] ([ItemID])
		ON DELETE CASCADE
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
