/*
 * Deletes every O365 offer, price, hierarchy link and resource-group row whose offer ID contains a
 * slash. It also empties the migration mapping table and drops group 50 quotas named Mos.O. that
 * contain a slash.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3207, "Clear previous version of New Commerce offers (#4533)")]
	public class Migration3207 : Migration
	{
		public override void Up()
		{
			// HostingPlanQuotas rows are deleted before Quotas, because the subquery that finds
			// their IDs needs those quota rows to still exist.
			Execute.Sql(@"
delete from O365OffersHierarchy where ChildOfferId like '%/%'
delete from O365OfferResourceGroups where OfferId like '%/%'
delete from O365Offers where OfferId like '%/%'
delete from O365OfferPrice where OfferId like '%/%'
delete from Office365NewCommerceMigrations

delete from HostingPlanQuotas where QuotaID in (select quotaid from Quotas where GroupID=50 and QuotaName like 'Mos.O.%/%')
delete from Quotas where GroupID=50 and QuotaName like 'Mos.O.%/%'
GO
");
		}

		public override void Down()
		{
		}
	}
}
