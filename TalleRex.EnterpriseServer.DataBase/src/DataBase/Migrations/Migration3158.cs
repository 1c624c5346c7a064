/*
 * Replaces a Web.AllowZip quota with an OS.AllowZip quota that reuses QuotaID 415, in group 1 at
 * order 7, removing the package and hosting-plan rows for 415 before the Quotas row.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(3158, "#3556: File Manager - add ability to disable zip")]
public class Migration3158 : Migration
{
    public override void Up()
    {
        // The first check is by name, but the deletes are by ID 415. The insert is skipped when
        // OS.AllowZip already exists, so a rerun adds nothing.
        Execute.Sql(@"
IF EXISTS(SELECT * FROM Quotas WHERE QuotaName LIKE 'Web.AllowZip')
BEGIN
	DELETE FROM dbo.PackageQuotas WHERE [QuotaID] = 415;
	DELETE FROM [dbo].HostingPlanQuotas WHERE [QuotaID] = 415;
	DELETE FROM [dbo].[Quotas] WHERE [QuotaID] = 415;
END
GO
IF NOT EXISTS(SELECT * FROM Quotas WHERE QuotaName LIKE 'OS.AllowZip')
BEGIN
	INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota]) VALUES (415, 1, 7, N'OS.AllowZip', N'Allow ZIP', 2, 0, NULL, NULL)
END
GO
");
    }

    public override void Down()
    {
        throw new System.NotSupportedException();
    }
}
