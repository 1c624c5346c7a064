/*
 * Drops dbo.SchedulingInvitations when sys.objects lists it as a user table (type U). Its rows are
 * deleted with it, and the statement does nothing when the table is absent.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4537, "Move Book Meeting to Public Links - Remove SchedulingInvitations table")]
    public class Migration4537 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
-- Drop the SchedulingInvitations table as all data will now be stored in PublicLinks
-- Book meeting data is stored in PublicLinks.DataJson field
IF EXISTS (SELECT 1 FROM sys.objects WHERE object_id = OBJECT_ID(N'dbo.SchedulingInvitations') AND type in (N'U'))
BEGIN
    DROP TABLE dbo.SchedulingInvitations;
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
