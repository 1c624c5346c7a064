/*
 * Renames TimeEntries.UserId to AccountId in three ordered steps. It drops IX_TimeEntries if
 * present, renames the column, then builds the index again on AccountId and Type.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4604, "[#13703] Rename TimeEntries.UserId to AccountId for clarity")]
    public class Migration4604 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.indexes WHERE name = 'IX_TimeEntries' AND object_id = OBJECT_ID('dbo.TimeEntries'))
BEGIN
    DROP INDEX [IX_TimeEntries] ON [dbo].[TimeEntries]
END
");

            // The rename runs only when UserId exists and AccountId does not, so it is skipped
            // once it has already been applied.
            Execute.Sql(@"
IF COL_LENGTH('dbo.TimeEntries', 'UserId') IS NOT NULL
   AND COL_LENGTH('dbo.TimeEntries', 'AccountId') IS NULL
BEGIN
    EXEC sp_rename N'[dbo].[TimeEntries].[UserId]', N'AccountId', 'COLUMN'
END
");

            Execute.Sql(@"
CREATE NONCLUSTERED INDEX [IX_TimeEntries] ON [dbo].[TimeEntries]
(
    [AccountId] ASC,
    [Type] ASC
) WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
");
        }

        public override void Down()
        {
        }
    }
}
