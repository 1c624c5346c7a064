/*
 * Adds three quotas to group 2 of dbo.Quotas: ASP.NET Core (336), PHP 7.x (337) and PHP 8.x (338).
 * Each insert is guarded by a check on its ID and name, so rerunning the script adds no duplicate
 * row.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3318, "#9663. Create PHP 7, PHP 8, ASP.NET Core quotas")]
    public class Migration3318 : Migration
    {
        public override void Up()
        {
            // Both PHP rows start with QuotaOrder 6 and ASP.NET Core with 4. Migration3320 then
            // reorders the web quotas, putting ASP.NET Core at 5 and PHP 7 and PHP 8 at 8 and 9.
            Execute.Sql(@" 
IF NOT EXISTS (select * from dbo.Quotas where QuotaID=336 AND QuotaName='Web.AspNetCore')
BEGIN
	INSERT INTO dbo.Quotas (QuotaID, GroupID, QuotaOrder, QuotaName, QuotaDescription, QuotaTypeID, ServiceQuota, ItemTypeID, HideQuota, Editor) 
	VALUES (336, 2, 4, 'Web.AspNetCore', 'ASP.NET Core', 1, 0, NULL, NULL, NULL);
END
GO

IF NOT EXISTS (select * from dbo.Quotas where QuotaID=337 AND QuotaName='Web.Php7')
BEGIN
	INSERT INTO dbo.Quotas (QuotaID, GroupID, QuotaOrder, QuotaName, QuotaDescription, QuotaTypeID, ServiceQuota, ItemTypeID, HideQuota, Editor) 
	VALUES (337, 2, 6, 'Web.Php7', 'PHP 7.x', 1, 0, NULL, NULL, NULL);
END
GO

IF NOT EXISTS (select * from dbo.Quotas where QuotaID=338 AND QuotaName='Web.Php8')
BEGIN
	INSERT INTO dbo.Quotas (QuotaID, GroupID, QuotaOrder, QuotaName, QuotaDescription, QuotaTypeID, ServiceQuota, ItemTypeID, HideQuota, Editor) 
	VALUES (338, 2, 6, 'Web.Php8', 'PHP 8.x', 1, 0, NULL, NULL, NULL);
END
GO
            ");
        }

        public override void Down()
        {
        }
    }
}
