/*
 * Adds the on/off quota Web.ForceEnableDns (QuotaTypeID 1) to group 2 with ID 102621 and display
 * order 1077, unless a quota with that name already exists.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(3344, "#10396: Add new web quota 'Force Enable DNS'")]
public class Migration3344 : Migration
{
    public override void Up()
    {
        // HideQuota is NULL, which GetPackageQuotas treats the same as 0, so the quota is listed.
        Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [QuotaName] = 'Web.ForceEnableDns')
BEGIN
	INSERT [dbo].[Quotas]
	([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota])
	VALUES (102621, 2, 1077, N'Web.ForceEnableDns', N'Force Enable DNS', 1, 0, NULL, NULL)
END
GO
            ");
    }

    public override void Down()
    {
        throw new System.NotSupportedException();
    }
}
