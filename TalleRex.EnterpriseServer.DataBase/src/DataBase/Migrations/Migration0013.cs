/*
 * Adds the Mos.AzureCreditInterval quota (ID 713, group 50, order 6, type 2) to dbo.Quotas. The
 * insert is skipped when a row with that QuotaName already exists, so reapplying the script leaves
 * a single row.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(13, "Azure Credit Interval Quota")]
public class Migration0013 : Migration
{
    public override void Up()
    {
        Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [QuotaName] = 'Mos.AzureCreditInterval')
BEGIN
	INSERT [dbo].[Quotas]  ([QuotaID], [GroupID],[QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota]) 
	VALUES (713, 50, 6, N'Mos.AzureCreditInterval', N'Azure Credit Interval', 2, 0, NULL, NULL)
END
GO
");
    }

    public override void Down()
    {
    }
}
