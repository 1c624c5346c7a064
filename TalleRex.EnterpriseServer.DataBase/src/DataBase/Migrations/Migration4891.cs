/*
 * Adds a nullable RejectionReason column to PendingActiveUserRequests. Up and Down each check
 * information_schema first, so either can run again without error.
 */
using FluentMigrator;
using TalleRex.EnterpriseServer;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4891, "#15089: keep the rejection reason on pending active user requests")]
    public class Migration4891 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS (
    SELECT * FROM information_schema.columns
    WHERE TABLE_NAME = 'PendingActiveUserRequests' AND COLUMN_NAME = 'RejectionReason')
BEGIN
    ALTER TABLE [dbo].[PendingActiveUserRequests] ADD [RejectionReason] [nvarchar](1024) NULL;
END");
        }

        public override void Down()
        {
            // Dropping the column discards every stored reason, and the drop only runs when the
            // column exists.
            Execute.Sql(@"
IF EXISTS (
    SELECT * FROM information_schema.columns
    WHERE TABLE_NAME = 'PendingActiveUserRequests' AND COLUMN_NAME = 'RejectionReason')
BEGIN
    ALTER TABLE [dbo].[PendingActiveUserRequests] DROP COLUMN [RejectionReason];
END");
        }
    }
}
