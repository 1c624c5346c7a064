/*
 * Removes quota 101000 entirely. Its rows in CacheAllocatedQuotas, HostingPlanQuotas and
 * PackageQuotas are deleted before the Quotas row itself.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2122, "Update Dashboard - remove quote")]
    public class Migration2122 : Migration
    {
        public override void Down() => throw new NotImplementedException();

        public override void Up()
        {
            Execute.Sql(@"
DELETE FROM CacheAllocatedQuotas WHERE QuotaId=101000;
DELETE FROM HostingPlanQuotas WHERE  QuotaId=101000;
DELETE FROM PackageQuotas WHERE QuotaID=101000;
DELETE FROM Quotas  WHERE QuotaID=101000;
GO
");
        }
    }
}
