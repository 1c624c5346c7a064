/*
 * Creates the ArchiveEnabledMailboxes table. Its primary key allows at most one row per OrgItemId,
 * and LastSync keeps its UTC offset.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4490, "№13226: Exchange Mailboxes Storage Report Causes Performance Bottleneck Due to Long-Running Exchange Online Requests")]
    public class Migration4490 : FluentMigrator.Migration
    {
        public override void Up()
        {
            // The guard checks information_schema for any column of a table with this name, so
            // rerunning Up skips creation once the table exists.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'ArchiveEnabledMailboxes')
BEGIN
CREATE TABLE ArchiveEnabledMailboxes (
		OrgItemId int PRIMARY KEY,
        Mailboxes nvarchar(MAX) NOT NULL,
		LastSync datetimeoffset NOT NULL
    );
END
GO
                ");
        }

        public override void Down()
        {
        }
    }
}
