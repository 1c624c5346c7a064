/*
 * Creates SuspendedServiceItems on Up and drops it on Down, each step guarded by a name check on
 * sys.tables so either can run twice without error.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4913, "#15001: Create SuspendedServiceItems table")]
    public class Migration4913 : Migration
    {
        /// <summary>
        /// ItemId is the primary key and references ServiceItems with cascade delete, so an item
        /// has at most one suspension row, and that row goes when the item is deleted.
        /// </summary>
        public override void Up()
        {
            // Tracks service items that have been suspended (bulk or individually).
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'SuspendedServiceItems')
BEGIN
    CREATE TABLE [dbo].[SuspendedServiceItems] (
        [ItemId]            INT NOT NULL PRIMARY KEY,
        [SuspendOrigin]     TINYINT NOT NULL,
        [SuspendedDate]     DATETIME NOT NULL,
        [SuspendedByUserId] INT NULL,
        [ProviderStateData] NVARCHAR(MAX) NULL,
        CONSTRAINT [FK_SuspendedServiceItems_ServiceItems] FOREIGN KEY ([ItemId])
            REFERENCES [dbo].[ServiceItems] ([ItemID]) ON DELETE CASCADE
    );
END");
        }

        public override void Down()
        {
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.tables WHERE name = 'SuspendedServiceItems')
BEGIN
    DROP TABLE [dbo].[SuspendedServiceItems];
END");
        }
    }
}
