/*
 * Creates a WebsitesStoppedByCustomerSuspend table that holds website ids. Each WebsiteId is tied
 * to ServiceItems.ItemID by a cascading foreign key. Both steps are guarded, so a rerun skips any
 * part that already exists.
 */
using FluentMigrator;
using System.Data;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4610, "#13274 [Web > Web Sites] Improve Website State Management and Re-enable Workflow")]
	public class Migration4610 : Migration
	{
		public override void Up()
		{

			if (!Schema.Table("WebsitesStoppedByCustomerSuspend").Exists())
			{
				Create.Table("WebsitesStoppedByCustomerSuspend")
				.WithColumn("Id").AsInt32().PrimaryKey().Identity()
				.WithColumn("WebsiteId").AsInt32().NotNullable();
			}

			// This check runs apart from the table check, so a database that already has the table
			// but lacks the key still gets the key.
			if(!Schema.Table("WebsitesStoppedByCustomerSuspend").Constraint("FK_WebsitesStoppedByCustomerSuspend_ServiceItems").Exists())
			{
				Create.ForeignKey("FK_WebsitesStoppedByCustomerSuspend_ServiceItems")
				.FromTable("WebsitesStoppedByCustomerSuspend")
				.ForeignColumn("WebsiteId")
				.ToTable("ServiceItems")
				.PrimaryColumn("ItemID").OnDeleteOrUpdate(Rule.Cascade);
			}

		}

		public override void Down()
		{
		}
	}
}
