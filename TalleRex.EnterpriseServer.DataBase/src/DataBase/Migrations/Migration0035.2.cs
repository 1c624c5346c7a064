/*
 * Deletes quotas 711 and 710, together with the rows in HostingPlanQuotas and PackageQuotas that
 * point at them.
 */
using FluentMigrator;
using TalleRex.EnterpriseServer.Database.Extensions;
using System;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(35, "Remove Quota for SahrePoint online")]
    public class Migration0035 : Migration
    {
        public override void Up()
        {
            // The two link tables are cleared before Quotas so that no row is left referencing a
            // deleted quota. The IF EXISTS guard makes a rerun do nothing.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [QuotaID] = 711 OR [QuotaID] = 710)
BEGIN
    DELETE HostingPlanQuotas  WHERE [QuotaID] = 711 OR [QuotaID] = 710
    DELETE PackageQuotas  WHERE [QuotaID] = 711 OR [QuotaID] = 710
    DELETE [dbo].[Quotas] WHERE [QuotaID] = 711 OR [QuotaID] = 710
END
GO
");
        }

        public override void Down()
        {
            // Deleted rows are not restored, so this migration cannot be rolled back.
            throw new NotSupportedException();
        }
    }
}
