/*
 * Rebuilds the nonclustered index on ExchangeAccounts.ItemID under the name
 * IX_ExchangeAccounts_ItemId.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2254, "Top Search - add index")]
    public class Migration2254 : Migration
    {
        public override void Up()
        {
            // Both the older index name and the target name are dropped first, so the CREATE
            // cannot collide. The INCLUDE columns let item-filtered queries read AccountType,
            // PrimaryEmailAddress and LevelID from the index alone.
            Execute.Sql(@"
IF EXISTS(SELECT * FROM sys.indexes WHERE name='ExchangeAccounts_ItemId_Index' AND object_id = OBJECT_ID('ExchangeAccounts'))
	DROP INDEX ExchangeAccounts_ItemId_Index ON [dbo].[ExchangeAccounts] 
GO
IF EXISTS(SELECT * FROM sys.indexes WHERE name='IX_ExchangeAccounts_ItemId' AND object_id = OBJECT_ID('ExchangeAccounts'))
	DROP INDEX [IX_ExchangeAccounts_ItemId] ON [dbo].[ExchangeAccounts] 
GO
CREATE NONCLUSTERED INDEX [IX_ExchangeAccounts_ItemId]
ON [dbo].[ExchangeAccounts] ([ItemID])
INCLUDE ([AccountType],[PrimaryEmailAddress],[LevelID])
GO
");
        }

        public override void Down()
        {
        }

    }
}
