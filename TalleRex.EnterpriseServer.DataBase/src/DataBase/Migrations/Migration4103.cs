/*
 * Deletes the FrontPage user settings and every row of quota 33 from the plan, package and quota
 * tables.
 */
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [FluentMigrator.Migration(4103, "#11401. Complete removal of FrontPage")]
    public class Migration4103 : FluentMigrator.Migration
    {
        public override void Up()
        {
            // Plan and package quota rows go first because they refer to QuotaID 33, and removing
            // the Quotas row earlier could fail under a foreign key.
            Execute.Sql(@"
DELETE FROM UserSettings WHERE PropertyName = 'FrontPageAccountPolicy';
DELETE FROM UserSettings WHERE PropertyName = 'FrontPagePasswordPolicy';
DELETE FROM HostingPlanQuotas WHERE QuotaID = 33;
DELETE FROM PackageQuotas WHERE QuotaID = 33;
DELETE FROM Quotas WHERE QuotaID = 33;
            ");
        }

        public override void Down()
        {
            throw new System.NotImplementedException();
        }
    }
}
