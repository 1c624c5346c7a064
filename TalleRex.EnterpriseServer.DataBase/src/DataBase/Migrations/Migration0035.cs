/*
 * Deletes quotas 710 and 711, first removing the HostingPlanQuotas and PackageQuotas rows that use
 * those IDs and then the Quotas rows; nothing runs unless one of them still exists.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(35, "Remove Quota for SahrePoint online")]
public class Migration0035 : Migration
{
    public override void Up()
    {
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
    }
}
