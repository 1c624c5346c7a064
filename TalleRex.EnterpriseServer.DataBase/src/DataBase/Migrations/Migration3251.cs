/*
 * Removes the Web.WebAppGallery quota. Rows in HostingPlanQuotas and PackageQuotas that refer to
 * its QuotaID are deleted before the Quotas row itself, and nothing runs when the quota is absent.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3251, "#5571: Web App Gallery - remove")]
    public class Migration3251 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"IF EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [QuotaName] = 'Web.WebAppGallery')
BEGIN
	DELETE HostingPlanQuotas WHERE QuotaID IN (SELECT QuotaID FROM Quotas WHERE [QuotaName]=N'Web.WebAppGallery')
	DELETE PackageQuotas WHERE QuotaID IN (SELECT QuotaID FROM Quotas WHERE [QuotaName]=N'Web.WebAppGallery')
	DELETE [dbo].[Quotas] WHERE [QuotaName]=N'Web.WebAppGallery'
END
GO");
        }

        public override void Down()
        {
        }
    }
}
