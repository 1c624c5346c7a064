/*
 * Removes the Mos.EnableAzureLogAnalytics quota, deleting its HostingPlanQuotas and PackageQuotas
 * rows before the Quotas row itself. The PackageQuotas rows are matched by the fixed QuotaID 679,
 * not by name.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3220, "#4766: Agent - Log Analytics in Device Setting")]
	public class Migration3220 : Migration
	{

		public override void Up()
		{
			Execute.Sql(@"
 DELETE FROM HostingPlanQuotas WHERE QuotaID IN (SELECT QuotaID FROM Quotas WHERE [QuotaName] = 'Mos.EnableAzureLogAnalytics');
 GO
 DELETE FROM PackageQuotas WHERE [QuotaID] = 679;
 GO
 DELETE FROM Quotas WHERE [QuotaName] = 'Mos.EnableAzureLogAnalytics';
 GO
");
		}

		public override void Down()
		{
		}
	}
}
