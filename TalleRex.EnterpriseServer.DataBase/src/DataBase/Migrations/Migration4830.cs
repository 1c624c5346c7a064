/*
 * Creates a table of OfferId to ParentOfferId pairs, indexes ParentOfferId, and adds a cascading
 * foreign key from ParentOfferId to the offers table's OfferId, each step guarded so reruns skip
 * what already exists.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4830, "#13740: Add Office365ServiceLevelOfferUpgrades table for Service Level upgrade-only offer substitutes")]
    public class Migration4830 : Migration
    {
        public override void Up()
        {
            // The composite primary key lets one OfferId list several parents while rejecting a
            // repeated pair, and since the key leads with OfferId, the separate ParentOfferId
            // index serves lookups by parent. The foreign key sits in its own guarded batch, so it
            // is still added if the table exists without it. Deleting a parent offer deletes its
            // pair rows.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'Office365ServiceLevelOfferUpgrades')
BEGIN
	CREATE TABLE [dbo].[Office365ServiceLevelOfferUpgrades](
		[OfferId] [NVARCHAR](200) NOT NULL,
		[ParentOfferId] [NVARCHAR](200) NOT NULL,
	 CONSTRAINT [PK_Office365ServiceLevelOfferUpgrades] PRIMARY KEY CLUSTERED
	(
		[OfferId] ASC,
		[ParentOfferId] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON)
	)

	CREATE INDEX Office365ServiceLevelOfferUpgrades_IX on Office365ServiceLevelOfferUpgrades (ParentOfferId)
END
GO

IF NOT EXISTS (SELECT * FROM sys.objects WHERE type = 'F' AND name = 'FK_Office365ServiceLevelOfferUpgrades_parent_offer_id')
BEGIN
	ALTER TABLE [dbo].[Office365ServiceLevelOfferUpgrades]  WITH CHECK ADD  CONSTRAINT [FK_Office365ServiceLevelOfferUpgrades_parent_offer_id] FOREIGN KEY([ParentOfferId])
	REFERENCES [dbo].O365Offers ([OfferId])
	ON DELETE CASCADE
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
