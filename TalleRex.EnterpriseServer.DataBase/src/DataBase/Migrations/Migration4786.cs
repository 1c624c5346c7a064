/*
 * Adds two nonclustered indexes to the security-compliance column-value tables and removes them on
 * rollback. Each CREATE and DROP sits behind a sys.indexes check on both the index name and the
 * table's object_id. Running Up when an index already exists, or Down when it is already gone,
 * therefore does nothing instead of failing. The GO separators split each script into independent
 * batches.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4786, "AI Improvements. Security Compliance: indexes for history time-series reads and per-column facet/filter queries")]
    public class Migration4786 : Migration
    {
        public override void Up()
        {
            // Key order matters here. The history index leads with ItemId and ColumnId as equality
            // keys and stores CreatedDate descending, so a read for one item and column can seek
            // to that pair and take the newest rows first. The second index leads with ColumnId,
            // so queries that filter or group one column across many items can seek instead of
            // scanning the table.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name = 'IX_SecurityComplianceDataColumnValueHistory_Item_Column_Created'
    AND object_id = OBJECT_ID('dbo.SecurityComplianceDataColumnValueHistory'))
BEGIN
    CREATE NONCLUSTERED INDEX [IX_SecurityComplianceDataColumnValueHistory_Item_Column_Created]
    ON [dbo].[SecurityComplianceDataColumnValueHistory] ([ItemId], [ColumnId], [CreatedDate] DESC);
END
GO

IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name = 'IX_SecurityComplianceDataColumnValue_Column_Item'
    AND object_id = OBJECT_ID('dbo.SecurityComplianceDataColumnValue'))
BEGIN
    CREATE NONCLUSTERED INDEX [IX_SecurityComplianceDataColumnValue_Column_Item]
    ON [dbo].[SecurityComplianceDataColumnValue] ([ColumnId], [ItemId]);
END
GO");
        }

        public override void Down()
        {
            // Each DROP names the same table its existence check tested. The two drops can run in
            // either order because neither index depends on the other.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.indexes WHERE name = 'IX_SecurityComplianceDataColumnValueHistory_Item_Column_Created'
    AND object_id = OBJECT_ID('dbo.SecurityComplianceDataColumnValueHistory'))
    DROP INDEX [IX_SecurityComplianceDataColumnValueHistory_Item_Column_Created] ON [dbo].[SecurityComplianceDataColumnValueHistory];
GO

IF EXISTS (SELECT * FROM sys.indexes WHERE name = 'IX_SecurityComplianceDataColumnValue_Column_Item'
    AND object_id = OBJECT_ID('dbo.SecurityComplianceDataColumnValue'))
    DROP INDEX [IX_SecurityComplianceDataColumnValue_Column_Item] ON [dbo].[SecurityComplianceDataColumnValue];
GO");
        }
    }
}
