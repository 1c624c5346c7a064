/*
 * Adds quota 342 as a boolean quota (type 1) in group 1 at position 2 and makes sure hosting plans
 * have it switched on.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4508, "#10000: Add Hard Quota to Hosting Plan Quotas")]
    public class Migration4508 : Migration
    {
        public override void Up()
        {
            // Quotas in the group after position 1 first move down one, so orders 1, 2, 3 become
            // 1, 3, 4 and the new row takes 2 without a tie. Afterwards, if any plan row holds 0,
            // every plan row for 342 becomes 1. If no rows exist, only plan 1 gets value 1,
            // provided that plan exists.
            Execute.Sql(@"
                IF NOT EXISTS (SELECT 1 FROM dbo.Quotas WHERE QuotaID = 342)
                BEGIN
                    
                    UPDATE dbo.Quotas
                    SET QuotaOrder = QuotaOrder + 1
                    WHERE GroupID = 1 AND QuotaOrder > 1;
      
                    INSERT INTO dbo.Quotas
                        ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota], [Editor])
                    VALUES 
                        (342, 1, 2, 'OS.HardQuota', 'Hard Quota', 1, 0, NULL, NULL, NULL);
                END;

                IF EXISTS (SELECT 1 FROM dbo.HostingPlanQuotas WHERE QuotaID = 342 AND QuotaValue = 0)
                BEGIN
                    UPDATE dbo.HostingPlanQuotas
                    SET QuotaValue = 1
                    WHERE QuotaID = 342;
                END
                ELSE IF NOT EXISTS (SELECT 1 FROM dbo.HostingPlanQuotas WHERE QuotaID = 342) AND EXISTS (SELECT 1 FROM dbo.HostingPlans WHERE PlanID = 1)
                BEGIN
                    INSERT INTO dbo.HostingPlanQuotas (PlanID, QuotaID, QuotaValue)
                    VALUES (1, 342, 1);
                END
            ");
        }

        public override void Down()
        {
        }
    }
}
