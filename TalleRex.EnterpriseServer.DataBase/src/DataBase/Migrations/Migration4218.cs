/*
 * Deletes the group 50 quotas that have a QuotaID of 60000 or more and no '/' in their name, along
 * with every O365Offers row whose OfferId has no '/'. It then drops Office365NewCommerceMigrations
 * if that table exists.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4218, "#11707: Remove the obsolete algorithms for supporting Old Commerce Office 365 subscriptions")]
    public class Migration4218 : Migration
    {
        public override void Up()
        {
            // Rows that refer to a quota or offer id are deleted before the quota or offer itself,
            // so no PackageQuotas, HostingPlanQuotas or offer-side rows are left pointing at
            // removed ids. Each delete picks its ids with the same CHARINDEX test, so a rerun
            // finds nothing more to delete.
            Execute.Sql(@"
delete from PackageQuotas where QuotaID in (select QuotaID from Quotas where GroupID=50 and QuotaID >=60000 and CHARINDEX('/', QuotaName) = 0)
delete from HostingPlanQuotas where QuotaID in (select QuotaID from Quotas where GroupID=50 and QuotaID >=60000 and CHARINDEX('/', QuotaName) = 0)
delete from Quotas where GroupID=50 and QuotaID >=60000 and CHARINDEX('/', QuotaName) = 0
delete from O365OffersHierarchy where OfferId in (select OfferId from O365Offers where CHARINDEX('/', OfferId) = 0)
delete from Office365OfferReferences where OfferId in (select OfferId from O365Offers where CHARINDEX('/', OfferId) = 0)
delete from O365UserLicenses where OfferId in (select OfferId from O365Offers where CHARINDEX('/', OfferId) = 0)
delete from O365OfferResourceGroups where OfferId in (select OfferId from O365Offers where CHARINDEX('/', OfferId) = 0)
delete from O365OfferPrice where OfferId in (select OfferId from O365Offers where CHARINDEX('/', OfferId) = 0)
delete from O365Offers where CHARINDEX('/', OfferId) = 0

IF EXISTS (SELECT * FROM sys.tables WHERE name = 'Office365NewCommerceMigrations')
BEGIN
	drop table Office365NewCommerceMigrations
END
GO
");
        }

        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
